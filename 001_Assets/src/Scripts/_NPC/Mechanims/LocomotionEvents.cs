/*
 * Declares a message bus event signalling that movement has ended.
 */
using Zaltanix.Messaging;
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public static class LocomotionEvents
    {
        public class OnMovementEnds : IMessageBusEvent { }
    }
}
