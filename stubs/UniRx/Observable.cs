// Plain stand-in for UniRx's operators and subscription helpers (UniRx) so the game's scripts run here.
using System;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Emits 0, 1, 2… on each UnityEngine.Host.FrameUpdate while subscribed.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return new Stream<long>(observer =>
            {
                long frame = 0;
                Action tick = () => observer.OnNext(frame++);
                Host.FrameUpdate += tick;
                return new Unsubscriber(() => Host.FrameUpdate -= tick);
            });
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return new Stream<T>(observer => source.Subscribe(new Observer<T>(value =>
            {
                if (predicate(value))
                    observer.OnNext(value);
            }, observer.OnError, observer.OnCompleted)));
        }

        /// <summary>Passes values until <paramref name="other"/> emits, then completes.</summary>
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return new Stream<T>(observer =>
            {
                var subscriptions = new CompositeDisposable();
                subscriptions.Add(other.Subscribe(new Observer<TOther>(_ =>
                {
                    subscriptions.Dispose();
                    observer.OnCompleted();
                }, observer.OnError)));
                subscriptions.Add(source.Subscribe(observer));
                return subscriptions;
            });
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new Observer<T>(onNext));
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes <paramref name="disposable"/> when the component's GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            // A null or destroyed component is not checked for here; UniRx disposes the item at
            // once in that case instead of keeping it.
            var keeper = component.GetComponent<DisposeOnDestroy>();
            if (keeper == null)
                keeper = component.gameObject.AddComponent<DisposeOnDestroy>();
            keeper.disposables.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }

    /// <summary>Hidden helper that AddTo puts on a GameObject.</summary>
    internal sealed class DisposeOnDestroy : MonoBehaviour
    {
        internal readonly CompositeDisposable disposables = new CompositeDisposable();

        private void OnDestroy()
        {
            disposables.Dispose();
        }
    }
}
