/*
 * Destructible entity with a level, faction and type. Current health lives in a UniRx
 * `ReactiveProperty`, so subscribers hear about changes. `HealthPoints` reads and writes that
 * property.
 */
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Frameworks.MVC;
using UniRx;
using System;
using Zaltanix.Zombies.Model.Combat;

namespace Zaltanix.Zombies.Model.Obstacles
{
    public class Obstacle : Frameworks.MVC.IModel, Zaltanix.Zombies.Utils.Behaviours.IEntity, Zaltanix.Zombies.Model.Combat.IFactionRelated
    {
        public Obstacle()
        {
        }

        public string Id { get; set; }
        public int Level { get; set; }
        public ReactiveProperty<float> rxCurrentHp = new ReactiveProperty<float>();
        public float HealthPoints
        {
            get { return rxCurrentHp.Value; }
            set
            {
                rxCurrentHp.Value = value;
            }
        }
        /// <summary>
        /// Stored separately from current health and never compared with it here, so nothing caps
        /// `HealthPoints` at this value.
        /// </summary>
        public float HealthPointsCapacity { get; set; }
        /// <summary>
        /// Subscribes `action` to health changes. Disposing the returned handle stops the
        /// callbacks.
        /// </summary>
        public IDisposable SubscribeToHealth(Action<float> action)
        {
            return rxCurrentHp.Subscribe(action);
        }
        public string Type { get; set; }
        public Faction Faction { get; set; }
    }
}
