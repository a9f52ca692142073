/*
 * Data-free message bus event signalling that a battle has finished.
 */
using Zaltanix.Messaging;
using UnityEngine.Events;

namespace Zaltanix.Zombies.States.Events
{
    public class BattleFinishedEvent : IMessageBusEvent
    {
    }
}
