using Zaltanix.Zombies.Behaviours;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public interface ITargeteable
    {
        Vector3 Position { get; }
        Health Health { get; }
        StatusEffectLogic StatusEffect { get; }
        AIEntityController AiController { get; }
        Faction Faction { get; }
        bool IsVisible { get; }
        int RoomGridX { get; }
        int RoomGridY { get; }
        ETargeteableType TargeteableType { get; }
    }
}
