/*
 * View for an obstacle that combat and AI can target through ITargeteable. Show finds the Health,
 * StatusEffectLogic and AIEntityController components on the object or its children the first time
 * and keeps them. It then initializes status effects with the status hooks and the AI with this
 * view, starts the behaviour tree, parses the obstacle type and marks the obstacle visible. The
 * action and status hooks are empty virtual methods that subclasses can override.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Behaviours;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Obstacles;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Utils.Behaviours;
using System;
using UnityEngine;

namespace Zaltanix.Zombies.Views.Obstacles
{
    public class ObstacleView : View<Obstacle>, ITargeteable
    {
        public EObstacleType Type { get; private set; }
        public Vector3 Position
        {
            get
            {
                return transform.position;
            }
        }
        public Health Health { get; private set; }
        public StatusEffectLogic StatusEffect { get; private set; }
        public Faction Faction
        {
            get
            {
                return Model.Faction;
            }
        }
        public bool IsVisible { get; private set; }
        public int RoomGridX { get; protected set; }
        public int RoomGridY { get; protected set; }
        public ETargeteableType TargeteableType { get; protected set; }
        public AIEntityController AiController { get; protected set; }

        protected override void Show(Obstacle model)
        {
            // Components are looked up once and reused on later calls to Show.
            if (Health == null)
            {
                Health = GetComponent<Health>();
            }

            if (StatusEffect == null)
            {
                StatusEffect = GetComponentInChildren<StatusEffectLogic>();
            }
            // Runs on every Show and registers this view's status hooks as the callbacks.
            StatusEffect.Initialize(OnStatusGiven, OnStatusRemoved);

            if (AiController == null)
            {
                AiController = GetComponentInChildren<AIEntityController>();
            }
            AiController.Initialize(this, null);
            AiController.EnableBehaviourTree();

            // Enum.Parse throws if model.Type is not exactly the name of an EObstacleType value.
            Type = (EObstacleType)Enum.Parse(typeof(EObstacleType), model.Type);
            IsVisible = true;
        }

        /// <summary>
        /// Does nothing here. Subclasses override it to react to actions.
        /// </summary>
        public virtual void OnAction(string state)
        {
        }

        public virtual void OnStatusGiven(StatusEffectLogic.EState state)
        {
        }

        public virtual void OnStatusRemoved(StatusEffectLogic.EState state)
        {
        }
    }
}
