/*
 * Drives a faction-creation screen where the player picks a color from pooled toggles, a base
 * shield and an insignia from two scrollers, and types a name and description. Each pick stores an
 * index and calls RefreshShield, which builds a local Clan model and redraws the preview widget.
 * The create button sends the same four visual keys to the clan system and shows a loading popup
 * until OnCreateClanCallback runs. On success the callback copies the new clan onto the local
 * player and moves the UI to the own-faction state; otherwise it shows the clan error.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.Factions;
using UnityEngine.UI;
using UnityEngine;
using Zenject;
using zaltanix.coreserver.controllers;
using zaltanix.ui;

namespace Zaltanix.Zombies.UI.Menus
{
    public class CreateFactionMenu : Menu
    {
        [Inject(Id = "colorTooglePool")]
        ObjectPool _colorTogglePool;

        [Inject]
        ClanSystem _clanSystem;

        [Inject]
        ServerTimeController _serverTime;

        [Inject(Id = "localplayer")]
        UserModel _player;

        [Inject]
        MenuProvider _menuProvider;

        [Inject]
        SnapshotCamera _snapshotCamera;

        [Inject(Id = "mainCamera")]
        CameraBoxedZoom _mainCamera;

        [Inject]
        UIController _uiController;

        [SerializeField]
        Color[] _colors;

        [SerializeField]
        Transform _colorContent;

        [SerializeField]
        FactionShieldEnhancedScroller _baseScroller;

        [SerializeField]
        FactionShieldEnhancedScroller _insigniaScroller;

        [SerializeField]
        FactionCellView _shieldWidget;

        [SerializeField]
        ToggleGroup _colorToggleGroup;

        [SerializeField]
        InputField _nameInputText;

        [SerializeField]
        InputField _descInputText;

        /// <summary>
        /// Keeps only the toggles that passed the widget check in CreateToogles, so CleanMenu frees
        /// each of them back to the pool.
        /// </summary>
        private List<GameObject> _colorObjects = new List<GameObject>();
        /// <summary>
        /// These indices start at zero and return to zero in CleanMenu, matching the first color
        /// toggle that CreateToogles switches on.
        /// </summary>
        private int _colorSelectedIndex;
        private int _baseShieldSelectedIndex;
        private int _insigniaSelectedIndex;

        [HideInInspector]
        public MainMenu mainMenu;

        protected override void CleanMenu()
        {
            for (int i = 0; i < _colorObjects.Count; i++)
            {
                _colorTogglePool.Free(_colorObjects[i]);
            }
            // Clearing after freeing stops a second CleanMenu from freeing the same pooled objects
            // again.
            _colorObjects.Clear();

            _baseScroller.Clean();
            _insigniaScroller.Clean();

            _colorSelectedIndex = 0;
            _baseShieldSelectedIndex = 0;
            _insigniaSelectedIndex = 0;

            _nameInputText.text = string.Empty;
            _descInputText.text = string.Empty;
        }

        protected override void ShowMenu()
        {
            // The snapshot is taken while the main camera still renders; rendering then stays off
            // until HideMenu turns it back on.
            _snapshotCamera.TakeSnapshot();
            _mainCamera.DisableRendering();
            RefreshShield();
        }

        protected override void HideMenu()
        {
            _mainCamera.EnableRendering();
        }

        protected override void InitializeMenu()
        {
            // Initialize the color toggle pool
            _colorTogglePool.Initialize();

            CreateToogles();

            // Each scroller gets its index callback before Initialize, and each callback stores
            // the index and redraws the preview.
            _baseScroller.SetOnIndexChanged(index => {
                _baseShieldSelectedIndex = index;
                RefreshShield();
            });
            _baseScroller.Initialize();
            _insigniaScroller.SetOnIndexChanged(index => {
                _insigniaSelectedIndex = index;
                RefreshShield();
            });
            _insigniaScroller.Initialize();
        }

        public void OnCreateFactionButtonClicked()
        {
            Dictionary<string, string> faction = new Dictionary<string, string>();
            // The base index drives both ShieldBase and ShieldInsideBase, so they stay paired:
            // index 2 gives "ShieldBase2" and "ShieldInsideBase2".
            faction.Add("ShieldBase", "ShieldBase" + _baseShieldSelectedIndex);
            faction.Add("ShieldInsideBase", "ShieldInsideBase" + _baseShieldSelectedIndex);
            faction.Add("ShieldInsignia", "ShieldInsignia" + _insigniaSelectedIndex);
            // ToHtmlStringRGBA yields eight hex digits, so opaque red becomes "#FF0000FF".
            faction.Add("ColorShield", "#" + ColorUtility.ToHtmlStringRGBA(_colors[_colorSelectedIndex]));
            // The popup is fetched by name and shown before the request, and the callback fetches
            // it the same way to hide it.
            LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.SetLocalPosition(Vector3.zero);
            loadingPopup.SetDescription(LocalizationSystem.Localize("UI_WAITING_SERVER", LocalizationSystem.ECategory.UI));
            loadingPopup.Initialize();
            loadingPopup.Show(false);
            _clanSystem.Create(_nameInputText.text, _descInputText.text, faction, OnCreateClanCallback);
        }

        private void OnCreateClanCallback(IClan clan, EClanOperationError error)
        {
            LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.Hide(false);
            switch (error)
            {
                case EClanOperationError.NO_ERROR:
                    {
                        _player.clanId = clan.Id;
                        _player.clanName = clan.Name;
                        Dictionary<string, string> visuals = new Dictionary<string, string>();
                        // Every visual element is copied with its value, and Add throws if
                        // VisualElements repeats a key.
                        foreach (string ve in clan.VisualElements) visuals.Add(ve, clan.GetVisualValue(ve));
                        _player.clanVisuals = visuals;
                        IsVisible = true;
                        Hide(false);
                        // Was not clan, so now we have clan, need to update UI state
                        _uiController.TransitionTo(UIController.EState.OwnFaction);
                    }
                    break;
                default:
                    {
                        // Every error other than NO_ERROR goes here, and the menu is not hidden,
                        // so the player can change the input and try again.
                        FactionsMenu.ShowClanError(_clanSystem, error);
                    }
                    break;
            }
        }

        public string GenerateClanID()
        {
            // Joins server time and player id, so timestamp 1000 and player "p7" give "ID1000-p7".
            return "ID" + _serverTime.GetServerTimestamp() + "-" + _player.Id;
        }

        void CreateToogles()
        {
            for (int i = 0; i < _colors.Length; i++)
            {
                // Takes one pooled object per color. An object without ColorToggleWidget is
                // skipped and never added to _colorObjects.
                var colorObject = _colorTogglePool.Provide();
                ColorToggleWidget colorWidget = colorObject.GetComponent<ColorToggleWidget>();
                if (colorWidget == null)
                {
                    Debug.LogWarning("Object " + colorObject.name + " has no Toggle component");
                    continue;
                }

                // A per-iteration copy, so each toggle's callback selects its own color rather
                // than the final loop value.
                int tempI = i;
                // Only the toggle for the first color starts on, and the callback ignores toggles
                // turning off, so only the newly activated one changes the selection.
                colorWidget.Initialize(_colorToggleGroup, _colors[i], i == 0, (bool active) => {
                    if (active) SelectColor(tempI);
                });

                Transform colorTransform = colorWidget.transform;
                colorTransform.SetParent(_colorContent);
                // Scale is reset to one after the toggle is reparented under the color content.
                colorTransform.localScale = Vector3.one;
                _colorObjects.Add(colorWidget.gameObject);
            }
        }

        private void SelectInsignia(int index)
        {
            _insigniaSelectedIndex = index;
            RefreshShield();
        }

        private void SelectShield(int index)
        {
            _baseShieldSelectedIndex = index;
            RefreshShield();
        }

        private void SelectColor(int index)
        {
            _colorSelectedIndex = index;
            RefreshShield();
        }

        private void RefreshShield()
        {
            // The preview clan stays local and uses the same four keys as
            // OnCreateFactionButtonClicked, so the preview matches what is sent.
            Clan clan = new Clan();
            ClanDynamicModel clanModel = new ClanDynamicModel();
            Dictionary<string, string> visuals = new Dictionary<string, string> {
                {
                "ShieldBase" , "ShieldBase"+ _baseShieldSelectedIndex
                },
                {
                "ShieldInsideBase" , "ShieldInsideBase"+ _baseShieldSelectedIndex
                },
                {
                "ShieldInsignia" , "ShieldInsignia"+ _insigniaSelectedIndex
                },
                {
                "ColorShield" , "#" + ColorUtility.ToHtmlStringRGBA(_colors[_colorSelectedIndex])
                }
            };
            clanModel.visuals = visuals;
            clan.AssociateWith(clanModel);
            _shieldWidget.UpdateView(clan);
        }
    }
}
