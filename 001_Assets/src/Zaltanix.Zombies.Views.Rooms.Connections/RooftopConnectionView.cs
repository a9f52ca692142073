/*
 * Places the rooftop wall and picks its mesh according to the side the connection is on. Each of
 * the four Connection.EPosition values maps to a position and a mesh set in the inspector. Any
 * other value moves the wall container to the origin and clears the mesh, so no wall is drawn.
 */
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Frameworks.MVC;
using UnityEngine;

namespace Zaltanix.Zombies.Views.Rooms.Connections
{
    public class RooftopConnectionView : View<RooftopConnection>
    {
        [Header("Parameters")]
        public Vector3 TopPosition;
        public Vector3 RightPosition;
        public Vector3 BottomPosition;
        public Vector3 LeftPosition;

        [Header("References")]
        public Transform WallContainer;
        public MeshFilter MeshFilter;

        [Header("Resources")]
        public Mesh TopWallMesh;
        public Mesh RightWallMesh;
        public Mesh BottomWallMesh;
        public Mesh LeftWallMesh;

        protected override void Show(RooftopConnection model)
        {
            Vector3 position;
            Mesh mesh;

            switch(model.Position)
            {
                case Connection.EPosition.Top:
                    position = TopPosition;
                    mesh = TopWallMesh;
                    break;

                case Connection.EPosition.Right:
                    position = RightPosition;
                    mesh = RightWallMesh;
                    break;

                case Connection.EPosition.Bottom:
                    position = BottomPosition;
                    mesh = BottomWallMesh;
                    break;

                case Connection.EPosition.Left:
                    position = LeftPosition;
                    mesh = LeftWallMesh;
                    break;

                default:
                    position = Vector3.zero;
                    mesh = null;
                    break;
            }

            // This sets the world-space position, not a position relative to the parent.
            WallContainer.position = position;
            MeshFilter.sharedMesh = mesh;
        }
    }
}
