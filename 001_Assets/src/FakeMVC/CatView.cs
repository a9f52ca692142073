/*
 * Animal view that also writes a purr string to ExtraText, but only when the shown model is a Cat;
 * other models leave ExtraText unchanged.
 */
using UnityEngine;
using Zenject;

namespace Zaltanix.Test.MVC
{
    public class CatView : AnimalView
    {
        public TextMesh ExtraText;
        
        [Inject]
        public PurrController PurrController;
        
        protected override void Show(Animal model)
        {
            base.Show(model);
            if ((model as Cat) != null)
            {
                ExtraText.text = PurrController.GeneratePurr();
            }
        }
    }
}
