// Stand-in for Unity's player loop: the frame loop (Frames, for play/ and tests), Time, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Frames
    {
        public const float StepSeconds = 1f / 60f;
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();

        internal static void ScheduleDestroy(Object obj, float delay) => destroys.Add((obj, Time.time + delay));

        // One frame: Start where due, Update, coroutines, OnAnimatorIK, LateUpdate, OnGUI, trigger and particle collision checks, end-of-frame coroutines, destroys.
        public static void Step()
        {
            // Each step advances time by a fixed 1/60 second times timeScale, not by measured
            // frame time, and sends no FixedUpdate, unlike Unity's player loop.
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Time.unscaledTime += StepSeconds;
            Time.realtimeSinceStartup += StepSeconds;
            Input.BeginFrame();
            var list = MonoBehaviour.live.ToArray();
            foreach (var mb in list)
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled && !mb.destroyed) mb.RunStart();
            Send(list, "Update");
            Coroutine.Tick(false);
            Send(list.Where(mb => MonoBehaviour.FindMessage(mb.GetType(), "OnAnimatorIK") != null && mb.GetComponent<Animator>() is Animator a && a.isActiveAndEnabled).ToArray(), "OnAnimatorIK"); // the Animator's IK pass
            Send(list, "LateUpdate");
            Send(list, "OnGUI");
            Physics.CheckTriggers();
            ParticleSystem.CheckCollisions();
            Coroutine.Tick(true);
            foreach (var d in destroys.Where(d => d.at <= Time.time).ToList())
            {
                destroys.Remove(d);
                Object.DestroyNow(d.obj);
            }
            MonoBehaviour.live.RemoveAll(mb => mb.destroyed);
            Input.EndFrame();
        }

        static void Send(MonoBehaviour[] list, string message)
        {
            foreach (var mb in list)
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) mb.Send(message);
        }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / StepSeconds); i < n; i++) Step();
        }

        // Runs frames until no coroutine or delayed destroy is waiting (at least one frame).
        public static void RunUntilIdle(float maxSeconds = 30f)
        {
            float end = Time.unscaledTime + maxSeconds;
            do Step();
            while ((Coroutine.running.Count > 0 || destroys.Count > 0) && Time.unscaledTime < end);
        }

        // Destroys every object and resets time, input, logs, random, the prefab cache and the instance ids (so each test repeats).
        public static void Reset()
        {
            foreach (var go in GameObject.sceneObjects.ToArray())
                if (go && go.transform.parent == null) Object.DestroyNow(go);
            GameObject.sceneObjects.Clear();
            MonoBehaviour.live.Clear();
            Coroutine.running.Clear();
            destroys.Clear();
            Physics.overlaps.Clear();
            ParticleSystem.pending.Clear();
            Time.frameCount = 0; Time.time = 0; Time.unscaledTime = 0; Time.realtimeSinceStartup = 0; Time.timeScale = 1f;
            Input.Reset();
            Debug.Logs.Clear();
            Random.InitState(Random.DefaultSeed);
            Resources.Clear();
            SceneHelper.added.Clear();
            Object.nextId = 0;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float time, unscaledTime, realtimeSinceStartup;
        public static int frameCount;
        public static float deltaTime => Frames.StepSeconds * timeScale;
        public static float unscaledDeltaTime => Frames.StepSeconds;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float end;
        /// <summary>
        /// Real time here is the number of steps times 1/60 second, not the wall clock that Unity
        /// uses.
        /// </summary>
        public WaitForSecondsRealtime(float time) { end = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < end;
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        object wait;
        float resumeAt;
        int lastFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Advance()
        {
            lastFrame = Time.frameCount;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || done) { done = true; running.Remove(this); return; }
            wait = routine.Current;
            if (wait is WaitForSeconds w) resumeAt = Time.time + w.seconds;
            else if (wait is IEnumerator e && !(wait is CustomYieldInstruction)) wait = owner.StartCoroutine(e);
        }

        bool Ready(bool endOfFrame)
        {
            if (endOfFrame) return wait is WaitForEndOfFrame;
            if (lastFrame == Time.frameCount || wait is WaitForEndOfFrame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine c: return c.done;
                case CustomYieldInstruction y: return !y.keepWaiting;
                default: return true;
            }
        }

        internal static void Tick(bool endOfFrame)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done || !c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; running.Remove(c); }
                else if (c.Ready(endOfFrame)) c.Advance();
            }
        }
    }
}
