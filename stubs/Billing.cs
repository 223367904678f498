// Stand-in for the phone store's billing: purchases answer "not paid" unless a test says the
// player pays; paid products stay owned for the run.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BillingStore
{
    static bool _paid;
    static readonly List<string> _owned = new List<string>();

    static BillingStore()
    {
        Engine.Restarting += () =>
        {
            _paid = false;
            _owned.Clear();
        };
    }

    public static void Purchase(string productId, Action<string, bool> onResult)
    {
        if (_paid && !_owned.Contains(productId))
        {
            _owned.Add(productId);
        }
        Console.WriteLine("[store] purchase of " + productId + ": " + (_paid ? "paid" : "not paid"));
        onResult?.Invoke(productId, _paid);
    }

    public static void Restore(Action<string[]> onOwned)
    {
        Console.WriteLine("[store] restore: " + (_owned.Count == 0 ? "nothing owned" : string.Join(", ", _owned)));
        onOwned?.Invoke(_owned.ToArray());
    }

    /// <summary>
    /// Test hook: whether the next purchases are paid.
    /// </summary>
    public static void AnswerPaid(bool paid)
    {
        _paid = paid;
    }
}
