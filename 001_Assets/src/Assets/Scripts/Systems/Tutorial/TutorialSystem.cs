/*
 * Answers whether the tutorial is done, and reports its completion to the server. The guided part
 * counts as finished once the local user's tutorialFinishTime is zero or more. The arena part
 * counts as finished once the "TUTORIAL" progress level has reached the tutorial arena's
 * MaxProgress. Initialize seeds the user's isTutorialRunning flag from the guided part only.
 */
using System;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Core.Analytics;
using Zaltanix.Zombies.Calls.Tutorial;
using zaltanix.buildings;
using Zenject;

namespace Zaltanix.Zombies.Systems.Tutorial
{
    public class TutorialSystem : IInitializable
    {
        [Inject(Id = "localplayer")]
        private UserModel _userModel;
        
        [Inject]
        private CallCompleteTutorial.Factory _callCompleteTutorialFactory;
        
        [Inject]
        private IWarehouse<Core.Game.Base.Model.Progress.Progress> _progresses;

        [Inject]
        private IWarehouse<Core.Game.Arenas.Arena> _arenas;

        [Inject]
        private BuildingsController _buildingsController;

        [Inject]
        private IAnalyticsProvider _analyticsProvider;
        
        public int TutorialFinishedTime => _userModel.tutorialFinishTime;
        public bool IsTutorialFinished
        {
            get
            {
                // When either record is missing, or the arena is not a Model.Arena.Arena, the
                // tutorial counts as finished.
                var arenaProgress = _progresses.Find("TUTORIAL");
                var arena = _arenas.Find("TUTORIAL") as Model.Arena.Arena;
                if (arenaProgress == null)
                    return true;

                if (arena == null)
                    return true;
                
                // Both parts must hold: level 3 with MaxProgress 3 and tutorialFinishTime 0 is
                // finished, but the same level with tutorialFinishTime -1 is not.
                return arenaProgress.Level >= arena.MaxProgress && IsTutorialGuidedFinished;
            }
        }

        public bool IsTutorialGuidedFinished => _userModel.tutorialFinishTime >= 0;

        public void Initialize()
        {
            // Only the guided part decides the running flag; arena progress is not consulted here.
            _userModel.isTutorialRunning = !IsTutorialGuidedFinished;
        }

        public void CompleteTutorial()
        {
            var finishArenaTutorialCall = _callCompleteTutorialFactory.Create();
            // A successful reply is ignored; only a failure reaches OnSyncError.
            finishArenaTutorialCall.Call(reply =>
            {
            }, reply =>
            {
                OnSyncError();
            });
        }

        public void CompleteTutorialStep(int step)
        {
        }

        private void OnSyncError()
        {
        }
    }
}
