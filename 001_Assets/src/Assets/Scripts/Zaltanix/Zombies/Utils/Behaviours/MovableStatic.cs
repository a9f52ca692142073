/*
 * Switches a hierarchy between a movable form and a statically batched form. MakeStatic clones
 * every child under a new child object named "[Static Copy]", records each original child's active
 * flag by name, disables the originals, and combines the copies with StaticBatchingUtility.
 * MakeMovable destroys the copy and restores the recorded flags, matching children by name.
 */
using System.Collections.Generic;
using Shapes;
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Behaviours {
    public class MovableStatic : MonoBehaviour {
        
        private GameObject _staticCopy;
        private readonly Dictionary<string, bool> _cachedState = new Dictionary<string, bool>();

        public EState State { get; private set; } = EState.Movable;
        
        public void MakeStatic() {
            // An existing copy under this transform is adopted without recloning, so the cached
            // active flags stay as they were.
            var existingCopy = transform.Find("[Static Copy]");
            if(State == EState.Static && existingCopy != null)
                return;

            if(existingCopy != null) {
                _staticCopy = existingCopy.gameObject;
                State = EState.Static;
                return;
            }

            _staticCopy = new GameObject("[Static Copy]");
            _cachedState.Clear();

            for(int index = 0; index < transform.childCount; index++) {
                Transform child = transform.GetChild(index);
                Transform childCopy = Instantiate(original: child, parent: _staticCopy.transform, instantiateInWorldSpace: true);
                childCopy.name = $"{child.name}[Static]";
                
                // Keys are child names, so when children share a name only the last one's flag is
                // kept.
                _cachedState[child.name] = child.gameObject.activeSelf;
                child.gameObject.SetActive(false);
            }

            // The copy is parented only after the loop, so it is never cloned or disabled itself.
            _staticCopy.transform.SetParent(transform);

            StaticBatchingUtility.Combine(_staticCopy);
            State = EState.Static;
        }

        public void MakeMovable() {
            if(State == EState.Movable)
                return;

            Destroy(_staticCopy);
            _staticCopy = null;

            // Destroy takes effect at the end of the frame, so the copy may still be a child here;
            // its name is not in the cache, so it is skipped.
            for(int index = 0; index < transform.childCount; index++) {
                Transform child = transform.GetChild(index);

                if(_cachedState.TryGetValue(child.name, out bool originalState)) {
                    child.gameObject.SetActive(originalState);
                }
            }

            State = EState.Movable;
        }

        public enum EState {
            Movable,
            Static
        }
    }
}
