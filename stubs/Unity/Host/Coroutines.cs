// Stand-in for Unity's coroutine scheduler: runs each routine up to its first yield at once, then resumes it after Update as its yield asks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Host
{
    internal static class Coroutines
    {
        private static readonly List<Coroutine> Running = new List<Coroutine>();

        internal static void Reset()
        {
            Running.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.gameObject.name + "' is inactive!");
                return null;
            }

            Coroutine coroutine = new Coroutine { Owner = owner };
            coroutine.Routines.Push(routine);
            Running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                Finish(coroutine);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in Running.Where(c => c.Owner == (object)owner).ToList())
            {
                Finish(coroutine);
            }
        }

        /// <summary>Resumes every routine whose wait is over (after Update, as in Unity).</summary>
        internal static void Step()
        {
            foreach (Coroutine coroutine in Running.ToList())
            {
                if (!coroutine.Done && IsReady(coroutine))
                {
                    Advance(coroutine);
                }
            }
        }

        private static bool IsReady(Coroutine coroutine)
        {
            if (coroutine.Waiting is Coroutine other)
            {
                return other.Done;
            }

            float now = coroutine.Waiting is WaitForSecondsRealtime ? Time.UnscaledTime : Time.time;
            // A little slack, so that float rounding does not hold a wait over by a frame.
            return Time.FrameCount >= coroutine.WaitFrame && now >= coroutine.WaitUntil - 0.0001f;
        }

        private static void Advance(Coroutine coroutine)
        {
            while (!coroutine.Done)
            {
                IEnumerator routine = coroutine.Routines.Peek();
                bool moved;

                try
                {
                    moved = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(coroutine);
                    return;
                }

                if (!moved)
                {
                    coroutine.Routines.Pop();

                    if (coroutine.Routines.Count == 0)
                    {
                        Finish(coroutine);
                    }

                    continue;
                }

                object yielded = routine.Current;

                if (yielded is IEnumerator nested)
                {
                    coroutine.Routines.Push(nested);
                    continue;
                }

                // Any yielded value that is not an IEnumerator, a Coroutine or one of the two
                // timed waits (WaitForEndOfFrame and WaitForFixedUpdate among them) only waits for
                // the next frame and resumes after that frame's Update. Unity instead resumes
                // WaitForEndOfFrame at the end of the current frame and WaitForFixedUpdate after
                // the next FixedUpdate.
                coroutine.Waiting = yielded;
                coroutine.WaitFrame = Time.FrameCount + 1;
                coroutine.WaitUntil = yielded is WaitForSeconds seconds ? Time.time + seconds.Seconds
                    : yielded is WaitForSecondsRealtime realtime ? Time.UnscaledTime + realtime.Seconds
                    : 0;
                return;
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.Done = true;
            Running.Remove(coroutine);
        }
    }
}
