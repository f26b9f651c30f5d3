// Stand-in for the Unity engine: MonoBehaviour and coroutines (yield null, WaitForSeconds of
// simulated time, and waiting for a nested StartCoroutine).
using System;
using System.Collections;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        /// <summary>Runs the routine up to its first yield now; the frames carry it on.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = this };
            EngineLoop.coroutines.Add(co);
            co.step();
            return co;
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal int lastFrame;
        internal float resumeAt;
        internal Coroutine waitFor;

        /// <summary>Ready a later frame, once its wait is over.</summary>
        internal bool ready => EngineLoop.frameCount > lastFrame && (waitFor != null ? waitFor.done : Time.time >= resumeAt);

        internal void step()
        {
            lastFrame = EngineLoop.frameCount;
            bool more;
            try {
                more = routine.MoveNext();
            }
            catch (Exception e) {
                Debug.LogException(e);
                more = false;
            }
            if (!more) {
                done = true;
                // A caller waiting on this one goes on at once, as in Unity.
                foreach (Coroutine co in EngineLoop.coroutines.ToArray()) {
                    if (co.waitFor == this && !co.done) {
                        co.step();
                    }
                }
                return;
            }
            waitFor = routine.Current as Coroutine;
            resumeAt = Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0);
        }
    }
}
