/*
 * Defines four message payloads, each implementing IMessageBusEvent and pairing the object that
 * raised the input with the position it reports. Plane events carry a Vector3 and grid events a
 * Vector2. A click and a long click from the same source have identical shape, so a subscriber
 * tells them apart only by event type.
 */
using Zaltanix.Messaging;
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Input
{
    namespace Events
    {
        public class ClickOnPlaneEvent : IMessageBusEvent
        {
            public ClickOnPlaneEvent(InputPlane inputPlane, Vector3 position)
            {
                InputPlane = inputPlane;
                Position = position;
            }

            /// <summary>
            /// The setters are private, so both values are fixed once the constructor runs and a
            /// receiver cannot reassign them.
            /// </summary>
            public InputPlane InputPlane { get; private set; }
            public Vector3 Position { get; private set; }
        }

        public class LongClickOnPlaneEvent : IMessageBusEvent
        {
            public LongClickOnPlaneEvent(InputPlane inputPlane, Vector3 position)
            {
                InputPlane = inputPlane;
                Position = position;
            }

            public InputPlane InputPlane { get; private set; }
            public Vector3 Position { get; private set; }
        }

        public class ClickOnGridEvent : IMessageBusEvent
        {
            public ClickOnGridEvent(MouseToGrid grid, Vector2 position)
            {
                Grid = grid;
                Position = position;
            }

            /// <summary>
            /// This position is two-dimensional, unlike the Vector3 carried by the plane events.
            /// </summary>
            public MouseToGrid Grid { get; private set; }
            public Vector2 Position { get; private set; }
        }

        public class LongClickOnGridEvent : IMessageBusEvent
        {
            public LongClickOnGridEvent(MouseToGrid grid, Vector2 position)
            {
                Grid = grid;
                Position = position;
            }

            public MouseToGrid Grid { get; private set; }
            public Vector2 Position { get; private set; }
        }
    }
}
