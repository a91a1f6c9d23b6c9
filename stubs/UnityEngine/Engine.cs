// Stand-in for Unity's player loop, the entry a host drives: each frame runs the pending Starts,
// every Update, the coroutines whose wait is over, then the end of frame (cameras render, dirty
// Graphics rebuild, WaitForEndOfFrame resumes).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using HutongGames.PlayMaker;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        public static int frameCount { get; private set; }

        internal static double realtime => clock.Elapsed.TotalSeconds;

        internal static void Added(Component c)
        {
            c.Added();
            if (c is MonoBehaviour m)
            {
                Call(m, "Awake");
                starting.Add(m);
            }
        }

        /// <summary>Calls a method by name, private ones too, when the target has it with that many parameters.</summary>
        internal static void Call(object target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null || m.GetParameters().Length != args.Length)
            {
                return;
            }
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        static Component[] Components() => objects.SelectMany(o => o.components).ToArray();

        /// <summary>Runs one frame. Time.time moves on by the real time since the last frame, scaled.</summary>
        public static void Step()
        {
            Thread.Sleep(1);
            frameCount++;
            Time.time += (float)(realtime - lastFrame) * Time.timeScale;
            lastFrame = realtime;
            while (starting.Count > 0)
            {
                MonoBehaviour[] now = starting.ToArray();
                starting.Clear();
                foreach (MonoBehaviour m in now.Where(m => m))
                {
                    Call(m, "Start");
                }
            }
            foreach (MonoBehaviour m in Components().OfType<MonoBehaviour>())
            {
                Call(m, "Update");
            }
            foreach (Coroutine c in coroutines.ToArray().Where(c => c.Ready))
            {
                c.Advance();
            }
            Coroutine[] endOfFrame = coroutines.Where(c => c.wait is WaitForEndOfFrame).ToArray();
            foreach (Camera camera in Components().OfType<Camera>())
            {
                camera.Render();
            }
            foreach (Graphic g in Components().OfType<Graphic>())
            {
                g.Rebuild();
            }
            foreach (Coroutine c in endOfFrame)
            {
                c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs frames until the condition holds, at most maxFrames; returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Step();
            }
            return condition();
        }

        /// <summary>Empties the scene, its coroutines and the global FSM variables, and resets the time scale.</summary>
        public static void Clear()
        {
            foreach (GameObject o in objects)
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            coroutines.Clear();
            starting.Clear();
            FsmVariables.GlobalVariables = new FsmVariables();
            Time.timeScale = 1;
        }
    }
}
