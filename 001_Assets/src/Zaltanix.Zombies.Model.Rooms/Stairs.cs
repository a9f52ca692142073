/*
 * Builds the default sector grid for a stairs room by giving every cell a connection on each of
 * its four sides, chosen by the cell's position. The leftmost and rightmost columns get doors on
 * their outer sides. The top and bottom rows get walls. The column at index Width / 2 gets stairs
 * links up and down. All other sides are open. Sectors already in _sectors are reused and passed
 * through SetConnection again, and null cells get a new Sector.
 */
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Zombies.Model.Rooms.Sectors;

namespace Zaltanix.Zombies.Model.Rooms
{
	public class Stairs : RoomModel
	{
		public Stairs(RoomStaticModel template, RoomDynamicModel data) : base(template, data) {}
		public Stairs(Stairs r):base(r){}
		
		
		public override void SetupDefaultSectors()
		{
			// middleRow is a column index, not a row: Width 5 gives column 2, and Width 4 also
			// gives column 2.
			int middleRow = Width / 2;
			
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					string sectorName = Id + "_" + x + "_ " + y;
					Sector sector = _sectors[x,y];
					if( sector == null)
						sector = new Sector(sectorName, x, y);
	
					// Seteamos las conexiones en base a la posicion
					if (x == 0)
						sector.SetConnection(Connection.EPosition.Left, new DoorConnection(sectorName + "_left_door", Connection.EPosition.Left));
					else
						sector.SetConnection(Connection.EPosition.Left, new OpenConnection(sectorName + "_left_open", Connection.EPosition.Left));

					// The wall test runs before the stairs test, so the top row of the stairs
					// column gets a wall. For Width 3 and Height 2, cell (1,1) gets a top wall and
					// bottom stairs, and cell (1,0) gets top stairs and a bottom wall.
					if (y == Height - 1)
						sector.SetConnection(Connection.EPosition.Top, new WallConnection(sectorName + "_top_wall", Connection.EPosition.Top));
					else if (x == middleRow)
						sector.SetConnection(Connection.EPosition.Top, new StairsConnection(sectorName + "_top_stairs", Connection.EPosition.Top));
					else
						sector.SetConnection(Connection.EPosition.Top, new OpenConnection(sectorName + "_top_open", Connection.EPosition.Top));

					if (x == Width - 1)
						sector.SetConnection(Connection.EPosition.Right, new DoorConnection(sectorName + "_right_door", Connection.EPosition.Right));
					else
						sector.SetConnection(Connection.EPosition.Right, new OpenConnection(sectorName + "_right_open", Connection.EPosition.Right));

					if (y == 0)
						sector.SetConnection(Connection.EPosition.Bottom, new WallConnection(sectorName + "_bottom_wall", Connection.EPosition.Bottom));
					else if (x == middleRow)
						sector.SetConnection(Connection.EPosition.Bottom, new StairsConnection(sectorName + "_bottom_stairs", Connection.EPosition.Bottom));
					else
						sector.SetConnection(Connection.EPosition.Bottom, new OpenConnection(sectorName + "_bottom_open", Connection.EPosition.Bottom));
								
					// Writing back is what stores newly created sectors, which were null in the
					// grid before this loop.
					_sectors[x, y] = sector;
				}
			}
		}
	}
	
}
