/*
 * Plain data for one projectile: type, trajectory, speed, damage, source and target, origin pivot,
 * owner faction, layers to check, and the status effect it applies with its duration. It has no
 * behaviour of its own.
 */
using Zaltanix.Frameworks.MVC;
using UnityEngine;
using Zaltanix.Zombies.Model.Skills.Actions;
using UniRx;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Utils.Behaviours;

namespace Zaltanix.Zombies.Model.Projectiles
{
	public class Projectile : IModel
	{
		public string Id { get; set; }
		public string type;
		public EProjectileTrajectory trajectoryType;
		public float Speed;
		public float damage;
		public ITargeteable sourceLogic;
		public Vector3 pivotOrigin;
		public ITargeteable target;
		public Faction OwnerFaction;
		public int LayersToCheck;
		public StatusEffectLogic.EState Status;
		public float StatusDuration;

		public Projectile()
		{
		}
	}
}
