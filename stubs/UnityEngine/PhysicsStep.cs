// Stand-in for the engine's physics step (PhysX is not available outside Unity): bodies move by their velocity, and colliders that overlap a trigger get OnTriggerEnter/OnTriggerExit.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class PhysicsStep
    {
        private static HashSet<KeyValuePair<Collider, Collider>> _touching = new HashSet<KeyValuePair<Collider, Collider>>();

        public static void Run(float deltaTime)
        {
            List<Collider> colliders = GameObject.AllObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Collider>()).Where(c => c.enabled).ToList();
            foreach (Rigidbody body in GameObject.AllObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Rigidbody>()).Where(b => !b.isKinematic && b.velocity != Vector3.zero))
            {
                body.position += body.velocity * deltaTime;
            }
            Dictionary<Collider, Bounds> bounds = colliders.ToDictionary(c => c, WorldBounds);
            HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
            {
                foreach (Collider other in colliders.Where(c => c.gameObject != trigger.gameObject && (!c.isTrigger || c.GetInstanceID() > trigger.GetInstanceID())))
                {
                    if (bounds[trigger].Intersects(bounds[other]))
                    {
                        touching.Add(new KeyValuePair<Collider, Collider>(trigger, other));
                    }
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in _touching.Where(p => !touching.Contains(p)).ToList())
            {
                Send(pair, "OnTriggerExit");
            }
            foreach (KeyValuePair<Collider, Collider> pair in touching.Where(p => !_touching.Contains(p)).ToList())
            {
                Send(pair, "OnTriggerEnter");
            }
            _touching = touching;
        }

        private static void Send(KeyValuePair<Collider, Collider> pair, string message)
        {
            if (pair.Key != null && pair.Value != null)
            {
                pair.Key.gameObject.SendMessage(message, pair.Value);
                pair.Value.gameObject.SendMessage(message, pair.Key);
            }
        }

        // The world box around the collider's box as the transform turns it.
        private static Bounds WorldBounds(Collider collider)
        {
            BoxCollider box = collider as BoxCollider;
            if (box == null)
            {
                return collider.bounds;
            }
            Vector3 half = box.size * 0.5f;
            Bounds world = new Bounds(box.transform.TransformPoint(box.center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                world.Encapsulate(box.transform.TransformPoint(box.center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z)));
            }
            return world;
        }
    }
}
