// Stand-in for the Unity engine's player loop and scene, which Unity gives no API for: the host
// runs frames through RunFrame and RunSeconds and registers the loader of scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// The host's loader of scenes, called by Application.LoadLevel with the scene's index.
        /// </summary>
        public static Action<int> loader;
        internal static List<GameObject> objects = new List<GameObject>();
        static List<Wait> waits = new List<Wait>();
        static int frame;
        static float now;

        class Wait
        {
            public int frame;
            public float due;
            public Action action;
        }

        /// <summary>
        /// One frame: Start once for each behaviour before its first Update, then Update on every
        /// enabled behaviour whose object is active in the hierarchy, then due Invokes and coroutines.
        /// </summary>
        public static void RunFrame(float length)
        {
            frame++;
            Time.deltaTime = length * Time.timeScale;
            now += Time.deltaTime;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in objects)
                foreach (Component component in gameObject.components)
                    if (component is MonoBehaviour behaviour)
                        behaviours.Add(behaviour);
            foreach (MonoBehaviour behaviour in behaviours)
                if (Runs(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            foreach (MonoBehaviour behaviour in behaviours)
                if (Runs(behaviour) && behaviour.started)
                    Call(behaviour, "Update");
            foreach (Wait wait in waits.ToArray())
                if (wait.frame < frame && now >= wait.due && waits.Remove(wait))
                    wait.action();
        }

        /// <summary>
        /// Frames of 1/60 s for that many seconds.
        /// </summary>
        public static void RunSeconds(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds * 60); i > 0; i--)
                RunFrame(1f / 60);
        }

        static bool Runs(MonoBehaviour behaviour)
        {
            return behaviour.enabled && behaviour.gameObject.activeInHierarchy && objects.Contains(behaviour.gameObject);
        }

        /// <summary>
        /// Calls a script's method by name; an exception is logged and the game goes on, as in Unity.
        /// </summary>
        internal static void Call(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void Later(float seconds, Action action)
        {
            waits.Add(new Wait { frame = frame, due = now + seconds, action = action });
        }

        /// <summary>
        /// Runs a coroutine to its next yield: WaitForSeconds resumes it after that many scaled
        /// seconds, anything else on the next frame.
        /// </summary>
        internal static void Step(IEnumerator routine)
        {
            if (routine.MoveNext())
                Later(routine.Current is WaitForSeconds wait ? wait.seconds : 0, () => Step(routine));
        }

        /// <summary>
        /// Ends the open scene: every object, pending Invoke and coroutine goes.
        /// </summary>
        internal static void Clear()
        {
            objects.Clear();
            waits.Clear();
        }
    }
}
