/*
 * Enters scene 3 through the kernel when the state starts and stops music-category audio when it
 * ends; the state keeps no data of its own.
 */
using UnityEngine;

using Zenject;
using Zaltanix.Zombies.Model.Story;
using Zaltanix.Zombies.Model.Rooms;

using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Zombies.UI;

using zaltanix.kernel;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Controllers.Scenes;
using Zaltanix.Zombies.Model.Attributes;
using Zaltanix.Zombies.Utils.Behaviours.States;
using Zaltanix.Zombies.Views.Squads;
using Zaltanix.Core.Game.Audio;

namespace Zaltanix.Zombies.States.MainScene
{
	public class HordeEventState : State
	{
		[Inject] private zaltanix.kernel.Kernel _kernel;
		[Inject] private AudioSystem _audioSystem;
		
		public HordeEventState() : base()
		{
		}

		protected override void OnEnter()
		{
			_kernel.EnterScene (3, null);
		}

		protected override void OnExit()
		{
			// Only the music category is stopped, so other audio categories keep playing.
			_audioSystem.Stop (Core.Game.Audio.AudioSystem.ECategory.Music);
		}
	}
}
