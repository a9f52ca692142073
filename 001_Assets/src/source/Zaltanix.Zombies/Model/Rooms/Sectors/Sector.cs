using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Rooms.Connections;
using UnityEngine;

namespace Zaltanix.Zombies.Model.Rooms.Sectors
{
	/// <summary>
	/// A cell of a room's grid, holding one connection per side.
	/// </summary>
	public class Sector: IModel
	{
		protected Connection[] Connections;

		public Sector(string id, int x, int y)
		{
			Id = id;
			X = x;
			Y = y;

			// One slot per side. GetConnection and SetConnection use the enum value directly as
			// the index.
			int connectionsCount = 4;
			Connections = new Connection[connectionsCount];
		}

		public string Id { get; set; }
		public int X { get; protected set; }
		public int Y { get; protected set; }

		/// <summary>
		/// Returns the Connection at the informed position.
		/// </summary>
		/// <returns>The Connection at the informed position.</returns>
		/// <param name="position">Position.</param>
		public Connection GetConnection(Connection.EPosition position)
		{
			int positionIndex = (int)position;
			// Enum values outside 0 to 3 return null instead of throwing.
			if (positionIndex < 0)
			{
				return null;
			}
			if (positionIndex >= Connections.Length)
			{
				return null;
			}
			return Connections[positionIndex];
		}

		/// <summary>
		/// Assigns the given Connection to the informed position.
		/// </summary>
		/// <returns><c>true</c>, if connection was set, <c>false</c> otherwise.</returns>
		/// <param name="position">Position into which set the connection.</param>
		/// <param name="connection">Connection to set.</param>
		public bool SetConnection(Connection.EPosition position, Connection connection)
		{
			int positionIndex = (int)position;
			if (positionIndex < 0)
			{
				return false;
			}
			if (positionIndex >= Connections.Length)
			{
				return false;
			}

			Connections[positionIndex] = connection;

			return true;
		}

		/// <summary>
		/// True once any side is set; SetupDefaultSectors sets all four.
		/// </summary>
		public bool HasConnections()
		{
			for (int i = 0; i < Connections.Length; i++)
			{
				if (Connections[i] != null)
				{
					return true;
				}
			}
			return false;
		}
	}
}
