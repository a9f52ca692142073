/*
 * Connects four click event types on the message bus to the four public Action fields, which the
 * owner assigns. SubscribeToEvents registers whatever delegates the fields hold at that moment, so
 * handlers must be set before it runs and left unchanged until UnSubscribeToEvents, which hands
 * the fields' current values back to the bus. IsSubscribed makes repeated calls to either method
 * do nothing, and Dispose unsubscribes.
 */
using System;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Utils.Behaviours;

namespace Zaltanix.Zombies.Utils.Input
{
    public class InputHandler : IEventSubscriber, IDisposable
    {
        private readonly IMessageBus _messageBus;

        public Action<IMessageBusEvent> OnClickOnPlane;
        public Action<IMessageBusEvent> OnLongClickOnPlane;
        public Action<IMessageBusEvent> OnClickOnGrid;
        public Action<IMessageBusEvent> OnLongClickOnGrid;

        public InputHandler(IMessageBus messageBus)
        {
            _messageBus = messageBus;
        }

        public bool IsSubscribed { get; private set; }

        public void SubscribeToEvents()
        {
            if (IsSubscribed)
            {
                return;
            }

            // With no bus the method returns before IsSubscribed is set, so UnSubscribeToEvents
            // and Dispose also do nothing.
            if (_messageBus == null)
            {
                return;
            }

            _messageBus.Subscribe<Events.ClickOnPlaneEvent>(OnClickOnPlane);
            _messageBus.Subscribe<Events.LongClickOnPlaneEvent>(OnLongClickOnPlane);
            _messageBus.Subscribe<Events.ClickOnGridEvent>(OnClickOnGrid);
            _messageBus.Subscribe<Events.LongClickOnGridEvent>(OnLongClickOnGrid);

            IsSubscribed = true;
        }

        public void UnSubscribeToEvents()
        {
            if (!IsSubscribed)
            {
                return;
            }

            if (_messageBus == null)
            {
                return;
            }

            _messageBus.UnSubscribe<Events.ClickOnPlaneEvent>(OnClickOnPlane);
            _messageBus.UnSubscribe<Events.LongClickOnPlaneEvent>(OnLongClickOnPlane);
            _messageBus.UnSubscribe<Events.ClickOnGridEvent>(OnClickOnGrid);
            _messageBus.UnSubscribe<Events.LongClickOnGridEvent>(OnLongClickOnGrid);

            IsSubscribed = false;
        }
        
        public void Dispose()
        {
            UnSubscribeToEvents();
        }
    }
}
