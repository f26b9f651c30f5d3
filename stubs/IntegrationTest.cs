// Stand-in for Unity Test Tools: IntegrationTest.Pass, the DynamicTest and Timeout attributes and
// a runner for one check. MonoBehaviour holds a nested IntegrationTest class so that the name
// binds inside MonoBehaviours, where the namespace of the same name could not be reached.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace IntegrationTest
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DynamicTestAttribute : Attribute
    {
        public readonly string sceneName;
        public DynamicTestAttribute(string sceneName) { this.sceneName = sceneName; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TimeoutAttribute : Attribute
    {
        public readonly float timeout;
        public TimeoutAttribute(float seconds) { timeout = seconds; }
    }

    public static class TestRunner
    {
        internal static bool passed;
        static string failure;

        /// <summary>Runs the check in a fresh copy of its scene: null when it passed, else the
        /// failure message (a logged exception, or "timed out").</summary>
        public static string Run(Type check)
        {
            EngineLoop.Reset();
            // Dice, recruits and map rolls are the same every run, so a check's outcome repeats.
            UnityEngine.Random.InitState(0);
            passed = false;
            failure = null;
            Application.logMessageReceived += onLog;
            try {
                SceneManager.LoadScene(check.GetCustomAttribute<DynamicTestAttribute>().sceneName);
                do {
                    EngineLoop.RunFrame();
                } while (failure == null && (EngineLoop.pendingLoads.Count > 0 || EngineLoop.startsPending));
                if (failure == null) {
                    new GameObject(check.Name).AddComponent(check);
                }
                float end = Time.time + (check.GetCustomAttribute<TimeoutAttribute>()?.timeout ?? 5);
                while (failure == null && !passed && Time.time < end) {
                    EngineLoop.RunFrame();
                }
                return passed ? null : failure ?? "timed out";
            }
            finally {
                Application.logMessageReceived -= onLog;
            }
        }

        static void onLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception && !passed) {
                failure ??= condition;
            }
        }
    }
}

namespace UnityEngine
{
    public partial class MonoBehaviour
    {
        public static class IntegrationTest
        {
            public static void Pass()
            {
                global::IntegrationTest.TestRunner.passed = true;
            }

            public class DynamicTestAttribute : global::IntegrationTest.DynamicTestAttribute
            {
                public DynamicTestAttribute(string sceneName) : base(sceneName) { }
            }

            public class TimeoutAttribute : global::IntegrationTest.TimeoutAttribute
            {
                public TimeoutAttribute(float seconds) : base(seconds) { }
            }
        }
    }
}
