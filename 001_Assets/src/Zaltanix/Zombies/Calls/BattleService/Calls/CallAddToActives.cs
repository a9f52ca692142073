/*
 * Server call that sends the session to the AddToActives matchmaking command. Both are set in
 * OnInject, which runs after Zenject has injected serverSettings.
 */
using Zenject;

using zaltanix.coreserver;
using zaltanix.coreserver.calls;

namespace Zaltanix.Zombies.Calls.BattleService.Calls
{
    public class CallAddToActives : CallBase
    {
        [Inject]
        public CoreServerSettings serverSettings;

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/Matchmaking/AddToActives";
        }
    }
}
