// Part of the stand-ins for the store and social plugins: on a device their answers (product data,
// purchase results, sign-in and request events) arrive on a later frame, after the call has returned.
// This hidden object keeps that order: what is queued here runs in its Update on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class PluginCallbacks : MonoBehaviour
{
    private static readonly Queue<Action> Pending = new Queue<Action>();
    private static GameObject _holder;

    /// <summary>Runs the action on the next frame.</summary>
    public static void Later(Action action)
    {
        if (_holder == null || !EngineHost.Objects.Contains(_holder))
        {
            // The engine was reset (or this is the first answer): answers owed to the old objects go.
            Pending.Clear();
            _holder = new GameObject("PluginCallbacks");
            _holder.AddComponent<PluginCallbacks>();
            UnityEngine.Object.DontDestroyOnLoad(_holder);
        }
        Pending.Enqueue(action);
    }

    private void Update()
    {
        for (int count = Pending.Count; count > 0; count--)
        {
            Pending.Dequeue()();
        }
    }
}
