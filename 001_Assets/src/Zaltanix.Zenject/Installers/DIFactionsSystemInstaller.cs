/*
 * Creates a player faction and a rival faction, gives both to a new FactionsSystem, and sets their
 * ids. It then binds the two factions under the ids "player" and "rival", which TargetTracker
 * injects, and binds the system itself for injection by type.
 */
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Systems;
using Zenject;
using System.Collections.Generic;

namespace Zaltanix.Zombies.Installers
{
    public class DIFactionsSystemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        { 
            Faction playerFaction = new Faction();
            Faction rivalFaction = new Faction();

            IList<Faction> factions = new List<Faction>();
            factions.Add(playerFaction);
            factions.Add(rivalFaction);

            FactionsSystem factionSystem = new Zaltanix.Zombies.Systems.FactionsSystem(factions);

            playerFaction.Id = "player_faction";
            rivalFaction.Id = "rival_faction";
            
            Container.Bind<Faction>().WithId("player").FromInstance(playerFaction);
            Container.Bind<Faction>().WithId("rival").FromInstance(rivalFaction);
            
            Container.Bind<FactionsSystem>().FromInstance(factionSystem);
        }
    }
}
