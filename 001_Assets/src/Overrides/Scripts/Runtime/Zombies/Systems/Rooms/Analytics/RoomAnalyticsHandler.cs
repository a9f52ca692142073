/*
 * Turns room and room-improvement messages from the global message bus into analytics events sent
 * through the analytics provider. Initialize subscribes one handler per message type and Dispose
 * removes the same handlers, so handlers run only in between. Each handler casts the message to
 * its concrete type and passes its fields to helpers. Helpers send a design event describing the
 * operation under a Room or Improvements path and, for operations that spend or yield resources,
 * resource sink or source events. Costs come from the room's building data, the room system's
 * premium and remaining-time calculations, or the buildings controller's premium conversion.
 */
using Zaltanix.Core.Analytics;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Systems.Rooms.Events;
using zaltanix.buildings;
using System;
using System.Collections.Generic;
using Zenject;

namespace Zaltanix.Zombies.Systems.Rooms.Analytics
{
    /// <summary>
    /// Every injected field must be set before Initialize runs; the room system and buildings
    /// controller are read only when a message arrives, not at subscription time.
    /// </summary>
    public class RoomAnalyticsHandler : IInitializable, IDisposable
    {

        /// <summary>
        /// Initialize and Dispose both go through this bus, so it must be injected before either is
        /// called.
        /// </summary>
        [Inject] private IMessageBusGlobalSubscriber _messageBus;
        [Inject] private RoomSystem _roomSystem;
        [Inject] private BuildingsController _buildingsController;
        [Inject] private IAnalyticsProvider _analyticsProvider;

        /// <summary>
        /// Set by Initialize and cleared by Dispose, so a second Initialize without a Dispose in
        /// between does not register the handlers again.
        /// </summary>
        private bool _isSubscribed;
        
        public void Initialize()
        {
            if (_isSubscribed) return;
            _isSubscribed = true;
            
            _messageBus.SubscribeToGlobalBus<RoomBuildStartedEvent>(OnBuildStarted);
            _messageBus.SubscribeToGlobalBus<RoomBuildFinishedEvent>(OnBuildFinished);
            _messageBus.SubscribeToGlobalBus<RoomBuildFinishInstantlyEvent>(OnFinishedInstantly);
            _messageBus.SubscribeToGlobalBus<RoomBuildInstantlyEvent>(OnBuiltInstantly);
            _messageBus.SubscribeToGlobalBus<RoomFightersUpdatedEvent>(OnFightersUpdated);
            _messageBus.SubscribeToGlobalBus<RoomWorkersUpdatedEvent>(OnWorkersUpdated);
            _messageBus.SubscribeToGlobalBus<RoomLayoutUpdatedEvent>(OnLayoutUpdated);
            _messageBus.SubscribeToGlobalBus<RoomResourcesProducedEvent>(OnResourcesProduced);
            _messageBus.SubscribeToGlobalBus<RoomResourcesCollectedEvent>(OnResourcesCollected);
            _messageBus.SubscribeToGlobalBus<RoomImprovementBuildStartedEvent>(OnImprovementBuildStarted);
            _messageBus.SubscribeToGlobalBus<RoomImprovementBuildInstantlyEvent>(OnImprovementBuiltInstantly);
            _messageBus.SubscribeToGlobalBus<RoomOperationFailedEvent>(OnRoomOperationError);
            _messageBus.SubscribeToGlobalBus<RoomImprovementOperationFailedEvent>(OnImprovementOperationError);
        }

        /// <summary>
        /// Removes the same thirteen handlers Initialize added, paired by message type and method
        /// group, and runs whether or not the flag is set; clearing the flag afterwards lets a
        /// later Initialize subscribe again.
        /// </summary>
        public void Dispose()
        {
            _messageBus.UnSubscribeFromGlobalBus<RoomBuildStartedEvent>(OnBuildStarted);
            _messageBus.UnSubscribeFromGlobalBus<RoomBuildFinishedEvent>(OnBuildFinished);
            _messageBus.UnSubscribeFromGlobalBus<RoomBuildFinishInstantlyEvent>(OnFinishedInstantly);
            _messageBus.UnSubscribeFromGlobalBus<RoomBuildInstantlyEvent>(OnBuiltInstantly);
            _messageBus.UnSubscribeFromGlobalBus<RoomFightersUpdatedEvent>(OnFightersUpdated);
            _messageBus.UnSubscribeFromGlobalBus<RoomWorkersUpdatedEvent>(OnWorkersUpdated);
            _messageBus.UnSubscribeFromGlobalBus<RoomLayoutUpdatedEvent>(OnLayoutUpdated);
            _messageBus.UnSubscribeFromGlobalBus<RoomResourcesProducedEvent>(OnResourcesProduced);
            _messageBus.UnSubscribeFromGlobalBus<RoomResourcesCollectedEvent>(OnResourcesCollected);
            _messageBus.UnSubscribeFromGlobalBus<RoomImprovementBuildStartedEvent>(OnImprovementBuildStarted);
            _messageBus.UnSubscribeFromGlobalBus<RoomImprovementBuildInstantlyEvent>(OnImprovementBuiltInstantly);
            _messageBus.UnSubscribeFromGlobalBus<RoomOperationFailedEvent>(OnRoomOperationError);
            _messageBus.UnSubscribeFromGlobalBus<RoomImprovementOperationFailedEvent>(OnImprovementOperationError);
            
            _isSubscribed = false;
        }

        #region Handling events
        
        /// <summary>
        /// Each handler casts with as and reads the fields directly, so it expects the bus to
        /// deliver only the message type it was subscribed for. Here the design event is sent
        /// first, then the resource sink events.
        /// </summary>
        private void OnBuildStarted(IMessageBusEvent messageEvent)
        {
            var buildStartedEvent = messageEvent as RoomBuildStartedEvent;
            SendBuildStartedDesignAnalytic(buildStartedEvent.Room, buildStartedEvent.Level);
            SendBuildStartedResourcesAnalytic(buildStartedEvent.Room, buildStartedEvent.Level);
        }

        /// <summary>
        /// Example: template id x at level 3 gives args type=x and level=3, path
        /// Room/Operations/BUILD_STARTED/x, and the cost of build slot 0 as the event cost; the
        /// cost of slot 1 is not added to the design event.
        /// </summary>
        private void SendBuildStartedDesignAnalytic(RoomModel room, int level)
        {
            var eventArgs = new Dictionary<string, string>() {{"type", room.Template.id}, {"level", level.ToString()}};
            var eventsData = new [] { "Room", "Operations", "BUILD_STARTED", room.Template.id};
            var cost = room.Building.GetBuildCost(level, 0);
            
            IEvent designEvent = new DesignEvent(level.ToString(), eventArgs, eventsData, cost);
            _analyticsProvider.SendEvent(designEvent);
        }

        /// <summary>
        /// A build can draw on two resource slots, 0 and 1, and each is reported as its own Sink
        /// event with context Build. SendResourceSpentEvent drops a slot whose id is empty or none
        /// or whose cost is zero, so a build that uses only one slot yields one resource event.
        /// </summary>
        private void SendBuildStartedResourcesAnalytic(RoomModel room, int level)
        {
            var resourceId1 = room.Building.GetBuildResource(level, 0);
            var cost1 = room.Building.GetBuildCost(level, 0);
            var resourceId2 = room.Building.GetBuildResource(level, 1);
            var cost2 = room.Building.GetBuildCost(level, 1);
            
            SendResourceSpentEvent(resourceId1, cost1, "Build", room.Template.id);
            SendResourceSpentEvent(resourceId2, cost2, "Build", room.Template.id);
        }

        private void OnBuildFinished(IMessageBusEvent messageEvent)
        {
            var buildFinishedEvent = messageEvent as RoomBuildFinishedEvent;
            SendBuildFinishedDesignAnalytic(buildFinishedEvent.Room, buildFinishedEvent.Level);
        }

        /// <summary>
        /// Sends only a design event, built without a cost argument, and no resource event.
        /// </summary>
        private void SendBuildFinishedDesignAnalytic(RoomModel room, int level)
        {
            var eventArgs = new Dictionary<string, string>() {{"type", room.Template.id}, { "level", level.ToString() }};
            var eventsData = new [] { "Room", "Operations", "BUILD_FINISHED", room.Template.id};
            
            IEvent designEvent = new DesignEvent(level.ToString(), eventArgs, eventsData);
            _analyticsProvider.SendEvent(designEvent);
        }

        private void OnBuiltInstantly(IMessageBusEvent messageEvent)
        {
            var buildInstantlyEvent = messageEvent as RoomBuildInstantlyEvent;
            SendBuiltInstantlyDesignAnalytic(buildInstantlyEvent.Room, buildInstantlyEvent.Level);
            SendBuiltInstatlyResourcesAnalytic(buildInstantlyEvent.Room, buildInstantlyEvent.Level);
        }

        /// <summary>
        /// The premium cost is computed by the room system from room id and level; the resource
        /// helper below computes the same figure again.
        /// </summary>
        private void SendBuiltInstantlyDesignAnalytic(RoomModel room, int level)
        {
            var eventArgs = new Dictionary<string, string>() {{"type", room.Template.id}, {"level", level.ToString() }};
            var eventsData = new [] { "Room", "Operations", "BUILD_INSTANTLY", room.Template.id};
            var cost = _roomSystem.CalculateBuildPremiumCost(room.Id, level);

            IEvent designEvent = new DesignEvent(level.ToString(), eventArgs, eventsData, cost);
            _analyticsProvider.SendEvent(designEvent);
        }
        
        /// <summary>
        /// Reports the premium currency, whose id comes from the buildings controller's resources,
        /// as spent with context Build and the room's template id as item.
        /// </summary>
        private void SendBuiltInstatlyResourcesAnalytic(RoomModel room, int level)
        {
            var resource = _buildingsController.resources.GetPremiumId();
            var cost = _roomSystem.CalculateBuildPremiumCost(room.Id, level);
            
            SendResourceSpentEvent(resource, cost, "Build", room.Template.id);
        }

        /// <summary>
        /// The remaining build time is computed by the room system when the message arrives and
        /// passed to both helpers, so the remaining_time arg and both premium costs derive from one
        /// value.
        /// </summary>
        private void OnFinishedInstantly(IMessageBusEvent messageEvent)
        {
            var finishedInstantlyEvent = messageEvent as RoomBuildFinishInstantlyEvent;
            var remainingTime = _roomSystem.CalculateBuildRemainingTime(finishedInstantlyEvent.Room.Id, finishedInstantlyEvent.Level);
            SendBuildFinishedInstantlyDesignEventAnalytic(finishedInstantlyEvent.Room, finishedInstantlyEvent.Level, remainingTime);
            SendBuildFinishedInstantlyResourcesAnalytic(finishedInstantlyEvent.Room, finishedInstantlyEvent.Level, remainingTime);
        }

        private void SendBuildFinishedInstantlyDesignEventAnalytic(RoomModel room, int level, int remainingTime)
        {
            var eventArgs = new Dictionary<string, string>() {{"type", room.Template.id}, { "level", level.ToString() }, {"remaining_time", remainingTime.ToString()}};
            var eventsData = new [] { "Room", "Operations", "BUILD_FINISHED_INSTANTLY", room.Template.id};
            // The premium price is obtained by converting the remaining time through the resource
            // conversion keyed by time.
            var cost = _buildingsController.resources.CalculateConversionToPremium("time", remainingTime);
            
            IEvent designEvent = new DesignEvent(level.ToString(), eventArgs, eventsData, cost);
            _analyticsProvider.SendEvent(designEvent);
        }
        
        private void SendBuildFinishedInstantlyResourcesAnalytic(RoomModel room, int level, int remainingTime)
        {
            var resource = _buildingsController.resources.GetPremiumId();
            // Recomputes the same conversion as the design event so the spent premium amount
            // matches its cost.
            var cost = _buildingsController.resources.CalculateConversionToPremium("time", remainingTime);
            
            SendResourceSpentEvent(resource, cost, "Build", room.Template.id);
        }

        private void OnFightersUpdated(IMessageBusEvent messageEvent)
        {
            var fightersUpdatedEvent = messageEvent as RoomFightersUpdatedEvent;
            SendFightersUpdatedDesignAnalytic(fightersUpdatedEvent.Room, fightersUpdatedEvent.Fighters);
        }

        /// <summary>
        /// A null room sends nothing at all, not even the per-fighter events. Otherwise one summary
        /// event is sent at the room's current level, followed by one event per fighter; three
        /// fighters give four design events.
        /// </summary>
        private void SendFightersUpdatedDesignAnalytic(RoomModel room, IEnumerable<Character> fighters)
        {
            if (room == null) return;
            var eventArgs = new Dictionary<string, string>() { {"type", room.Template.id} };
            var eventsData = new [] { "Room", "Operations", "FIGHTERS_UPDATED", room.Template.id};
            
            IEvent designEvent = new DesignEvent(room.Level.ToString(), eventArgs, eventsData);
            _analyticsProvider.SendEvent(designEvent);
            
            foreach (var fighter in fighters)
            {
                // Each per-fighter event uses the fighter's template id as its value and is filed
                // under the template of the room the fighter is assigned to, read from the
                // character, not from the event's room.
                eventArgs = new Dictionary<string, string>() { {"type", fighter.AssignedRoom.Template.id } };
                eventsData = new [] { "Room", "Fighters", fighter.AssignedRoom.Template.id};
                designEvent = new DesignEvent(fighter.Template.id, eventArgs, eventsData);
                _analyticsProvider.SendEvent(designEvent);
            }
        }

        private void OnWorkersUpdated(IMessageBusEvent messageEvent)
        {
            var workersUpdatedEvent = messageEvent as RoomWorkersUpdatedEvent;
            SendWorkersUpdatedDesignAnalytic(workersUpdatedEvent.Room, workersUpdatedEvent.Workers);
        }

        /// <summary>
        /// Follows the fighters helper for workers: a null room sends nothing, otherwise one
        /// summary event plus one event per worker under Room/Workers and the worker's assigned
        /// room template.
        /// </summary>
        private void SendWorkersUpdatedDesignAnalytic(RoomModel room, IEnumerable<Character> workers)
        {
            if (room == null) return;
            var eventArgs = new Dictionary<string, string>() { {"type", room.Template.id} };
            var eventsData = new [] { "Room", "Operations", "WORKERS_UPDATES", room.Template.id};
            
            IEvent designEvent = new DesignEvent(room.Level.ToString(), eventArgs, eventsData);
            _analyticsProvider.SendEvent(designEvent);
                
            foreach (var worker in workers)
            {
                eventArgs = new Dictionary<string, string>() { {"type", worker.AssignedRoom.Template.id } };
                eventsData = new [] { "Room", "Workers", worker.AssignedRoom.Template.id };
                designEvent = new DesignEvent(worker.Template.id, eventArgs, eventsData);
                _analyticsProvider.SendEvent(designEvent);
            }
        }

        private void OnLayoutUpdated(IMessageBusEvent messageEvent)
        {
            var layoutUpdatedEvent = messageEvent as RoomLayoutUpdatedEvent;
            SendLayoutUpdatedDesingAnalytic(layoutUpdatedEvent.Room);
        }

        /// <summary>
        /// The layout message carries no level, so the room's current level becomes the event
        /// value.
        /// </summary>
        private void SendLayoutUpdatedDesingAnalytic(RoomModel room)
        {
            var eventArgs = new Dictionary<string, string>() { {"type", room.Template.id } };
            var eventsData = new [] { "Room", "Operations", "UPDATE_LAYOUT", room.Template.id};
            
            IEvent designEvent = new DesignEvent(room.Level.ToString(), eventArgs, eventsData);
            _analyticsProvider.SendEvent(designEvent);
        }

        private void OnResourcesProduced(IMessageBusEvent messageEvent)
        {
            var producedEvent = messageEvent as RoomResourcesProducedEvent;
        }

        /// <summary>
        /// The design event is always sent, with resource and amount as args; the Source event with
        /// context Collect is skipped when the resource id is empty or none or the amount is zero.
        /// </summary>
        private void OnResourcesCollected(IMessageBusEvent messageEvent)
        {
            var collectedEvent = messageEvent as RoomResourcesCollectedEvent;
            SendResourceCollectedDesignAnalytic(collectedEvent.Room, collectedEvent.ResourceId, collectedEvent.Amount);
            SendResourceCollectedResourceAnalytic(collectedEvent.Room, collectedEvent.ResourceId, collectedEvent.Amount);
        }
        
        private void SendResourceCollectedDesignAnalytic(RoomModel room, string resource, int collected)
        {
            var eventArgs = new Dictionary <string, string>
            {
                    {"type", room.Template.id } ,
                    { "resource", resource}, 
                    { "amount", collected.ToString()}
            };
            var eventsData = new [] { "Room", "Operations", "COLLECTED", room.Template.id};
            
            IEvent designEvent = new DesignEvent(room.Level.ToString(), eventArgs, eventsData);
            _analyticsProvider.SendEvent(designEvent);
        }

        private void SendResourceCollectedResourceAnalytic(RoomModel room, string resource, int collected)
        {
            SendResourceObtainedEvent(resource, collected, "Collect", room.Template.id);
        }

        private void OnImprovementBuildStarted(IMessageBusEvent messageEvent)
        {
            var improvementBuildStarted = messageEvent as RoomImprovementBuildStartedEvent;
            SendImprovementBuildStartedDesignAnalytic(improvementBuildStarted.Improvement, improvementBuildStarted.Level);
            SendImprovementBuildStartedResourceAnalytic(improvementBuildStarted.Improvement, improvementBuildStarted.Level);
        }
        
        /// <summary>
        /// Improvements have a single build cost per level, so no slot index is passed; the event
        /// goes under the Improvements path with the improvement's template id as type.
        /// </summary>
        private void SendImprovementBuildStartedDesignAnalytic(Model.Rooms.Improvements.RoomImprovement improvement, int level)
        {
            var eventArgs = new Dictionary<string, string>() {{"type", improvement.Template.id }, {"level", level.ToString()}};
            var eventsData = new [] { "Improvements", "Operationes", "BUILD_STARTED", improvement.Template.id };
            var cost = improvement.GetBuildCost(level);
            
            IEvent designEvent = new DesignEvent(level.ToString(), eventArgs, eventsData, cost);
            _analyticsProvider.SendEvent(designEvent);
        }

        /// <summary>
        /// Uses context Improvement rather than Build, with the improvement's template id as item;
        /// a none or empty resource id, or a zero cost, sends nothing.
        /// </summary>
        private void SendImprovementBuildStartedResourceAnalytic(Model.Rooms.Improvements.RoomImprovement improvement, int level)
        {
            var resource = improvement.GetBuildResourceId(level);
            var cost = improvement.GetBuildCost(level);
            
            SendResourceSpentEvent(resource, cost, "Improvement", improvement.Template.id);
        }

        private void OnImprovementBuiltInstantly(IMessageBusEvent messageEvent)
        {
            var improvementBuiltInstantly = messageEvent as RoomImprovementBuildInstantlyEvent;
            SendImprovementBuiltInstantlyDesignAnalytic(improvementBuiltInstantly.Improvement, improvementBuiltInstantly.Level);
            SendImprovementBuiltInstantlyResourceAnalytic(improvementBuiltInstantly.Improvement, improvementBuiltInstantly.Level);
        }
        
        private void SendImprovementBuiltInstantlyDesignAnalytic(Model.Rooms.Improvements.RoomImprovement improvement, int level)
        {
            var eventArgs = new Dictionary<string, string>() {{"type", improvement.Template.id }, {"level", level.ToString()}};
            var eventsData = new [] { "Improvements", "Operationes", "BUILD_INSTANTLY", improvement.Template.id };
            var cost = improvement.GetBuildCost(level);
            
            IEvent designEvent = new DesignEvent(level.ToString(), eventArgs, eventsData, cost);
            _analyticsProvider.SendEvent(designEvent);
        }

        /// <summary>
        /// Converts the improvement's regular build resource and cost for that level into a premium
        /// amount, then reports that amount of premium currency as spent.
        /// </summary>
        private void SendImprovementBuiltInstantlyResourceAnalytic(Model.Rooms.Improvements.RoomImprovement improvement, int level)
        {
            var resource = _buildingsController.resources.GetPremiumId();
            var cost = _buildingsController.resources.CalculateConversionToPremium(improvement.GetBuildResourceId(level), improvement.GetBuildCost(level));
            
            SendResourceSpentEvent(resource, cost, "Improvement", improvement.Template.id);
        }

        private void OnRoomOperationError(IMessageBusEvent messageEvent)
        {
            var error = messageEvent as RoomOperationFailedEvent;
            UnityEngine.Debug.Log("Room operation error");
        }

        private void OnImprovementOperationError(IMessageBusEvent messageEvent)
        {
            var error = messageEvent as RoomImprovementOperationFailedEvent;
            UnityEngine.Debug.Log("Improvement operation error");
        }

        #endregion

        #region Resource Events
        
        /// <summary>
        /// Sends a Sink event unless the resource id is null, empty or none, or the amount is zero.
        /// Example: wood, 40, Build, x sends one sink of 40 for item x under context Build, while
        /// none with 40 or wood with 0 sends nothing.
        /// </summary>
        private void SendResourceSpentEvent(string resource, int amount, string context, string item)
        {
            if (string.IsNullOrEmpty(resource) || resource == "none" || amount == 0) return;
            IEvent resourceEvent = new ResourceEvent(ResourceEvent.EType.Sink, context, item, amount, resource);
            _analyticsProvider.SendEvent(resourceEvent);
        }
        
        /// <summary>
        /// Applies the same filter as the sink helper but records a Source event; it is called only
        /// for collected resources.
        /// </summary>
        private void SendResourceObtainedEvent(string resource, int amount, string context, string item)
        {
            if (string.IsNullOrEmpty(resource) || resource == "none" || amount == 0) return;
            
            IEvent resourceEvent = new ResourceEvent(ResourceEvent.EType.Source, context, item, amount, resource);
            _analyticsProvider.SendEvent(resourceEvent);
        }
        #endregion 
    }
}
