// Stand-in for the Unity engine: coroutines and what they wait on. A coroutine runs to its first yield inside
// StartCoroutine; after that EngineHost resumes it once a frame when what it yielded is done.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done = true;
        private readonly IEnumerator routine;
        private object wait;
        private float resumeAt;
        private int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Resume()
        {
            if (!done && frame != Time.frameCount && !Waiting()) Next();
        }

        // null and WaitForEndOfFrame wait for the next frame only.
        private bool Waiting()
        {
            // Unity resumes a WaitForEndOfFrame at the end of the same frame; this stub resumes it
            // on the next.
            if (wait is WaitForSeconds) return Time.time < resumeAt;
            if (wait is WWW) return !((WWW)wait).isDone;
            if (wait is AsyncOperation) return !((AsyncOperation)wait).isDone;
            return wait is Coroutine && !((Coroutine)wait).done;
        }

        internal void Next()
        {
            done = false;
            frame = Time.frameCount;
            bool more = false;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            if (!more)
            {
                Stop();
                return;
            }
            wait = routine.Current;
            WaitForSeconds seconds = wait as WaitForSeconds;
            if (seconds != null) resumeAt = Time.time + seconds.seconds;
        }

        internal void Stop()
        {
            done = true;
            EngineHost.Coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // A scene loading in the background: ready (progress 0.9) at once, loaded at the end of the frame in which
    // allowSceneActivation is true.
    public class AsyncOperation : YieldInstruction
    {
        private readonly string scene;

        internal AsyncOperation(string scene)
        {
            this.scene = scene;
        }

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>
        /// Fixed at 0.9 here; in Unity it rises from 0.
        /// </summary>
        public float progress { get; private set; } = 0.9f;

        public bool isDone { get; private set; }

        internal string Finish()
        {
            EngineHost.Loading.Remove(this);
            progress = 1f;
            isDone = true;
            return scene;
        }
    }
}
