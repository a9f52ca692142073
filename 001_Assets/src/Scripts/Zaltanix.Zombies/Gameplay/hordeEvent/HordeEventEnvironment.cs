/*
 * Holds the scene transforms for a horde event: one spawn point per squad slot plus left and right
 * zombie spawns. GetSpawnPointForCharacter returns null for a negative or too-large index instead
 * of throwing.
 */
using UnityEngine;

namespace Zaltanix.Zombies.Gameplay.HordeEvent
{
    public class HordeEventEnvironment : MonoBehaviour
    {
        [SerializeField] private Transform[] _squadSpawnPoints;
        [SerializeField] private Transform _leftZombieSpawn;
        [SerializeField] private Transform _rightZombieSpawn;

        public Transform LeftZombieSpawn => _leftZombieSpawn;

        public Transform RightZombieSpawn => _rightZombieSpawn;

        public Transform GetSpawnPointForCharacter(int squadIndex)
        {
            if (squadIndex < 0) return null;
            if (squadIndex >= _squadSpawnPoints.Length) return null;
            return _squadSpawnPoints[squadIndex];
        }
    }
}
