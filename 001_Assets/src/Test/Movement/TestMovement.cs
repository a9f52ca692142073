/*
 * Moves a character on grid clicks. After injection it sets up the input plane and the grid and
 * subscribes to ClickOnGridEvent on the message bus; each click's grid position is then logged and
 * handed to MovementSystem together with the character view.
 */
using Zaltanix.Messaging;
using Zaltanix.Zombies.Systems;
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Utils.Input.Events;
using Zaltanix.Zombies.Views.Characters;

namespace Zaltanix.Tests.Movement
{
    public class TestMovement : MonoBehaviour
    {
        [SerializeField]
        private CharacterView _characterView;
        
        [SerializeField]
        private InputPlane _inputPlane;
        
        [SerializeField]
        private MouseToGrid _grid;

        [Inject]
        private MovementSystem _movementSystem;
        
        [Inject]
        private IMessageBus _messageBus;
        
        /// <summary>
        /// Zenject runs this inject method after filling the [Inject] fields, so the bus and
        /// movement system are ready here.
        /// </summary>
        [Inject]
        private void Initialize()
        {
            // Each component is reinitialized with its own current dimensions.
            _inputPlane.Initialize(_inputPlane.Width, _inputPlane.Height);
            _grid.Initialize(_grid.Columns, _grid.Rows);

            _messageBus.Subscribe<ClickOnGridEvent>(OnClickOnGridEvent);
        }

        private void OnClickOnGridEvent(IMessageBusEvent messageBusEvent)
        {
            // The subscription delivers the base event type, so any event that is not a
            // ClickOnGridEvent is ignored.
            if (!(messageBusEvent is ClickOnGridEvent onGridEvent))
            {
                return;
            }
            
            OnGridCellClicked(onGridEvent.Position);
        }

        private void OnGridCellClicked(Vector2 gridPosition)
        {
            Debug.Log("Clicked in " + gridPosition);
            _movementSystem.MoveTo(_characterView, gridPosition);
        }
    }
}
