/*
 * Plays pooled one-shot effects by name. An instance is taken from the pool, its OneShotFx
 * component is found and given the pool, and the effect is positioned and started. When the
 * component is missing, Provide logs an error and returns null.
 */
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using UnityEngine;

namespace Zaltanix.Zombies.Systems
{
    public class OneShotFXSystem : MonoBehaviour {

        public PoolByType pool;

        public OneShotFx Play( string name, Vector3 position ) {
            OneShotFx oneshot = Provide(name);
            if (oneshot == null) return null;

            if( oneshot != null ) {
                oneshot.Initialize( pool );
                oneshot.transform.position = position;
                oneshot.Play();
            }

            return oneshot;
        }
        public OneShotFx Provide(string name) {
            // Searches the children too, so the component may sit below the pooled root object.
            GameObject go = pool.Provide(name);
            OneShotFx fx = go.GetComponentInChildren<OneShotFx>();
            if( fx == null ) {
                Debug.LogError( "Particle " + go.name + "is missing a OneShotFx component." );
                return null;
            }
            fx.Initialize(pool);
            return fx;
        }
    }
}
