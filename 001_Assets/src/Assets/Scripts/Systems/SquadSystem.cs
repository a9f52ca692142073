/*
 * Sends a squad's new character list to the server. On a failed reply it may raise a global
 * sync-error event. A successful reply is ignored, and the event is raised only when the
 * configuration's restart_on_sync_error flag is set.
 */
using Zaltanix.Core.Battle;
using Zaltanix.Kernel;
using Zaltanix.Zombies.Calls.SquadService.Calls;
using Zaltanix.Zombies.Model.Config;
using zaltanix.corebase;
using UnityEngine;
using Zenject;
using ConfigurationStaticModel = Zaltanix.Zombies.Model.Config.ConfigurationStaticModel;

namespace Zaltanix.Zombies.Systems
{
    public class SquadSystem
    {
        [Inject]
        private DiContainer _zenject;
        
        [Inject]
        private IMessageBusGlobalSubscriber _messageBus;

        [Inject] 
        private IGameStaticModel _gameStaticModel;
        
        public void UpdateSquad(string squadId, string[] characterIds)
        {
            // A call object is resolved from the container for each update, with the squad id and
            // character ids set on it.
            var call = _zenject.Resolve<CallUpdateSquad>();
            call.Id = squadId;
            call.SquadCharacterIds = characterIds;
            call.Call(callObject =>
                {
                }, callObject =>
                {
                    OnSyncError();
                }
            );
        }

        void OnSyncError()
        {
            var sModel = _gameStaticModel.GetConfiguration() as ConfigurationStaticModel;
            // With the flag off, a failed update is dropped without further notice.
            if (!sModel.restart_on_sync_error)
            {
                return;
            }
            // Other subscribers on the global bus decide what a SyncErrorEvent leads to.
            _messageBus.Notify<SyncErrorEvent>();
        }
    }
}
