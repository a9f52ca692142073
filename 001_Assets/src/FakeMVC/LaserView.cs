/*
 * Shows a Laser by setting its particle system's start colour to the laser's random colour.
 */
using Zaltanix.Frameworks.MVC;
using UnityEngine;

namespace Zaltanix.Test.MVC
{
    public class LaserView : View<Laser>
    {
        public ParticleSystem Particles;
        
        protected override void Show(Laser model)
        {
            Particles.startColor = model.Color;
        }
    }
}
