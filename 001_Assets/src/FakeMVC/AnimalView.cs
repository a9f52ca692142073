/*
 * Renders an Animal as its Talk text plus the injected system's range string, for instance
 * "Miau![2...3]", and shows a laser view from the injected LaserController, which Clean hands back
 * to that controller.
 */
using Zaltanix.Frameworks.MVC;
using UnityEngine;
using Zenject;

namespace Zaltanix.Test.MVC
{
    public class AnimalView : View<Animal>
    {
        public SpriteRenderer Renderer;
        public TextMesh Text;

        [Inject]
        public LaserController LaserController;

        [Inject]
        private TestMvcInjectedSystem _testMvcInjectedSystem;
        
        public LaserView LaserView;
        
        protected override void Show(Animal model)
        {
            Text.text = model.Talk() + _testMvcInjectedSystem.GenerateString();
            // Kept so Clean can free this exact laser view.
            LaserView = LaserController.Show(model.Laser);
        }

        public override void Clean()
        {
            base.Clean();
            LaserController.FreeView(LaserView);
        }
    }
}
