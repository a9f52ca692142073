using Zaltanix.Zombies.Views.Rooms;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public interface ISelectableAction : ISelectable
    {
        void ActivateActionOnRoom(RoomView roomView);
    }
}
