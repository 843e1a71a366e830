// Stand-in helper shared by the library stand-ins (DOTween, AkSoundEngine, Heyzap, GameAnalytics):
// a hidden object whose Update advances the tweens and runs calls put off to a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
    internal class Runner : MonoBehaviour
    {
        static Runner instance;
        static readonly List<(int frame, Action call)> calls = new List<(int, Action)>();

        static Runner() { Engine.Resetting += () => calls.Clear(); }

        // Made again when gone (Engine.Reset destroys everything).
        internal static void Ensure()
        {
            if (instance != null) return;
            var go = new GameObject("StandInRunner");
            instance = go.AddComponent<Runner>();
            DontDestroyOnLoad(go);
        }

        // Runs call in the runner's Update once `frames` frames have passed.
        internal static void Later(int frames, Action call)
        {
            Ensure();
            calls.Add((Engine.FrameCount + frames, call));
        }

        void Update()
        {
            DG.Tweening.DOTween.Step();
            var due = calls.FindAll(c => c.frame <= Engine.FrameCount);
            calls.RemoveAll(c => c.frame <= Engine.FrameCount);
            foreach (var c in due) c.call();
        }
    }
}
