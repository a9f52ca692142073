/*
 * Room subtype whose default sector layout is open on every side except the bottom of the bottom
 * row, which gets a wall.
 */
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms.Connections;

namespace Zaltanix.Zombies.Model.Rooms
{
    public class ExteriorWall : RoomModel
    {
        public ExteriorWall(RoomStaticModel template, RoomDynamicModel data) : base(template, data)
        {
        }

        public ExteriorWall(ExteriorWall origin) : base(origin)
        {
        }

        /// <summary>
        /// Walks every sector of the `Width` by `Height` grid and replaces all four of its
        /// connections. Ids follow the form "&lt;Id&gt;_x_y_side", for example "wall_2_0_bottom"
        /// for a room with id "wall". Only sectors with y == 0 get a `WallConnection` below, which
        /// can't be traversed until breached. `_sectors` must already hold a sector at every
        /// position.
        /// </summary>
        public override void SetupDefaultSectors()
        {
            for (int y = 0; y < this.Height; y++)
            {
                for (int x = 0; x < this.Width; x++)
                {
                    Model.Rooms.Sectors.Sector sector = _sectors[x, y];
                    string sectorPrefixId = this.Id + "_" + x + "_" + y;

                    if (y == 0)
                    {
                        sector.SetConnection(Connection.EPosition.Bottom, new WallConnection(sectorPrefixId + "_bottom", Connection.EPosition.Bottom));
                    }
                    else
                    {
                        sector.SetConnection(Connection.EPosition.Bottom, new OpenConnection(sectorPrefixId + "_bottom", Connection.EPosition.Bottom));
                    }

                    sector.SetConnection(Connection.EPosition.Top, new OpenConnection(sectorPrefixId + "_top", Connection.EPosition.Top));
                    sector.SetConnection(Connection.EPosition.Left, new OpenConnection(sectorPrefixId + "_left", Connection.EPosition.Left));
                    sector.SetConnection(Connection.EPosition.Right, new OpenConnection(sectorPrefixId + "_right", Connection.EPosition.Right));
                }
            }
        }
    }
}
