/*
 * Zenject installer whose InstallBindings registers nothing.
 */
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIAREngineInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
        }
    }
}
