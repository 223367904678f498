// Timer for the service stand-ins (ads, store, sign-in): runs an action after some seconds of game
// time, from the engine's frames, as a phone's SDK calls back into the game later.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static class Later
{
    sealed class Entry
    {
        public double due;
        public int frame;
        public Action action;
    }

    static readonly List<Entry> _queue = new List<Entry>();
    static LaterRunner _runner;

    static Later()
    {
        Engine.Restarting += () =>
        {
            _queue.Clear();
            _runner = null;
        };
    }

    /// <summary>
    /// Runs the action once the seconds have passed, never in the frame it was queued in (so 0
    /// means the next frame).
    /// </summary>
    internal static void Run(float seconds, Action action)
    {
        if (_runner == null)
        {
            _runner = new GameObject("[services]").AddComponent<LaterRunner>();
        }
        _queue.Add(new Entry { due = Time.time + seconds, frame = Time.frameCount, action = action });
    }

    internal static void RunDue()
    {
        List<Entry> due = _queue.FindAll(e => e.frame < Time.frameCount && e.due <= Time.time + 1e-4);
        if (due.Count == 0)
        {
            return;
        }
        _queue.RemoveAll(due.Contains);
        foreach (Entry entry in due.OrderBy(e => e.due))
        {
            Engine.Guard(entry.action);
        }
    }
}

sealed class LaterRunner : MonoBehaviour
{
    void Update()
    {
        Later.RunDue();
    }
}
