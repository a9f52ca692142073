/*
 * Base model for the link on one side of a room sector. Each subclass sets `Type` in its
 * constructor and decides `CanBeTraversed`, and `Create` chooses the subclass from a lowercase
 * type string.
 */
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Zombies.Model.Rooms.Connections
{
    public abstract class Connection : IModel
    {
        /// <summary>
        /// `MaxValue` comes after the five real kinds, so its numeric value, 5, equals their count.
        /// </summary>
        public enum EType
        {
            Open,
            Wall,
            Door,
            Stairs,
            Roottop,
            MaxValue
        }

        public enum EPosition
        {
            Top,
            Right,
            Bottom,
            Left,
            MaxValue
        }

        public string Id { get; set; }
        public abstract bool CanBeTraversed();
        public EPosition Position { get; protected set; }
        public EType Type { get; protected set; }

        /// <summary>
        /// `Type` stays at its default value, `Open`, until the subclass constructor assigns it.
        /// </summary>
        protected Connection(string id, EPosition position)
        {
            Id = id;
            Position = position;
        }

        /// <summary>
        /// Matches `type` exactly and case-sensitively, so "Door" or an unknown string returns null
        /// and callers must check for it. The string "rooftop" produces a `RooftopConnection` whose
        /// `Type` is `Roottop`.
        /// </summary>
        public static Connection Create(string id, Connection.EPosition position, string type)
        {
            Connection connection;
            switch (type)
            {
                case "open":
                    connection = new OpenConnection(id, position);
                    break;
                case "wall":
                    connection = new WallConnection(id, position);
                    break;
                case "door":
                    connection = new DoorConnection(id, position);
                    break;
                case "stairs":
                    connection = new StairsConnection(id, position);
                    break;
                case "rooftop":
                    connection = new RooftopConnection(id, position);
                    break;
                default:
                    connection = null;
                    break;
            }

            return connection;
        }
    }
}
