// Plain stand-in for UniRx's subjects and reactive properties (UniRx) so the game's scripts run here.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace UniRx
{
    /// <summary>The value of a stream that carries no data.</summary>
    public readonly struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    /// <summary>
    /// Passes each value to its current observers; after OnCompleted or OnError it is silent.
    /// </summary>
    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        private readonly List<IObserver<T>> _observers = new List<IObserver<T>>();
        private bool _stopped;

        public void OnNext(T value)
        {
            if (_stopped)
                return;
            foreach (var observer in _observers.ToArray())
                observer.OnNext(value);
        }

        public void OnError(Exception error)
        {
            if (_stopped)
                return;
            _stopped = true;
            foreach (var observer in _observers.ToArray())
                observer.OnError(error);
            _observers.Clear();
        }

        public void OnCompleted()
        {
            if (_stopped)
                return;
            _stopped = true;
            foreach (var observer in _observers.ToArray())
                observer.OnCompleted();
            _observers.Clear();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // An observer that subscribes after OnCompleted or OnError is only added to the list
            // and hears nothing; a UniRx Subject sends it the stored OnCompleted or OnError at
            // once.
            _observers.Add(observer);
            return new Unsubscriber(() => _observers.Remove(observer));
        }
    }

    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    /// <summary>
    /// A value that tells its observers when it changes; a new observer gets the current value
    /// first. Setting an equal value tells nobody.
    /// </summary>
    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        private readonly Subject<T> _changes = new Subject<T>();
        private T _value;

        public ReactiveProperty()
        {
        }

        public ReactiveProperty(T initialValue)
        {
            _value = initialValue;
        }

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                    return;
                _value = value;
                _changes.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = _changes.Subscribe(observer);
            observer.OnNext(_value);
            return subscription;
        }
    }

    /// <summary>Disposes everything added to it; what is added after Dispose is disposed at once.</summary>
    public class CompositeDisposable : IDisposable
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();
        private bool _disposed;

        public void Add(IDisposable item)
        {
            if (_disposed)
            {
                item.Dispose();
                return;
            }
            _items.Add(item);
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            foreach (var item in _items.ToArray())
                item.Dispose();
            _items.Clear();
        }
    }

    /// <summary>Runs its action on the first Dispose only.</summary>
    internal sealed class Unsubscriber : IDisposable
    {
        private Action _dispose;

        public Unsubscriber(Action dispose)
        {
            _dispose = dispose;
        }

        public void Dispose()
        {
            var dispose = _dispose;
            _dispose = null;
            dispose?.Invoke();
        }
    }

    internal sealed class Observer<T> : IObserver<T>
    {
        private readonly Action<T> _onNext;
        private readonly Action<Exception> _onError;
        private readonly Action _onCompleted;

        public Observer(Action<T> onNext, Action<Exception> onError = null, Action onCompleted = null)
        {
            _onNext = onNext;
            _onError = onError ?? (e => ExceptionDispatchInfo.Throw(e));
            _onCompleted = onCompleted ?? (() => { });
        }

        public void OnNext(T value) => _onNext(value);

        public void OnError(Exception error) => _onError(error);

        public void OnCompleted() => _onCompleted();
    }

    internal sealed class Stream<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> _subscribe;

        public Stream(Func<IObserver<T>, IDisposable> subscribe)
        {
            _subscribe = subscribe;
        }

        public IDisposable Subscribe(IObserver<T> observer) => _subscribe(observer);
    }
}
