/*
 * Unity settings asset, creatable from the Create menu, adding nothing to GameSettings.
 */
using zaltanix.corebase;
using UnityEngine;

namespace Zaltanix.Zombies.Settings
{
    [CreateAssetMenu(fileName = "ZombiesGameSettings", menuName = "Zaltanix/Zombies Game Settings")]
    public class ZombiesGameSettings : GameSettings
    {
    }

}
