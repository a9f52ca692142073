/*
 * Swaps head, body and pants parts on a skinned character by name. Equip finds a template renderer
 * in the matching array and destroys the equipped part's object. It then builds a new child
 * SkinnedMeshRenderer that uses the template's mesh and materials, with bones rebound to
 * same-named transforms under this object. The Current fields hold these spawned copies, not the
 * templates. FindMesh(string) searches all three arrays, trying first the one the name suggests.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Zombies.Utils
{
    public class ModularSkinnedMesh : MonoBehaviour
    {
        [Header("Equipped")]
        public SkinnedMeshRenderer CurrentHead;
        public SkinnedMeshRenderer CurrentBody;
        public SkinnedMeshRenderer CurrentPants;

        public Transform RootBone;


        [Header("Available Equip")]
        public SkinnedMeshRenderer[] Heads;
        public SkinnedMeshRenderer[] Bodies;
        public SkinnedMeshRenderer[] Pants;


        public SkinnedMeshRenderer EquipHead(string headName, Material material = null)
        {
            CurrentHead = Equip(headName, CurrentHead, Heads, material);
            return CurrentHead;
        }

        public SkinnedMeshRenderer EquipBody(string bodyName, Material material = null)
        {
            CurrentBody = Equip(bodyName, CurrentBody, Bodies, material);
            return CurrentBody;
        }

        public SkinnedMeshRenderer EquipPants(string pantsName, Material material = null)
        {
            CurrentPants = Equip(pantsName, CurrentPants, Pants, material);
            return CurrentPants;
        }

        /// <summary>
        /// The keyword check is case-sensitive. For example, "HEAD_01" is looked up in Heads first
        /// and, if absent, in Bodies and then Pants; a name with no keyword is looked up in Heads,
        /// Bodies and Pants in that order.
        /// </summary>
        public SkinnedMeshRenderer FindMesh(string meshName)
        {
            SkinnedMeshRenderer mesh = null;

            bool headGuess = false;
            bool bodyGuess = false;
            bool pantsGuess = false;

            if (meshName.Contains("HEAD"))
            {
                headGuess = true;
                mesh = FindMesh(meshName, Heads);
            }
            else if (meshName.Contains("BODY"))
            {
                bodyGuess = true;
                mesh = FindMesh(meshName, Bodies);
            }
            else if (meshName.Contains("PANTS"))
            {
                pantsGuess = true;
                mesh = FindMesh(meshName, Pants);
            }

            if (mesh == null && !headGuess)
            {
                mesh = FindMesh(meshName, Heads);
            }
            if (mesh == null && !bodyGuess)
            {
                mesh = FindMesh(meshName, Bodies);
            }
            if (mesh == null && !pantsGuess)
            {
                mesh = FindMesh(meshName, Pants);
            }

            return mesh;
        }

        /// <summary>
        /// An unknown name leaves the current part equipped and returns it. A given material is
        /// still applied to whichever renderer is returned, old or new, through sharedMaterial,
        /// which sets its first material slot.
        /// </summary>
        protected SkinnedMeshRenderer Equip(string meshName, SkinnedMeshRenderer currentMesh, ICollection<SkinnedMeshRenderer> meshCollection, Material material = null)
        {
            SkinnedMeshRenderer target = FindMesh(meshName, meshCollection);
            SkinnedMeshRenderer result = currentMesh;
            
            if (target != null)
            {
                if (currentMesh != null)
                {
                    // Destroy is deferred to the end of the frame, so the old part's object still
                    // exists alongside the new one until then.
                    Unequip(currentMesh);
                }

                result = Equip(target);
            }

            if (material != null && result != null)
            {
                result.sharedMaterial = material;
            }
            
            return result;
        }

        /// <summary>
        /// Null entries are skipped and the loop never stops early, so with duplicate names the
        /// last match is returned.
        /// </summary>
        protected SkinnedMeshRenderer FindMesh(string meshName, ICollection<SkinnedMeshRenderer> meshCollection)
        {
            SkinnedMeshRenderer target = null;
            foreach (var mesh in meshCollection)
            {
                if (mesh != null && mesh.name == meshName)
                {
                    target = mesh;
                }
            }

            return target;
        }

        protected SkinnedMeshRenderer Equip(SkinnedMeshRenderer current)
        {
            // The new object is named after the template and parented to this object, so one equip
            // adds exactly one child.
            GameObject skinnedInstance = new GameObject(current.gameObject.name);
            skinnedInstance.transform.parent = transform;

            SkinnedMeshRenderer newMesh = skinnedInstance.AddComponent<SkinnedMeshRenderer>();
            Transform[] equippedBoneTransforms = new Transform[current.bones.Length];
            for (int index = 0; index < current.bones.Length; index++)
            {
                // A null template bone is logged and its slot left null; a bone name not found
                // under this object also leaves null.
                if (current.bones[index] == null)
                {
                    Debug.LogError("Bone at index " + index + " is null. Make sure the skinned mesh is referencing the one from the original model, not from a prefab.");
                    continue;
                }
                // The search starts at this object's own transform, so the root itself can match.
                equippedBoneTransforms[index] = FindChildByName(transform, current.bones[index].name);
            }
            newMesh.bones = equippedBoneTransforms;
            // Every equipped part shares the RootBone field rather than the template's root bone.
            newMesh.rootBone = RootBone;
            newMesh.sharedMesh = current.sharedMesh;
            newMesh.sharedMaterials = current.sharedMaterials;
            return newMesh;
        }

        protected void Unequip(SkinnedMeshRenderer current)
        {
            if (current != null)
            {
                Destroy(current.gameObject);
            }
        }

        /// <summary>
        /// Depth-first in child order; the first transform with a matching name wins, and null
        /// comes back when none matches.
        /// </summary>
        protected Transform FindChildByName(Transform obj, string childName)
        {
            if (obj.name == childName)
            {
                return obj;
            }
            foreach (Transform child in obj)
            {
                var found = FindChildByName(child, childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
