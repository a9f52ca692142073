using System;
using Zaltanix.Messaging;

namespace Zaltanix.Kernel
{
    public interface IMessageBusGlobalSubscriber : IMessageBus
    {
        void SubscribeToGlobalBus<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent;

        void UnSubscribeFromGlobalBus<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent;
    }
}
