#region

using zaltanix.buildings;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.core.model.character;
using zaltanix.corebase.user;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Config;
using Zaltanix.Zombies.Model.Squads;
using UnityEngine;
using Zenject;

#endregion

namespace Zaltanix.Zombies.Warehouses
{
    public class SquadWarehouse : zaltanix.corebase.DataWarehouse<Squad>
    {
        [Inject] private GameStaticModel _gameStaticModel;
        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
        [Inject] private IWarehouse<Character> _charactersWarehouse;
        [Inject] private BuildingsController _buildingsController;
        [Inject] private UserController _userController;

        protected override bool ResolveReferences(Squad model)
        {
            var isResolved = true;

            // The squad size depends on the local user's main building, looked up by the id
            // "MAIN_BUILDING-" plus the user id.
            var mainBuildingId = "MAIN_BUILDING-" + ((MonoController<UserModel, UserView>)_userController).View.Model.Id;
            var zombiesConfiguration = _gameStaticModel.GetConfiguration() as ConfigurationStaticModel;
            // The main building level indexes max_squad_size, clamped into range; with 5 entries,
            // level 7 reads index 4.
            var mainBuildingLevel =
                Mathf.Clamp(_gameDynamicModel.GetBuilding(mainBuildingId).level, 0, zombiesConfiguration.max_squad_size.Length -1);

            var squadMaximum = zombiesConfiguration.max_squad_size[mainBuildingLevel];

            // Slots are sized to the largest squad size, so saved characters fit whatever the
            // current building level.
            model.ResizeCharacters(zombiesConfiguration.max_squad_size[zombiesConfiguration.max_squad_size.Length - 1]);



            // A missing character is logged and marks the squad unresolved, but the remaining
            // slots are still linked.
            for (var i = 0; i < model.CharactersCount; i++)
            {
                var characterId = model.GetCharacterId(i);
                if (string.IsNullOrEmpty(characterId))
                {
                    continue;
                }
                var character = _charactersWarehouse.Find(characterId) as Zaltanix.Zombies.Model.Characters.Character;

                if (character != null)
                {
                    model.AssignCharacter(character, i);
                }
                else
                {
                    Debug.LogWarning("No instance of character with id " + characterId +
                                     " was found in the characters warehouse when resolving squad " + model.Id);
                    Debug.LogError("NOT FOUND");
                    isResolved = false;
                }
            }


            return isResolved;
        }
    }
}
