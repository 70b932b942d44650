// Stand-in for UniRx: ReactiveProperty (a value that tells its subscribers when it changes;
// serialized as its plain value) and the few observable members the game uses.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UniRx
{
    public interface IObservable<T>
    {
        IDisposable Subscribe(IObserver<T> observer);
    }

    public interface IObserver<T>
    {
        void OnNext(T value);
        void OnError(Exception error);
        void OnCompleted();
    }

    internal sealed class ActionObserver<T> : IObserver<T>
    {
        private readonly Action<T> _onNext;
        public ActionObserver(Action<T> onNext) { _onNext = onNext; }
        public void OnNext(T value) { _onNext(value); }
        /// <summary>
        /// Errors are dropped here, while UniRx's Subscribe given only onNext rethrows them.
        /// </summary>
        public void OnError(Exception error) { }
        public void OnCompleted() { }
    }

    internal sealed class Unsubscriber : IDisposable
    {
        private Action _dispose;
        public Unsubscriber(Action dispose) { _dispose = dispose; }
        public void Dispose() { _dispose?.Invoke(); _dispose = null; }
    }

    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    [JsonConverter(typeof(ReactivePropertyConverter))]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        private T _value;
        private readonly List<IObserver<T>> _observers = new List<IObserver<T>>();

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue) { _value = initialValue; }

        public T Value
        {
            get { return _value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            _value = value;
            foreach (IObserver<T> o in _observers.ToArray()) o.OnNext(value);
        }

        /// <summary>Subscribers get the current value at once, then each change.</summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            _observers.Add(observer);
            observer.OnNext(_value);
            return new Unsubscriber(() => _observers.Remove(observer));
        }

        public bool HasObservers { get { return _observers.Count > 0; } }

        /// <summary>
        /// This only forgets the subscribers, while UniRx's ReactiveProperty also sends them
        /// OnCompleted when disposed.
        /// </summary>
        public void Dispose() { _observers.Clear(); }

        public override string ToString() { return _value == null ? "(null)" : _value.ToString(); }
    }

    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty() { }
        public FloatReactiveProperty(float initialValue) : base(initialValue) { }
    }

    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty() { }
        public StringReactiveProperty(string initialValue) : base(initialValue) { }
    }

    /// <summary>Reads and writes a ReactiveProperty as its plain value.</summary>
    public class ReactivePropertyConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            for (Type t = objectType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ReactiveProperty<>)) return true;
            }
            return false;
        }

        private static Type ValueType(Type objectType)
        {
            for (Type t = objectType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ReactiveProperty<>)) return t.GetGenericArguments()[0];
            }
            return typeof(object);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            object value = serializer.Deserialize(reader, ValueType(objectType));
            object target = existingValue ?? Activator.CreateInstance(objectType);
            objectType.GetProperty("Value").SetValue(target, value);
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value.GetType().GetProperty("Value").GetValue(value));
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext));
        }
    }

    public static class Observable
    {
        private sealed class EmptyObservable<T> : IObservable<T>
        {
            public IDisposable Subscribe(IObserver<T> observer)
            {
                observer.OnCompleted();
                return new Unsubscriber(null);
            }
        }

        private sealed class WhereObservable<T> : IObservable<T>
        {
            private readonly IObservable<T> _source;
            private readonly Func<T, bool> _predicate;
            public WhereObservable(IObservable<T> source, Func<T, bool> predicate) { _source = source; _predicate = predicate; }
            public IDisposable Subscribe(IObserver<T> observer)
            {
                // Values reach the observer through an ActionObserver, so the source's OnError and
                // OnCompleted never get through, unlike UniRx's Where, which passes them on.
                return _source.Subscribe(new ActionObserver<T>(v => { if (_predicate(v)) observer.OnNext(v); }));
            }
        }

        public static IObservable<T> Empty<T>() { return new EmptyObservable<T>(); }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) { return new WhereObservable<T>(source, predicate); }
    }
}
