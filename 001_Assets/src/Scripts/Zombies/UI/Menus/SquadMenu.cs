/*
 * Drives the squad screen, where the player fills the slots of squad "1" with fighters and browses
 * owned and not yet owned characters by role. ShowMenu makes sure the squad exists, draws its
 * slots, builds the fighter list and stops the main camera behind a snapshot. Choosing a fighter
 * and pressing use spawns a floating copy; a later slot click writes it into the squad, refreshes
 * the list and flies the character into the slot. Edited squad ids collect in _modifiedSquadIds
 * and reach the squad system only through ApplyModifiedSquads, which runs when the close button
 * finally closes the menu.
 */
namespace Zaltanix.Zombies.UI.Menus
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Zaltanix.Core.Game.Base.Warehouses;
	using Zaltanix.Frameworks;
	using Zaltanix.Game;
	using Zaltanix.Zombies.Controllers.BaseCamps;
	using Zaltanix.Zombies.Controllers.Characters;
	using Zaltanix.Zombies.Model.Characters;
	using Zaltanix.Zombies.Model.Config;
	using Zaltanix.Zombies.Model.Squads;
	using Zaltanix.Zombies.Systems;
	using Zaltanix.Zombies.UI.Widgets;
	using Zaltanix.Zombies.Utils;
	using Zaltanix.Zombies.Utils.Behaviours;
	using Zaltanix.Zombies.Utils.Localization;
	using Zaltanix.Zombies.Views.Characters;
	using DG.Tweening;
	using DoozyUI;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;
	using Zenject;

	public class SquadMenu : Menu
	{
		[SerializeField] private TextMeshProUGUI             _foundCharactersLabel       = null;
		/// <summary>
		/// Display order of the squad. RefreshSquad packs filled slots to the front, so a slot's
		/// index can differ from the squad position it came from.
		/// </summary>
		[SerializeField] private SquadCharacterSlotWidget[]  _squadCharacterSlots        = null;
		[SerializeField] private RectTransform               _availableCharactersLayout  = null;
		[SerializeField] private SelectedCharacterWidget     _selectedCharacterWidget    = null;
		/// <summary>
		/// Parent of the floating copy made by OnUseButtonClick; the centre of its rect, read once
		/// in InitializeMenu, is where that copy glides to.
		/// </summary>
		[SerializeField] private RectTransform               _usedCharacterTransform     = null;
		[SerializeField] private ScrollRect                  _scrollRect                 = null;
		[SerializeField] private GameObject                  _useCharacterBackgroundObject     = null;
		/// <summary>
		/// Temporary parent while WaitAndAnimate flies a newly placed character into its slot.
		/// </summary>
		[SerializeField] private Transform                   _newSquadCharacterTransform = null;
		[SerializeField] private TabButton                   _workersTabButton           = null;
		[SerializeField] private TabButton                   _fightersTabButton          = null;
		[SerializeField] private CharacterInfoWidget         _characterInfoWidget        = null;
		[SerializeField] private DoozyUI.UIElement                   _squadWidgetElement         = null;
		[SerializeField] private RectTransform               _squadSlotsTransform        = null;
		[SerializeField] private RectTransform               _characterInfoTransform     = null;
		[SerializeField] private RectTransform               _closeButtonTransform       = null;
		[SerializeField] private RectTransform               _infoCloseButtonTransform   = null;
		[SerializeField] private RectTransform               _foundCharacterLabelTransform = null;
		[SerializeField] private RectTransform               _foundCharacterTitleTransform = null;

		[HideInInspector]
		public MainMenu mainMenu;

		[Inject]
		private CharacterWidgetViewController        _characterWidgetViewController  = null;
		[Inject]
		private BaseCampController                   _baseCampController             = null;
		[Inject]
		private IWarehouse<Squad>                    _squadWarehouse                 = null;
		[Inject]
		private GameStaticModel                      _gameStaticModel                = null;
		[Inject(Id = "localplayer")]
		private GameDynamicModel                     _gameDynamicModel               = null;
		[Inject]
		private zaltanix.buildings.BuildingsController     _buildingsController            = null;
		[Inject]
		private SquadSystem                          _squadSystem                    = null;
		[Inject]
		private DiContainer                          _zenject                        = null;
		[Inject(Id = "localplayer")]
		private GameDynamicModel                     _dynamicData                    = null;
		[Inject]
		private IWarehouse<zaltanix.core.model.character.Character> _charactersWarehouse                    = null;
		[Inject]
		private zaltanix.ui.MenuProvider _menuProvider                           = null;
		[Inject(Id = "mainCamera")]
		private CameraBoxedZoom                      _mainCamera                     = null;
		[Inject]
		private SnapshotCamera                       _snapshotCamera                 = null;

		/// <summary>
		/// List or slot widget that is highlighted while the selection popup is open; null when
		/// nothing is selected. Each path that closes the popup deselects it and clears this field.
		/// </summary>
		private CharacterWidgetView                           _selectCharacterWidgetView      = null;
		/// <summary>
		/// Floating copy shown while a character is being placed. A non-null value means placement
		/// mode, which changes what slot clicks and the close button do.
		/// </summary>
		private CharacterWidgetView                           _usedCharacterWidgetView        = null;
		private const float                                           USE_ANIMATION_DURATION          = 0.5f;
		private Vector3                                               _useCharacterPosition           = default(Vector3);
		/// <summary>
		/// Pool of list widgets reused by position across refreshes. Entries past the last used
		/// index are freed and removed.
		/// </summary>
		private readonly List<CharacterWidgetView>                    _availableCharacterWidgets      = new List<CharacterWidgetView>();
		private Squad                                                 _currentSquad                   = null;
		private CharacterStaticModel.ERole                            _currentCharacterRole;
		/// <summary>
		/// Ids of squads edited since the menu was shown. Only "1" is ever added, and the list is
		/// cleared on show and after applying.
		/// </summary>
		private readonly List<string>                                 _modifiedSquadIds               = new List<string>();

		public Character SelectedCharacter
		{
			get
			{
				return _characterInfoWidget.Character;
			}
		}

		public string SelectedCharacterTemplateId
		{
			get
			{
				return _characterInfoWidget.CharacterStaticModel.id;
			}
		}

		protected override void InitializeMenu()
		{
			RectTransform rect = _usedCharacterTransform.GetComponent<RectTransform>();
			// Local centre of the rect, used as the DOLocalMove target, so the copy lands in the
			// middle of its parent.
			_useCharacterPosition = rect.rect.center;
			if (IPhoneXDetector.IsIPhoneX)
			{
				SetLayoutForIphoneX();
			}
		}

		/// <summary>
		/// Moves six panels and buttons horizontally for the iPhone X layout, keeping each anchored
		/// y.
		/// </summary>
		private void SetLayoutForIphoneX()
		{
			_squadSlotsTransform.anchoredPosition = new Vector2(280f, _squadSlotsTransform.anchoredPosition.y);
			_characterInfoTransform.anchoredPosition = new Vector2(345f, _characterInfoTransform.anchoredPosition.y);
			_closeButtonTransform.anchoredPosition = new Vector2(-108f, _closeButtonTransform.anchoredPosition.y);
			_infoCloseButtonTransform.anchoredPosition = new Vector2(-54f, _infoCloseButtonTransform.anchoredPosition.y);
			_foundCharacterLabelTransform.anchoredPosition = new Vector2(-96f, _foundCharacterLabelTransform.anchoredPosition.y);
			_foundCharacterTitleTransform.anchoredPosition = new Vector2(-289f, _foundCharacterTitleTransform.anchoredPosition.y);
		}

		protected override void CleanMenu() {}

		protected override void ShowMenu()
		{
			_squadWidgetElement.Show(true);
			_characterInfoWidget.HideNow();
			_characterInfoWidget.gameObject.SetActive(false);
			// Cleared before InitializeSquad, which may add "1" when it creates the squad.
			_modifiedSquadIds.Clear();

			InitializeSquad();
			RefreshSquad();
			// Opens on the fighter tab, which also builds the available list. That list reads
			// _currentSquad, so this call must follow InitializeSquad.
			OnFightersTabClick();
			_selectedCharacterWidget.Hide();
			_selectCharacterWidgetView = null;
			_scrollRect.horizontalNormalizedPosition = 0f;
			_scrollRect.GetComponent<DoozyUI.UIElement>().Show(true);
			_useCharacterBackgroundObject.SetActive(false);
			// The snapshot is taken before the main camera stops rendering; HideMenu turns
			// rendering back on.
			_snapshotCamera.TakeSnapshot();
			_mainCamera.DisableRendering();

			// Clears any slot pulse left over from placement mode.
			for (int i = 0; i < _squadCharacterSlots.Length; i++)
			{
				_squadCharacterSlots[i].DisableLoopAnimation();
			}
		}

		/// <summary>
		/// Creates squad "1" the first time it is needed, using up to the first three fighters in
		/// the player's character order. The squad is stored in the dynamic data and in the
		/// warehouse, and marked as modified so the next close sends it to the squad system.
		/// </summary>
		private void InitializeSquad()
		{
			if (!_dynamicData.squads.ContainsKey("1"))
			{
				SquadDynamicModel newSquad = new SquadDynamicModel();
				newSquad.id = "1";
				List<string> characterIds = new List<string>();
				int count = 0;
				foreach (string id in _dynamicData.Characters)
				{
					Character character = _charactersWarehouse.Find(id) as Character;
					if (character.Role == CharacterStaticModel.ERole.Fighter)
					{
						characterIds.Add(character.Id);
						count++;
						if (count == 3) break;
					}
				}
				newSquad.characterIds = characterIds.ToArray();
				_dynamicData.SetSquad(newSquad.id, newSquad);
				Squad squad = new Squad(newSquad);
				_squadWarehouse.Register(squad.Id, squad);
				_squadWarehouse.ResolveReferences(squad);
				_modifiedSquadIds.Add(newSquad.id);
			}
			_currentSquad = _squadWarehouse.Find("1");
		}

		protected override void HideMenu()
		{
			_currentSquad = null;

			if (_selectCharacterWidgetView != null)
			{
				_selectCharacterWidgetView.Deselect();
				_selectCharacterWidgetView = null;
			}
			_selectedCharacterWidget.SetCloseCallback(null);
			_selectedCharacterWidget.Hide();
			_useCharacterBackgroundObject.SetActive(false);
			// Leaves placement mode and frees the floating copy; does nothing when no copy is
			// shown.
			OnUseCharacterBackgroundClick();
			_mainCamera.EnableRendering();
		}

		/// <summary>
		/// Sends only the first recorded squad's character ids to the squad system. Since the list
		/// holds at most "1", that covers every edit. The list is cleared either way.
		/// </summary>
		public void ApplyModifiedSquads()
		{
			if (_modifiedSquadIds.Count > 0)
			{
				string id = _modifiedSquadIds[0];
				Squad squad = _squadWarehouse.Find(id);
				_squadSystem.UpdateSquad(id, squad.Data.characterIds);
			}
			_modifiedSquadIds.Clear();
		}

		/// <summary>
		/// Redraws the slots in two passes. Squad members fill the leading slots in squad order,
		/// skipping empty squad positions. The remaining slots are shown empty, and those at or
		/// beyond the unlocked count are tagged with the lowest later building level that covers
		/// them.
		/// </summary>
		private void RefreshSquad()
		{
			Squad squad = _squadWarehouse.Find("1");
			int characterCount = 0;
			if (squad != null)
			{
				for (int i = 0; i < _squadCharacterSlots.Length; i++)
				{
					Character character = squad.GetCharacter(i);
					if (character != null)
					{
						SquadCharacterSlotWidget widget = _squadCharacterSlots[characterCount];
						widget.SetCharacter(character);
						widget.SetIndex(characterCount);
						widget.SetClickCallback(OnSquadCharacterSlotWidgetClick);
						widget.ShowEnabled();
						widget.DisableRequirementWidget();
						widget.CharacterWidgetView.Unlock();
						widget.CharacterWidgetView.RefreshItemReadyToImprove();
						characterCount++;
					}
				}
			}
			ConfigurationStaticModel configuration = (ConfigurationStaticModel)_gameStaticModel.GetConfiguration();
			int buildingLevel = _gameDynamicModel.GetBuilding(_buildingsController.main_building_id).level;
			// max_squad_size is indexed by main building level, clamped to the last entry; for
			// example, sizes {1,2,3,4} at level 1 unlock 2 slots.
			int slotsUnlocked = configuration.max_squad_size[Mathf.Min(buildingLevel, configuration.max_squad_size.Length - 1)];
			for (int i = characterCount; i < _squadCharacterSlots.Length; i++)
			{
				SquadCharacterSlotWidget widget = _squadCharacterSlots[i];
				widget.SetCharacter(null);
				widget.SetIndex(i);
				widget.SetClickCallback(OnSquadCharacterSlotWidgetClick);
				widget.ShowEnabled();
				if (i < slotsUnlocked)
				{
					widget.DisableRequirementWidget();
				}
				else
				{
					// With those sizes at level 1, slot 2 needs level 2 (size 3) and slot 3 needs
					// level 3 (size 4). A slot that no later level covers gets no requirement
					// level.
					for (int j = buildingLevel + 1; j < configuration.max_squad_size.Length; j++)
					{
						int maxSquadSize = configuration.max_squad_size[j];
						if (i < maxSquadSize)
						{
							widget.SetRequirementLevel(j);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the list for the current role, reusing pooled widgets by position. Owned
		/// characters come first: fighters not already in the squad, or every worker. Locked
		/// entries follow, for UI-visible templates of that role of which the player owns no
		/// character. Unused pooled widgets are then freed, and the label shows found over total.
		/// </summary>
		private void RefreshAvailableCharacters()
		{
			HashSet<string> templateIds = new HashSet<string>();
			List<Character> characters = _baseCampController.View.Model.Characters;
			int index = 0;
			int foundCharacters = 0;
			foreach (Character character in characters)
			{
				Character dynamicCharacter = character;
				// The template of every owned character is recorded, even for the other role or
				// the squad, so an owned template never also appears as locked.
				templateIds.Add(dynamicCharacter.TemplateId);
				if ((_currentCharacterRole == CharacterStaticModel.ERole.Fighter && dynamicCharacter.Role == CharacterStaticModel.ERole.Fighter && !_currentSquad.IsCharacterInSquad(dynamicCharacter.Id))
					|| (_currentCharacterRole == CharacterStaticModel.ERole.Worker && dynamicCharacter.Role == CharacterStaticModel.ERole.Worker))
				{
					CharacterWidgetView widget;
					if (index < _availableCharacterWidgets.Count)
					{
						widget = _availableCharacterWidgets[index];
						widget.UpdateView(dynamicCharacter);
						widget.Unlock();
					}
					else
					{
						widget = _characterWidgetViewController.Show(dynamicCharacter, _availableCharactersLayout);
						widget.Unlock();
						_availableCharacterWidgets.Add(widget);
					}
					widget.DisableStatus();
						widget.SetRoom(null);
					widget.SetClickCallback(OnAvailableCharacterWidgetViewClick);
					widget.EnableLevelProgressWidget();
					widget.DisableNewWidget();
					widget.DeselectNow();
					widget.Enable();
					widget.RefreshItemReadyToImprove();
					widget.EnableInteractable();
					foundCharacters++;
					index++;
				}
			}
			foreach (CharacterStaticModel staticModel in _gameStaticModel.characters.Values)
			{
				CharacterStaticModel template = staticModel;
				if (template.show_ui && !templateIds.Contains(template.id) && _currentCharacterRole == template.role)
				{
					CharacterWidgetView widget;
					if (index < _availableCharacterWidgets.Count)
					{
						widget = _availableCharacterWidgets[index];
						widget.Unlock();
						widget.UpdateView(null);
					}
					else
					{
						// Locked entries carry no character model; the template is set separately,
						// and clicks go to the locked handler, which never offers the use button.
						widget = _characterWidgetViewController.Show(null, _availableCharactersLayout);
						widget.Unlock();
						_availableCharacterWidgets.Add(widget);
					}
					widget.DisableStatus();
						widget.SetRoom(null);
					widget.SetStaticModel(template);
					widget.SetClickCallback(OnLockedCharacterWidgetViewClick);
					widget.DisableLevelProgressWidget();
					widget.DisableNewWidget();
					widget.DeselectNow();
					widget.Enable();
					widget.RefreshItemReadyToImprove();
					widget.EnableInteractable();
					index++;
				}
			}
			// Surplus widgets from a longer earlier list go back to the controller, then that
			// range is dropped so the pool matches what is shown.
			for (int i = index; i < _availableCharacterWidgets.Count; i++)
			{
				CharacterWidgetView widget = _availableCharacterWidgets[i];
				_characterWidgetViewController.FreeView(widget);
			}
			int numWidgetsNotUsed = _availableCharacterWidgets.Count - index;
			if (numWidgetsNotUsed > 0)
			{
				_availableCharacterWidgets.RemoveRange(index, numWidgetsNotUsed);
			}

			if (_currentCharacterRole == CharacterStaticModel.ERole.Fighter)
			{
				Squad squad = _squadWarehouse.Find("1");
				// Squad members are left out of the fighter list, so they are added back into both
				// counts; 4 free fighters, 2 in the squad and 3 locked templates give 6/9.
				_foundCharactersLabel.text = (foundCharacters + squad.CharactersCount) + "/" + (index + squad.CharactersCount);
			}
			else
			{
				_foundCharactersLabel.text = foundCharacters + "/" + index;
			}
		}

		private void SetItemLevelUp(CharacterWidgetView characterWidget)
		{
		}

		public void OnOutAnimationFinish()
		{
			// Returns every list widget once the out animation ends; the next show rebuilds them
			// through the tab click.
			FreeAvailableCharacterWidgets();
		}

		private void FreeAvailableCharacterWidgets()
		{
			foreach (CharacterWidgetView widget in _availableCharacterWidgets)
			{
				_characterWidgetViewController.FreeView(widget);
			}
			_availableCharacterWidgets.Clear();
		}

		private void AddCharacterToSquad(Character character, int index)
		{
			// Marks squad "1" as modified at most once, then assigns the character at the slot
			// index.
			if (!_modifiedSquadIds.Contains("1"))
			{
				_modifiedSquadIds.Add("1");
			}
			Squad squad = _squadWarehouse.Find("1");
			squad.AssignCharacter(character, index);
		}

		// OnClick
		public void OnGetMoreFragmentsButtonClick()
		{
			_characterInfoWidget.Hide();
			Hide(false);
			uo.TransitionTo(UIController.EState.Shop);
		}

		public void OnCharacterUpgraded()
		{
			// Called by the info widget after an upgrade; both the list and the slots are redrawn
			// so they show the new state.
			RefreshAvailableCharacters();
			RefreshSquad();
		}

		private void OnAvailableCharacterWidgetViewClick(CharacterWidgetView widgetView)
		{
			// Only fighters can be placed in the squad, so only they get the use button.
			if (widgetView.Model.Role == CharacterStaticModel.ERole.Fighter)
			{
				SelectCharacterWidget(widgetView, true);
			}
			else
			{
				SelectCharacterWidget(widgetView, false);
			}
		}

		private void OnLockedCharacterWidgetViewClick(CharacterWidgetView widgetView)
		{
			SelectCharacterWidget(widgetView, false);
		}

		/// <summary>
		/// Moves the highlight to the clicked widget and opens the popup at its position. Upgrade
		/// is offered only for an owned character whose level is below its maximum and whose
		/// level-up item quantity meets the fragments required; for example, holding 10 against 10
		/// required at level 3 of 5 enables it.
		/// </summary>
		private void SelectCharacterWidget(CharacterWidgetView widgetView, bool shouldShowUseButton)
		{
			if (_selectCharacterWidgetView != null)
			{
				_selectCharacterWidgetView.Deselect();
			}
			_selectCharacterWidgetView = widgetView;
			_selectCharacterWidgetView.Select();
			_selectedCharacterWidget.Initialize();
			_selectedCharacterWidget.SetInfoCallback(OnInventoryButtonClick);
			_selectedCharacterWidget.SetPosition(widgetView.transform.position);
			_selectedCharacterWidget.SetCloseCallback(OnSelectedCharacterWidgetClose);
			_selectedCharacterWidget.Show();
			if (shouldShowUseButton)
			{
				_selectedCharacterWidget.EnableUseButton();
				_selectedCharacterWidget.SetUseCallback(OnUseButtonClick);
			}
			else
			{
				_selectedCharacterWidget.DisableUseButton();
			}
			if (_selectCharacterWidgetView.Model == null)
			{
				_selectedCharacterWidget.DisableUpgrade();
			}
			else
			{
				int qtd = _gameDynamicModel.GetItemQuantity(_selectCharacterWidgetView.Model.LevelUpItem);
				if (qtd >= _selectCharacterWidgetView.Model.FragmentsRequired && _selectCharacterWidgetView.Model.MaxLevel > _selectCharacterWidgetView.Model.Level)
				{
					_selectedCharacterWidget.EnableUpgrade(_selectCharacterWidgetView.Model.ResourcesTypeRequired, _selectCharacterWidgetView.Model.ResourcesRequired);
				}
				else
				{
					_selectedCharacterWidget.DisableUpgrade();
				}
			}
		}

		/// <summary>
		/// Enters placement mode. It hides the popup and the list and spawns a copy of the selected
		/// character under _usedCharacterTransform. Unlocked slots pulse while locked ones look
		/// disabled. The selection is cleared last, after its position has been read.
		/// </summary>
		public void OnUseButtonClick()
		{
			_selectedCharacterWidget.SetCloseCallback(null);
			_selectedCharacterWidget.Hide();
			_scrollRect.GetComponent<DoozyUI.UIElement>().Hide(false);

			_usedCharacterWidgetView = _characterWidgetViewController.Show(_selectCharacterWidgetView.Model, _usedCharacterTransform);
			_usedCharacterWidgetView.DisableStatus();
			_usedCharacterWidgetView.SetRoom(null);
			_usedCharacterWidgetView.SetClickCallback(OnUsedCharacterWidgetViewClick);
			_usedCharacterWidgetView.EnableLevelProgressWidget();
			_usedCharacterWidgetView.DisableNewWidget();
			_usedCharacterWidgetView.DeselectNow();
			_usedCharacterWidgetView.Enable();
			_usedCharacterWidgetView.EnableInteractable();

			Transform usedCharacterWidgetViewTransform = _usedCharacterWidgetView.transform;
			// The start is set in world space so the copy begins over the list widget; the local
			// tween then carries it to the centre.
			usedCharacterWidgetViewTransform.position = _selectCharacterWidgetView.transform.position;
			Tweener _moveTweener = usedCharacterWidgetViewTransform.DOLocalMove(_useCharacterPosition, USE_ANIMATION_DURATION).SetEase(Ease.InOutQuad);
			_moveTweener.Play();
			_useCharacterBackgroundObject.SetActive(true);

			for (int i = 0; i < _squadCharacterSlots.Length; i++)
			{
				SquadCharacterSlotWidget widget = _squadCharacterSlots[i];
				if (widget.IsUnlocked)
				{
					widget.ShowEnabled();
					widget.EnableLoopAnimation();
				}
				else
				{
					widget.ShowDisabled();
				}
			}
			if (_selectCharacterWidgetView != null)
			{
				_selectCharacterWidgetView.Deselect();
				_selectCharacterWidgetView = null;
			}
		}

		/// <summary>
		/// Leaves placement mode by freeing the copy and showing the list again. It returns early
		/// when no copy exists, so callers may invoke it whether or not placement is active.
		/// </summary>
		public void OnUseCharacterBackgroundClick()
		{
			if (_usedCharacterWidgetView == null)
			{
				return;
			}
			_useCharacterBackgroundObject.SetActive(false);
			_characterWidgetViewController.FreeView(_usedCharacterWidgetView);
			_usedCharacterWidgetView = null;
			_scrollRect.GetComponent<DoozyUI.UIElement>().Show(false);

			for (int i = 0; i < _squadCharacterSlots.Length; i++)
			{
				_squadCharacterSlots[i].ShowEnabled();
				_squadCharacterSlots[i].DisableLoopAnimation();
			}
		}

		private void OnUsedCharacterWidgetViewClick(CharacterWidgetView widgetView)
		{
			OnUseCharacterBackgroundClick();
		}

		/// <summary>
		/// In placement mode, a click puts the floating character into the clicked slot. Otherwise
		/// a filled slot opens the popup without the use button, and an empty one does nothing.
		/// </summary>
		private void OnSquadCharacterSlotWidgetClick(int index)
		{
			SquadCharacterSlotWidget widget = _squadCharacterSlots[index];
			if (widget == null)
			{
				Debug.LogError("Index " + index + " doesn't exist in _squadCharacterSlots!");
				return;
			}
			if (_usedCharacterWidgetView != null)
			{
				widget.SetCharacter(_usedCharacterWidgetView.Model);
				// The squad is updated before the list refresh, so the placed fighter drops out of
				// the available list.
				AddCharacterToSquad(widget.CharacterWidgetView.Model, index);
				RefreshAvailableCharacters();
				// The copy's position is read here, before OnUseCharacterBackgroundClick frees
				// that widget.
				StartCoroutine(WaitAndAnimate(widget, _usedCharacterWidgetView.transform.position));
				OnUseCharacterBackgroundClick();
			}
			else if (widget.CharacterWidgetView != null)
			{
				SelectCharacterWidget(widget.CharacterWidgetView, false);
			}
		}

		public void OnInventoryButtonClick()
		{
			// Requires a current selection, since it reads both its model and its template.
			ShowCharacterDetails(_selectCharacterWidgetView.Model, _selectCharacterWidgetView.StaticModel);
		}

		/// <summary>
		/// Swaps the squad panel for the info widget. Its callbacks let it open the shop or refresh
		/// this menu after an upgrade.
		/// </summary>
		public void ShowCharacterDetails(Character character, CharacterStaticModel characterTemplate)
		{
			_selectedCharacterWidget.SetCloseCallback(null);
			_selectedCharacterWidget.Hide();
			_squadWidgetElement.Hide(false);
			_characterInfoWidget.SetGetMoreFragmentsCallback(OnGetMoreFragmentsButtonClick);
			_characterInfoWidget.SetRefreshCharacterCallback(OnCharacterUpgraded);
			_characterInfoWidget.SetCharacter(character);
			_characterInfoWidget.SetCharacterStaticModel(characterTemplate);
			_characterInfoWidget.Show();
			if (_selectCharacterWidgetView != null)
			{
				_selectCharacterWidgetView.Deselect();
				_selectCharacterWidgetView = null;
			}
		}

		private void OnSelectedCharacterWidgetClose()
		{
			if (_selectCharacterWidgetView != null)
			{
				_selectCharacterWidgetView.Deselect();
				_selectCharacterWidgetView = null;
			}
		}

		public void OnFightersTabClick()
		{
			_fightersTabButton.Select();
			_workersTabButton.Deselect();
			_currentCharacterRole = CharacterStaticModel.ERole.Fighter;
			RefreshAvailableCharacters();
		}

		public void OnWorkersTabClick()
		{
			_fightersTabButton.Deselect();
			_workersTabButton.Select();
			_currentCharacterRole = CharacterStaticModel.ERole.Worker;
			RefreshAvailableCharacters();
		}

		public void OnCharacterInfoCloseButtonClick()
		{
			_characterInfoWidget.Hide();
			_squadWidgetElement.Show(false);
		}

		/// <summary>
		/// Closing steps back one level at a time: the info panel first, then placement mode. Edits
		/// are applied and the menu closed only from the plain screen.
		/// </summary>
		public override void OnCloseButtonClick()
		{
			if (_characterInfoWidget.isActiveAndEnabled)
			{
				OnCharacterInfoCloseButtonClick();
			}
			else if (_usedCharacterWidgetView != null)
			{
				OnUseCharacterBackgroundClick();
			}
			else
			{
				ApplyModifiedSquads();
				base.OnCloseButtonClick();
			}
		}

		/// <summary>
		/// Waits one frame, then lifts the slot's character view out to the temporary parent and
		/// places it where the floating copy was. It cancels that view's running tweens, resets its
		/// scale and flies it to the slot parent's position. On completion the view goes back under
		/// its slot parent, keeping its world position.
		/// </summary>
		private IEnumerator WaitAndAnimate(SquadCharacterSlotWidget slotWidget, Vector3 usedCharacterWidgetViewPosition)
		{
			yield return null;

			Transform slotCharacterWidgetTransform = slotWidget.CharacterWidgetView.transform;
			Transform slotCharacterWidgetParentTransform = slotCharacterWidgetTransform.parent;
			slotCharacterWidgetTransform.SetParent(_newSquadCharacterTransform);
			slotCharacterWidgetTransform.position = usedCharacterWidgetViewPosition;
			slotCharacterWidgetTransform.DOKill();
			slotCharacterWidgetTransform.localScale = Vector3.one;
			Tweener _moveTweener = slotCharacterWidgetTransform.DOMove(slotCharacterWidgetParentTransform.position, USE_ANIMATION_DURATION).SetEase(Ease.InOutQuad).OnComplete(() =>
			{
				slotCharacterWidgetTransform.SetParent(slotCharacterWidgetParentTransform, true);
			});
			_moveTweener.Play();
		}
	}
}
