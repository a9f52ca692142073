using System;

namespace Zaltanix.Messaging
{
    public interface IMessageBus
    {
        void Subscribe<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent;

        void UnSubscribe<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent;

        void Notify<T>(T busEvent) where T : IMessageBusEvent;

        void Notify<T>() where T : IMessageBusEvent, new();
    }
}
