/*
 * Renders one combat log entry: the opponent's nick, Elo and Elo change, the win or loss styling,
 * resource changes, the time since the fight, character previews and the arena rank icon. Show
 * takes character views from CombatLogEntryCharacterController and tracks them in _characterViews,
 * so Clean can hand each one back. The revenge button checks supplies first. It then binds a PVP
 * Battle aimed at the opponent into the project container and enters a new scene. The repeat
 * button only shows a notice.
 */
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using zaltanix.kernel;
using zaltanix.ui;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.Arena;
using Zaltanix.Zombies.Controllers.CombatLog;
using Zaltanix.Zombies.Model.Arena;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.CombatLog;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Localization;
using DoozyUI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.Views.CombatLog
{
    public class CombatLogEntryView : View<CombatLogEntry>
    {
        [Inject]
        private ServerTimeController _serverTimeController;
        [Inject]
        private GameStaticModel _gameStatic;
        [Inject]
        private CombatLogEntryCharacterController _logCharacterController;
        [Inject]
        private ArenaController _arenaController;
        [Inject(Id = "localplayer")]
        private GameDynamicModel _dynamicModel;
        [Inject]
        private zaltanix.kernel.Kernel _kernel;
        [Inject]
        private UserController _userController;
        [Inject]
        private MenuProvider _menuProvider;

        [SerializeField]
        private Transform _charactersContent;
        [SerializeField]
        private Button _revengeButton;
        [SerializeField]
        private Text _nameLabel;
        [SerializeField]
        private TextMeshProUGUI _eloLabel;
        [SerializeField]
        private TextMeshProUGUI _eloDeltaLabel;
        [SerializeField]
        private UI.Widgets.ResourceRelatedLabel[] _resourceDeltas;
        [SerializeField]
        private Utils.Localization.FormattedLocalizedLabel _timeLabel;
        [SerializeField]
        private Utils.Localization.LocalizedLabel _victoryLabel;
        [SerializeField]
        private Utils.Localization.LocalizedLabel _defeatLabel;
        [SerializeField]
        private Image _resultBackground;
        [SerializeField]
        private Image _arenaRankImage;
        [SerializeField]
        private Color _colorBackgroundLost;
        [SerializeField]
        private Color _colorBackgroundWin;

        /// <summary>
        /// Holds the character views taken from _logCharacterController during Show. Clean frees
        /// each of them and clears the list.
        /// </summary>
        private List<CombatLogEntryCharacterView> _characterViews;

        protected override void Show(CombatLogEntry model)
        {
            // The list is created on the first Show and reused after that.
            if (_characterViews is null)
            {
                _characterViews = new List<CombatLogEntryCharacterView>();
            }

            _nameLabel.text = Zaltanix.Zombies.Model.User.UserModel.FormatNick(model.OpponentNick);
            _eloLabel.text = model.OpponentElo.ToDotSeparated();
            _eloDeltaLabel.text = model.EloDelta.ToDotSeparated();
            _resultBackground.color = model.IsVictory ? _colorBackgroundWin : _colorBackgroundLost;
            // The button is shown only for entries where the player defended, and it is clickable
            // only when the entry allows revenge.
            _revengeButton.interactable = model.IsRevengeAvailable;
            _revengeButton.gameObject.SetActive(model.IsDefense);

            // Resource ids fill the delta slots in order. With 4 ids and 3 slots, the fourth id is
            // ignored. Slots beyond the number of ids keep whatever they showed before.
            int i = 0;
            foreach (string resourceId in model.ResourceIds)
            {
                if (i >= _resourceDeltas.Length)
                {
                    break;
                }

                _resourceDeltas[i].ResourceId = resourceId;
                _resourceDeltas[i].Amount = model.GetResourceDelta(resourceId);

                i += 1;
            }

            _victoryLabel.gameObject.SetActive(model.IsVictory);
            _defeatLabel.gameObject.SetActive(!model.IsVictory);

            // Elapsed time is the current server timestamp minus the entry's time, made readable
            // and passed as the format argument of the localized time label.
            string elapsedTime = Utils.ExtensionMethods.ToReadableTime(_serverTimeController.GetServerTimestamp() - model.Time);
            _timeLabel.Localize(elapsedTime);

            foreach (string characterId in model.CharactersId)
            {
                // Characters whose static data is not found are skipped, so the preview row can be
                // shorter than CharactersId.
                var charStatic = (CharacterStaticModel)_gameStatic.GetCharacter(characterId);
                if (charStatic is null)
                {
                    continue;
                }

                // Builds a preview character from its static data and the level recorded in the
                // log.
                Zaltanix.Zombies.Model.Characters.Character character = CreateCharacter(charStatic, model.GetCharacterLevel(characterId));

                CombatLogEntryCharacterView characterView = _logCharacterController.Show(character);
                Transform characterTransform = characterView.transform;
                // Reparenting keeps the world scale by adjusting the local scale, so the local
                // scale is reset to one to fit the content layout.
                characterTransform.SetParent(_charactersContent);
                characterTransform.localScale = Vector3.one;

                _characterViews.Add(characterView);
            }

            _arenaRankImage.sprite = _arenaController.FindArenaIcon(model.OpponentElo);
        }

        /// <summary>
        /// Only the level is set on the dynamic model. The inventory dictionary is empty, so the
        /// character carries no items.
        /// </summary>
        private Zaltanix.Zombies.Model.Characters.Character CreateCharacter(CharacterStaticModel model, int level)
        {
            CharacterDynamicModel dynamicModel = new CharacterDynamicModel()
            {
                level = level
            };

            Zaltanix.Zombies.Model.Characters.Character characterData = new Zaltanix.Zombies.Model.Characters.Character(model, dynamicModel, _gameStatic.GetLeveling(), new Dictionary<string, zaltanix.corebase.Inventory>());

            return characterData;
        }

        public void OnRevengeButtonClick()
        {
            // Revenge needs at least one "supplies" resource. Otherwise a notification is shown
            // for 3.5 seconds and nothing else happens.
            if (!HasSupplies())
            {
                UIManager.ShowNotification("Notification-Zombies", 3.5f, false, LocalizationSystem.Localize("UI_NOT_ENOUGH_SUPPLIES", LocalizationSystem.ECategory.UI),
                    LocalizationSystem.Localize("UI_NOT_ENOUGH_SUPPLIES", LocalizationSystem.ECategory.UI));
                return;
            }

            StartRevenge();
        }

        private bool HasSupplies()
        {
            return _userController.GetResourceAmount("supplies") > 0;
        }

        private void StartRevenge()
        {
            // The battle is PVP against the logged opponent. It carries this entry's id as
            // revengeCombatLogID, which links the fight to this log entry.
            Battle battle = new Battle
            {
                opponentId = Model.OpponentId,
                gameMode = Battle.GAME_MODE.PVP,
                localPlayer = _dynamicModel,
                isTutorial = false,
                revengeCombatLogID = Model.Id
            };

            // Rebind replaces any earlier Battle binding in the project container. It has to
            // happen before EnterScene so the next scene can resolve this battle.
            ProjectContext.Instance.Container.Rebind<Battle>().FromInstance(battle);
            SceneModel scene = _kernel.settings.GetSceneById(2);
            _kernel.EnterScene(scene, null);
        }

        /// <summary>
        /// The notice has no accept action and no cancel button, so accepting only closes it.
        /// </summary>
        public void OnRepeatButtonClick()
        {
            ConfirmationPopup confirmationPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");

            confirmationPopup.Initialize();
            confirmationPopup.SetLocalPosition(Vector3.zero);
            confirmationPopup.SetAcceptCallback(null);
            confirmationPopup.SetDescription(LocalizationSystem.Localize("UI_WORK_IN_PROGRESS", LocalizationSystem.ECategory.UI));
            confirmationPopup.SetAcceptText(LocalizationSystem.Localize("UI_ACCEPT", LocalizationSystem.ECategory.UI));
            confirmationPopup.DisableCancelButton();
            confirmationPopup.Show(false);
        }

        /// <summary>
        /// Returns every borrowed character view to the controller and empties the list, so the
        /// next Show starts with no leftover previews.
        /// </summary>
        public override void Clean()
        {
            base.Clean();
            foreach (CombatLogEntryCharacterView characterView in _characterViews)
            {
                _logCharacterController.FreeView(characterView);
            }

            _characterViews.Clear();
        }
    }
}
