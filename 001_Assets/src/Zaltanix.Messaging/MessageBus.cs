using System;
using System.Collections.Generic;
using System.Linq;
using Zaltanix.Kernel;

namespace Zaltanix.Messaging
{
    public class MessageBus : IMessageBusGlobalSubscriber
    {
        private readonly List<KeyValuePair<Type, Action<IMessageBusEvent>>> _subscribers = new List<KeyValuePair<Type, Action<IMessageBusEvent>>>();

        public void Subscribe<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent
        {
            _subscribers.Add(new KeyValuePair<Type, Action<IMessageBusEvent>>(typeof(T), callback));
        }

        public void UnSubscribe<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent
        {
            int index = _subscribers.FindIndex(pair => pair.Key == typeof(T) && pair.Value == callback);
            if (index >= 0)
            {
                _subscribers.RemoveAt(index);
            }
        }

        public void SubscribeToGlobalBus<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent
        {
            Subscribe<T>(callback);
        }

        public void UnSubscribeFromGlobalBus<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent
        {
            UnSubscribe<T>(callback);
        }

        public void Notify<T>() where T : IMessageBusEvent, new()
        {
            Notify(new T());
        }

        public void Notify<T>(T busEvent) where T : IMessageBusEvent
        {
            foreach (KeyValuePair<Type, Action<IMessageBusEvent>> subscriber in _subscribers.ToList())
            {
                if (subscriber.Key.IsInstanceOfType(busEvent) && _subscribers.Contains(subscriber))
                {
                    subscriber.Value(busEvent);
                }
            }
        }
    }
}
