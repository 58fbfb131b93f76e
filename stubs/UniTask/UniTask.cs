// Plain stand-in for UniTask's API (Cysharp.Threading.Tasks) so the game's scripts run here.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// An awaitable that finishes on a later frame; the awaiting code resumes inside
    /// UnityEngine.Host.FrameUpdate.
    /// </summary>
    public readonly struct UniTask
    {
        private readonly FrameWait _wait;

        private UniTask(FrameWait wait)
        {
            _wait = wait;
        }

        /// <summary>Resumes on the <paramref name="delayFrameCount"/>-th frame from now.</summary>
        public static UniTask DelayFrame(int delayFrameCount)
        {
            int frames = 0;
            return new UniTask(new FrameWait(() => ++frames >= delayFrameCount));
        }

        /// <summary>Checks <paramref name="predicate"/> each frame from the next one on.</summary>
        public static UniTask WaitUntil(Func<bool> predicate)
        {
            return new UniTask(new FrameWait(predicate));
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter(_wait);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly FrameWait _wait;

            internal Awaiter(FrameWait wait)
            {
                _wait = wait;
            }

            public bool IsCompleted => _wait.done;

            public void GetResult()
            {
                if (_wait.error != null)
                    ExceptionDispatchInfo.Throw(_wait.error);
            }

            public void OnCompleted(Action continuation) => _wait.continuation = continuation;

            public void UnsafeOnCompleted(Action continuation) => _wait.continuation = continuation;
        }
    }

    /// <summary>
    /// A condition checked once a frame; when it holds (or throws) the awaiting code resumes.
    /// </summary>
    internal sealed class FrameWait
    {
        private static readonly List<FrameWait> _waiting = new List<FrameWait>();
        private static bool _hooked;

        private readonly Func<bool> _isDone;
        private readonly int _createdFrame = UnityEngine.Time.frameCount;
        internal bool done;
        internal Exception error;
        internal Action continuation;

        internal FrameWait(Func<bool> isDone)
        {
            _isDone = isDone;
            if (!_hooked)
            {
                _hooked = true;
                UnityEngine.Host.FrameUpdate += Update;
            }
            _waiting.Add(this);
        }

        /// <summary>Drops every pending wait; for UnityEngine.Host.Reset to call.</summary>
        internal static void ResetState()
        {
            _waiting.Clear();
        }

        private static void Update()
        {
            foreach (var wait in _waiting.ToArray())
            {
                if (wait._createdFrame == UnityEngine.Time.frameCount)
                    continue;
                try
                {
                    wait.done = wait._isDone();
                }
                catch (Exception e)
                {
                    wait.error = e;
                    wait.done = true;
                }
                if (!wait.done)
                    continue;
                _waiting.Remove(wait);
                wait.continuation?.Invoke();
            }
        }
    }
}
