// Stand-in for UniRx's ReactiveProperty (the UniRx asset is not available outside Unity): tells each subscriber the current value, then every change; reads and writes as its plain value in JSON.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UniRx
{
    [JsonConverter(typeof(ReactivePropertyJsonConverter))]
    public class ReactiveProperty<T> : IObservable<T>
    {
        private readonly List<IObserver<T>> _observers = new List<IObserver<T>>();
        private T _value;

        public T Value
        {
            get { return _value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }
                _value = value;
                foreach (IObserver<T> observer in _observers.ToArray())
                {
                    observer.OnNext(value);
                }
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            _observers.Add(observer);
            observer.OnNext(_value);
            return new Subscription(() => _observers.Remove(observer));
        }

        private sealed class Subscription : IDisposable
        {
            private Action _dispose;

            public Subscription(Action dispose)
            {
                _dispose = dispose;
            }

            public void Dispose()
            {
                _dispose?.Invoke();
                _dispose = null;
            }
        }
    }

    public sealed class ReactivePropertyJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(ReactiveProperty<>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            object property = existingValue ?? Activator.CreateInstance(objectType);
            object value = serializer.Deserialize(reader, objectType.GetGenericArguments()[0]);
            objectType.GetProperty("Value").SetValue(property, value);
            return property;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value.GetType().GetProperty("Value").GetValue(value));
        }
    }

    public static class ObserverExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext));
        }

        private sealed class ActionObserver<T> : IObserver<T>
        {
            private readonly Action<T> _onNext;

            public ActionObserver(Action<T> onNext)
            {
                _onNext = onNext;
            }

            public void OnNext(T value)
            {
                _onNext(value);
            }

            public void OnError(Exception error)
            {
                throw error;
            }

            public void OnCompleted()
            {
            }
        }
    }
}
