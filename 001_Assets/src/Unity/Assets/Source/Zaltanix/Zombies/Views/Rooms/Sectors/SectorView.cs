/*
 * Displays one Sector and keeps one ConnectionView for each of its four sides. On the first Show
 * with connections, each side's view is created through ConnectionController. On later Shows, the
 * stored view is updated in place. ConnectionController is hidden in the inspector, so it must be
 * assigned before Show meets a sector with connections. ToggleHighlight switches a highlight mesh
 * on and off, and OnDrawGizmos outlines the sector's cell area in green for debugging.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.Rooms.Connections;
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using Zaltanix.Zombies.Views.Rooms.Connections;
using UnityEngine;

namespace Zaltanix.Zombies.Views.Rooms.Sectors
{
    public class SectorView : View<Sector>
    {
        public BoxCollider SectorCollider;
        [Header("References")]
        public GameObject HighlightMeshObject;

        [Header("Gizmos (Only Debug)")]
        [SerializeField] private int _width;
        [SerializeField] private int _height;

        [SerializeField] private float _cellWidth;
        [SerializeField] private float _cellHeight;

        [HideInInspector] public ConnectionController ConnectionController;

        ConnectionView _topConnection;
        ConnectionView _rightConnection;
        ConnectionView _bottomConnection;
        ConnectionView _leftConnection;

        [HideInInspector] public int GlobalGridX;
        [HideInInspector] public int GlobalGridY;

        protected override void Show(Sector model)
        {
            // When the sector reports no connections, existing connection views are left untouched
            // rather than cleared.
            if (model.HasConnections())
            {
                _topConnection = UpdateConnection(model.GetConnection(Connection.EPosition.Top), _topConnection);
                _rightConnection = UpdateConnection(model.GetConnection(Connection.EPosition.Right), _rightConnection);
                _bottomConnection = UpdateConnection(model.GetConnection(Connection.EPosition.Bottom), _bottomConnection);
                _leftConnection = UpdateConnection(model.GetConnection(Connection.EPosition.Left), _leftConnection);
            }
        }

        /// <summary>
        /// Reuses the given view if there is one, otherwise creates it under this transform. The
        /// caller must store the returned view in its side field, or the next Show would create a
        /// duplicate. The view is renamed with the connection id on every pass, so the name follows
        /// the current model.
        /// </summary>
        ConnectionView UpdateConnection(Connection connection, ConnectionView view)
        {
            if (view == null)
            {
                view = ConnectionController.Show(connection, transform);
            }
            else
            {
                view.UpdateView(connection);
            }

            view.name = "Connection (" + connection.Id + ")";
            return view;
        }

        public void ToggleHighlight(bool toggle)   
        {
            HighlightMeshObject.gameObject.SetActive(toggle);
        }
        private void OnDrawGizmos()
        {
            Vector3 one = transform.position;
            Vector3 two = transform.position + transform.right * _cellWidth * _width;
            Vector3 three = transform.position + transform.right * _cellWidth * _width + transform.up * _cellHeight * _height;
            Vector3 four = transform.position + transform.up * _cellHeight * _height;

            // Shifts all four corners back by half a cell on each axis, so the outline runs along
            // cell edges when the transform sits at the centre of the first cell. Example: with
            // cellWidth 2 and width 3, the corners land at x = -1 and x = 5 relative to the
            // transform.
            Vector3 center = -transform.right * _cellWidth / 2 - transform.up * _cellHeight / 2;

            one += center;
            two += center;
            three += center;
            four += center;

            Gizmos.color = Color.green;

            Gizmos.DrawLine(one, four);
            Gizmos.DrawLine(four, three);
            Gizmos.DrawLine(three, two);
            Gizmos.DrawLine(two, one);
        }
    } 
}
