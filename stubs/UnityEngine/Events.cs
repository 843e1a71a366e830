// Stand-in for the game engine (UnityEngine): plain replacement that runs the game's code; draws nothing.
// Coroutine waits, scene loading and the events the inspector wires (UnityEvent / UnityAction).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal double until;
        internal bool done;
    }

    // Game time: never ends while timeScale is 0.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Runs as a nested routine: checked right away, then once a frame after Update.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int frame;
        internal Action run;
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly SceneRec rec;
        internal Scene(SceneRec rec) { this.rec = rec; }
    }

    // Scenes are the builders registered with Engine.RegisterScene; an operation completes on the next frame.
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.Later(() =>
        {
            if (mode == LoadSceneMode.Single) Engine.UnloadAll();
            Engine.Build(sceneName);
        });

        public static AsyncOperation UnloadSceneAsync(Scene scene) => Engine.Later(() => Engine.Unload(scene.rec));
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Listeners are plain delegates; those the scene builder adds stand for the inspector's persistent ones.
    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        // For a copy made by Instantiate: listeners on components of the original point at the copy's.
        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = calls.ConvertAll(d => d.Target is Object o && map.TryGetValue(o, out Object m)
                ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d);
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.RemoveAll(d => d.Equals(call));
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }
}
