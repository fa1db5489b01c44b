// Stand-in for Unity's yield instructions and Coroutine handle; StandIn.Engine resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal int ResumeFrame;
        internal float ResumeTime;
        internal bool Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float _progress;
        bool _done;
        public bool isDone => _done;
        public float progress => _progress;
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// In this stub, a handler added after Finish is never called, while Unity calls one added
        /// to a finished operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Finish()
        {
            _progress = 1f;
            _done = true;
            completed?.Invoke(this);
        }
    }
}
