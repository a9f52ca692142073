/*
 * Lets a scene tester toggle a radio view with P and an explosion with X, after Start gives both a
 * range of 5 and the radio a music duration of 20.
 */
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Views.Weapons;
using Zaltanix.Zombies.Gameplay.Explosions;
using System;
using UnityEngine;

namespace Zaltanix.Tests.Gameplay.AoE
{
	public class TestAoE : MonoBehaviour 
	{
		public RadioView radio;
		public Explosion explosion;

		void Start () 
		{
			this.radio.MusicDuration = 20;
			this.radio.Range = 5;

			this.explosion.Range = 5;
			this.explosion.Owner = null;
		}
		
		void Update ()
		{
			// The else-if allows one toggle per frame: if P and X go down in the same frame, only
			// the radio is toggled.
			if (Input.GetKeyDown(KeyCode.P))
			{
				if (this.radio.IsOn) this.radio.TurnOff();
				else this.radio.TurnOn();
			}
			else if (Input.GetKeyDown(KeyCode.X))
			{
				if (this.explosion.IsPlaying) this.explosion.Stop();
				else this.explosion.Play();
			}
		}
	}
}
