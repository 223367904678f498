// Stand-in for the Ketchapp cross-promotion SDK: the promo square's state, printed as the phone
// would show it.
using System;
using System.Globalization;
using UnityEngine;

public static class KetchappPromo
{
    static KetchappPromo()
    {
        Engine.Restarting += () => State = "none";
    }

    /// <summary>
    /// "none", "requested", "fetched", "shown at (x, y)" or "removed".
    /// </summary>
    public static string State { get; private set; } = "none";

    public static void RequestKetchappPromo()
    {
        Set("requested", "promo requested");
    }

    public static void FetchKetchappSquare()
    {
        Set("fetched", "square fetched");
    }

    public static void ShowKetchappSquare(float x, float y)
    {
        string at = string.Format(CultureInfo.InvariantCulture, "({0}, {1})", x, y);
        Set("shown at " + at, "square shown at " + at);
    }

    public static void RemoveKetchappSquare()
    {
        Set("removed", "square removed");
    }

    static void Set(string state, string message)
    {
        State = state;
        Console.WriteLine("[promo] " + message);
    }
}
