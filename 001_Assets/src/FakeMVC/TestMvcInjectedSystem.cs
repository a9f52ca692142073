/*
 * Picks a random min and max once at initialization and formats them as a bracketed range string
 * for views.
 */
using System;
using Zenject;
using Object = UnityEngine.Object;

namespace Zaltanix.Test.MVC
{
    public class TestMvcInjectedSystem : IInitializable
    {
        private int _min;
        private int _max;
        
        public void Initialize()
        {
            _min = UnityEngine.Random.Range(0, 5);
            // The upper bound is exclusive, so a _min of 3 gives a _max from 3 to 5.
            _max = UnityEngine.Random.Range(_min, _min * 2);
        }

        public string GenerateString()
        {
            return $"[{_min}...{_max}]";
        }
    }
}
