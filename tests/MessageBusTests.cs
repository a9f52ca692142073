using System;
using System.Collections.Generic;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Calls.RoomService.Events;
using Zaltanix.Zombies.States.Events;
using Xunit;

namespace Zaltanix.Zombies.Tests
{
    public class MessageBusTests
    {
        [Fact]
        public void DeliversEachEventOnlyToItsTypesSubscribersUntilTheyUnsubscribe()
        {
            MessageBus bus = new MessageBus();
            List<IMessageBusEvent> battles = new List<IMessageBusEvent>();
            List<IMessageBusEvent> everything = new List<IMessageBusEvent>();
            Action<IMessageBusEvent> onBattle = battles.Add;
            bus.Subscribe<BattleStartedEvent>(onBattle);
            bus.SubscribeToGlobalBus<IMessageBusEvent>(everything.Add);

            bus.Notify(new BattleStartedEvent());
            bus.Notify(new RoomEvents.OnRoomCreated {roomId = "r1"});
            bus.UnSubscribe<BattleStartedEvent>(onBattle);
            bus.Notify(new BattleStartedEvent());

            Assert.Single(battles);
            Assert.Equal(3, everything.Count);
        }

        [Fact]
        public void SubscriberThatLeavesDuringANotificationStopsReceivingLaterOnes()
        {
            MessageBus bus = new MessageBus();
            int calls = 0;
            Action<IMessageBusEvent> once = null;
            once = e =>
            {
                calls++;
                bus.UnSubscribe<BattleStartedEvent>(once);
            };
            bus.Subscribe<BattleStartedEvent>(once);

            bus.Notify(new BattleStartedEvent());
            bus.Notify(new BattleStartedEvent());

            Assert.Equal(1, calls);
        }
    }
}
