using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Utils.Injection;
using Zenject;
using ClickOnPlaneEvent = Zaltanix.Zombies.Utils.Input.Events.ClickOnPlaneEvent;
using LongClickOnPlaneEvent = Zaltanix.Zombies.Utils.Input.Events.LongClickOnPlaneEvent;
using ClickOnGridEvent = Zaltanix.Zombies.Utils.Input.Events.ClickOnGridEvent;
using LongClickOnGridEvent = Zaltanix.Zombies.Utils.Input.Events.LongClickOnGridEvent;

namespace Zaltanix.Zombies.Utils.Behaviours.States
{
    /// <summary>
    /// A state of a StatesController
    /// </summary>
    public abstract class State : System.IDisposable, IEventSubscriber
    {
        /// <summary>
        /// The parent system
        /// </summary>
        public StatesController ParentSystem { get; set; }

        /// <summary>
        /// MessageBus
        /// </summary>
        [Inject] protected Zaltanix.Messaging.IMessageBus MessageBus;

        /// <summary>
        /// Enter this instance.
        /// </summary>
        public void Enter()
        {
            // Subscribing before OnEnter puts the input handlers in place before any enter logic
            // runs.
            SubscribeToEvents();
            OnEnter();
        }

        /// <summary>
        /// Abstract function to be implemented by derived classes to specify what should be done when entering this state
        /// </summary>
        protected abstract void OnEnter();

        /// <summary>
        /// Exit this instance.
        /// </summary>
        public void Exit()
        {
            // Unsubscribing first means no input handler runs while OnExit tears the state down.
            UnSubscribeToEvents();
            OnExit();
        }

        private void OnClickOnPlaneEvent(Zaltanix.Messaging.IMessageBusEvent eventData)
        {
            // The bus hands over the base event type. The cast drops anything that is not a
            // ClickOnPlaneEvent instead of throwing.
            var d = eventData as ClickOnPlaneEvent;
            if (d == null) return;
            OnClickOnPlane(d);
        }

        private void OnLongClickOnPlaneEvent(Zaltanix.Messaging.IMessageBusEvent eventData)
        {
            // Same filtering as the plane click handler, for long clicks.
            var d = eventData as LongClickOnPlaneEvent;
            if (d == null) return;
            OnLongClickOnPlane(d);
        }

        private void OnClickOnGridEvent(Zaltanix.Messaging.IMessageBusEvent eventData)
        {
            var d = eventData as ClickOnGridEvent;
            if (d == null) return;
            OnClickOnGrid(d);
        }

        private void OnLongClickOnGridEvent(Zaltanix.Messaging.IMessageBusEvent eventData)
        {
            var d = eventData as LongClickOnGridEvent;
            if (d == null) return;
            OnLongClickOnGrid(d);
        }

        /// <summary>
        /// Function called when an input plane is clicked
        /// </summary>
        /// <param name="e">The event data</param>
        protected virtual void OnClickOnPlane(ClickOnPlaneEvent e)
        {
        }

        /// <summary>
        /// Function called when an input plane is long clicked
        /// </summary>
        /// <param name="e">The event data</param>
        protected virtual void OnLongClickOnPlane(LongClickOnPlaneEvent e)
        {
        }

        /// <summary>
        /// Function called when a grid cell is clicked
        /// </summary>
        /// <param name="e">The event data</param>
        protected virtual void OnClickOnGrid(ClickOnGridEvent e)
        {
        }

        /// <summary>
        /// Function called when a grid cell is long clicked
        /// </summary>
        /// <param name="e">The event data</param>
        protected virtual void OnLongClickOnGrid(LongClickOnGridEvent e)
        {
        }

        /// <summary>
        /// Abstract function to be implemented by derived classes to specify what should happen when this state is exited
        /// </summary>
        protected abstract void OnExit();

        /// <summary>
        /// Releases the resources used.
        /// </summary>
        public void Dispose()
        {
            // Dispose only unsubscribes. OnExit is not called, so exit logic is skipped when a
            // state is disposed without Exit.
            UnSubscribeToEvents();
        }

        public bool IsSubscribed { get; private set; }

        public void SubscribeToEvents()
        {
            // Handlers are registered at most once, so repeated Enter calls are harmless. Without
            // an injected MessageBus nothing is subscribed and IsSubscribed stays false, so a
            // later call can still subscribe.
            if (IsSubscribed) return;
            if (MessageBus == null) return;

            MessageBus.Subscribe<ClickOnPlaneEvent>(OnClickOnPlaneEvent);
            MessageBus.Subscribe<LongClickOnPlaneEvent>(OnLongClickOnPlaneEvent);
            MessageBus.Subscribe<ClickOnGridEvent>(OnClickOnGridEvent);
            MessageBus.Subscribe<LongClickOnGridEvent>(OnLongClickOnGridEvent);

            IsSubscribed = true;
        }

        public void UnSubscribeToEvents()
        {
            // Only undoes a subscription made by SubscribeToEvents. Calling it twice, or before
            // subscribing, does nothing.
            if (IsSubscribed == false) return;
            if (MessageBus == null) return;


            // This list must name the same handler methods as SubscribeToEvents, or a handler
            // stays registered after Exit.
            MessageBus.UnSubscribe<ClickOnPlaneEvent>(OnClickOnPlaneEvent);
            MessageBus.UnSubscribe<LongClickOnPlaneEvent>(OnLongClickOnPlaneEvent);
            MessageBus.UnSubscribe<ClickOnGridEvent>(OnClickOnGridEvent);
            MessageBus.UnSubscribe<LongClickOnGridEvent>(OnLongClickOnGridEvent);

            IsSubscribed = false;
        }
    }
}
