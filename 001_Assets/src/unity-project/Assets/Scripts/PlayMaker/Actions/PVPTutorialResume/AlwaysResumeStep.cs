/*
 * Resume check for the PVP tutorial that never blocks: ShouldResume returns true in every case.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("PVPTutorialResume")]
	public class AlwaysResumeStep : ResumableTutorialStep
	{
		public override bool ShouldResume()
		{
			return true;
		}
	}
}
