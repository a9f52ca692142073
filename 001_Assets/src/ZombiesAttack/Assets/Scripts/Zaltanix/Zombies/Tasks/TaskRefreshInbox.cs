/*
 * Refreshes the inbox when at least _refreshInterval has passed on the server clock since the last
 * successful refresh. Otherwise it does nothing, and it completes in both cases.
 */
using zaltanix.coreserver;
using zaltanix.coreserver.calls.inbox;
using zaltanix.coreserver.controllers;
using zaltanix.taskmanager;
using Zaltanix.Core.Game.Base.Systems;
using Zenject;

namespace Zaltanix.Zombies.Tasks {
    public class TaskRefreshInbox : Task {
        #region Fields

        [Inject]
        private CoreInBoxSystem _inBoxSystem;

        [Inject]
        private CallInBoxClaim.Factory _callInBoxClaimFactory;

        [Inject]
        private ServerTimeController _timeController;

        /// <summary>
        /// Updated only by the success callback and starting at 0. With an interval of 300, the
        /// first run refreshes once server time reaches 300.
        /// </summary>
        private int _lastUpgradeTime;
        
        [UnityEngine.SerializeField]
        private int _refreshInterval;

        #endregion

        protected override void DoStart() {
            // Complete is called without waiting for the refresh reply.
            if (_timeController.Time >= _lastUpgradeTime + _refreshInterval) {
                this.RefreshInbox();
                Complete();
            } else {
                Complete();
            }            
        }

        private void RefreshInbox() {
            _inBoxSystem.Refresh(
                (CallInBoxRefresh reply) => {
                    _lastUpgradeTime = _timeController.Time;
                },
                delegate (CallInBoxRefresh reply) {
                    UnityEngine.Debug.Log("Failed to refresh inbox with error " + reply.errorCode);
                }
            );
        }
    }
}
