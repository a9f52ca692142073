/*
 * Scene harness that lays out pooled animal views in rows. Start initializes every controller it
 * references, and DoTest must run after that. DoTest first frees all current views, then creates
 * fresh models and shows plain animals through AnimalsController, and cats, dogs and monkeys
 * through the by-type controller keyed by name. Each row spaces its views 2 units apart along x
 * and moves the matching laser view to the same spot.
 */
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using UnityEngine;

namespace Zaltanix.Test.MVC
{
    public class TestPooledController : MonoBehaviour
    {
        /// <summary>
        /// Shows cats, dogs and monkeys, selected by the string key passed with each model.
        /// </summary>
        public PooledByTypeController Controller;
        public AnimalsController AnimalsController;
        public LaserController LaserController;
        public GenericPooledController[] GenericControllers;
        public PooledByTypeController[] ByTypeControllers;
        public string Message = "Extra!";

        public int AnimalAmount;
        public int CatAmount;
        public int DogAmount;
        public int MonkeyAmount;

        /// <summary>
        /// Models shown by the last DoTest; cleared at the start of each run.
        /// </summary>
        private List<Animal> _animals;

        private void Start()
        {
            _animals = new List<Animal>();
            LaserController.Initialize();
            AnimalsController.Initialize();

            foreach (var controller in GenericControllers)
            {
                controller.Initialize();
            }

            foreach (var controller in ByTypeControllers)
            {
                controller.Initialize();
            }
        }

        public void DoTest()
        {
            // Frees views from the previous run so each run shows only the current models.
            FreeAllViews();
            _animals.Clear();
            for (var i = 0; i < AnimalAmount; ++i)
            {
                var animal = new Animal();
                _animals.Add(animal);
                var animalView = AnimalsController.Show(animal);
                // Plain animals form the base row, so the view with index 2 sits at this object's
                // position plus (4, 0, 0).
                var position = (transform.position + Vector3.right * 2 * i);
                animalView.GameObject.transform.position = position;
                // The laser view is a separate object, so it is moved to the animal's position as
                // well.
                animalView.LaserView.transform.position = position;
            }

            for (var i = 0; i < CatAmount; ++i)
            {
                var cat = new Cat();
                _animals.Add(cat);
                var catView = Controller.Show("Cat", cat);
                // Cats sit one row up at y offset 2, dogs at 4 and monkeys at -2, so each kind has
                // its own row.
                var position = (transform.position + Vector3.right * 2 * i) + (Vector3.up * 2.0f);
                catView.GameObject.transform.position = position;
                // The by-type result is not typed as AnimalView, so the laser is moved only when
                // the cast succeeds.
                var animalView = catView as AnimalView;
                if (animalView != null)
                {
                    animalView.LaserView.transform.position = position;
                }
            }

            for (var i = 0; i < DogAmount; ++i)
            {
                var dog = new Dog();
                _animals.Add(dog);
                var dogView = Controller.Show("Dog", dog);
                var position = (transform.position + Vector3.right * 2 * i) + (Vector3.up * 4.0f);
                dogView.GameObject.transform.position = position;
                var animalView = dogView as AnimalView;
                if (animalView != null)
                {
                    animalView.LaserView.transform.position = position;
                }
            }

            for (var i = 0; i < MonkeyAmount; ++i)
            {
                var monkey = new Monkey();
                _animals.Add(monkey);
                var monkeyView = Controller.Show("Monkey", monkey);
                var position = (transform.position + Vector3.right * 2 * i) + (Vector3.up * -2.0f);
                monkeyView.GameObject.transform.position = position;
                var animalView = monkeyView as AnimalView;
                if (animalView != null)
                {
                    animalView.LaserView.transform.position = position;
                }
            }
        }

        public void FreeAllViews()
        {
            // Also frees through LaserController, the controller type that animal views use for
            // their laser views.
            AnimalsController.FreeAll();
            Controller.FreeAll();
            LaserController.FreeAll();
        }
   }
}
