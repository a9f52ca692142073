/*
 * Looks up the pooled view that shows a projectile, using the projectile's type to choose the
 * pool.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Views.Projectiles;

namespace Zaltanix.Zombies.Controllers.Projectiles {
	public class ProjectilesController : PooledByTypeController {
		/// <summary>
		/// Matches by Id inside the pool for the projectile's type, and returns null when no pool
		/// exists for that type.
		/// </summary>
		public ProjectileView FindView(Model.Projectiles.Projectile projectile) {
			var pool = this.FindPool(projectile.type);
			if (pool != null) {
				return pool.Find<Model.Projectiles.Projectile, ProjectileView>(other => {
					return other.Id == projectile.Id;
				});
			}
			return null;
		}

		/// <summary>
		/// The predicate accepts any projectile of this type, so this yields some view of that type
		/// rather than a specific projectile.
		/// </summary>
		public ProjectileView FindView(string type) {
			var pool = this.FindPool(type);
			if (pool != null) {
				return pool.Find<Model.Projectiles.Projectile, ProjectileView>(projectile => {
					return projectile.type == type;
				});
			}
			return null;
		}
	}
}
