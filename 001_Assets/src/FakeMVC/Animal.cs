/*
 * Test models for the MVC framework: an Animal base whose Talk returns a fixed string per
 * subclass, and a Laser that each Animal builds in its constructor with a random colour, so every
 * animal carries its own laser model for a separate view.
 */
using System;
using Zaltanix.Frameworks.MVC;
using UnityEngine;

namespace Zaltanix.Test.MVC
{
    public class Animal : IModel
    {
        public Laser Laser;

        public Animal()
        {
            Laser = new Laser();
        }

        public virtual string Talk()
        {
            return "~~";
        }

        public string Id { get; set; }
    }

    public class Cat : Animal
    {
        public override string Talk()
        {
            return "Miau!";
        }
    }

    public class Dog : Animal
    {
        public override string Talk()
        {
            return "Guau!";
        }
    }

    public class Monkey : Animal
    {
        public override string Talk()
        {
            return "Ihn!";
        }
    }

    public class Laser : IModel
    {
        public string Id { get; set; }
        public Color Color;

        public Laser()
        {
            // The int overload of Range excludes its upper bound, so each channel is 0 to 254
            // divided by 255, about 0 to 0.996.
            var red = UnityEngine.Random.Range(0, 255) / 255.0f;
            var green = UnityEngine.Random.Range(0, 255) / 255.0f;
            var blue = UnityEngine.Random.Range(0, 255) / 255.0f;
            Color = new Color(red, green, blue);
        }
    }
}
