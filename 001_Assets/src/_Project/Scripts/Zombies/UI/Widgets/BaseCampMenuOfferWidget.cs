/*
 * Shows one timed base-camp offer (a free builder, a free gacha, a daily quest or a video-ad
 * gacha) as a countdown label and a progress bar, and claims it through a server call when tapped.
 * InitializeWidget subscribes to the server's SecondElapsedEvent, so every server second runs
 * OnSecondElapsed, then Refresh, then RefreshData. These decide whether the widget is visible,
 * collapsed (partial) or hidden, restyle it as waiting or claimable, and update the timer. The
 * quest types keep the first quest of the configured group in _quest; after a refresh or a claim,
 * the group is rebuilt from server data and swapped into the warehouse. CleanWidget and OnDestroy
 * remove the subscription.
 */
using System;
using System.Collections.Generic;
using Zenject;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Model;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Systems.Gacha;
using Zaltanix.Zombies.Systems.Tutorial;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Menus.Gacha;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Assets.Zaltanix.Zombies.Calls.Sales;
using zaltanix.buildings;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.quests;
using zaltanix.coreserver.controllers;
using zaltanix.ui;
using zaltanix.video;

namespace Zaltanix.Zombies.UI.Widgets
{
	public class BaseCampMenuOfferWidget : Widget
	{
		/// <summary>
		/// Chooses which clock drives the timer in RefreshData and CheckClaimable, and which action
		/// OnClick takes on a claim.
		/// </summary>
		public enum EType
		{
			FREE_BUILDER,
			FREE_GACHA,
			DAILY_QUEST,
			FREE_VIDEO_GACHA
		}

		[Header("References")]
		[SerializeField] private TextMeshProUGUI _timeLeftLabel;
		[SerializeField] private Slider _progressBar;
		[SerializeField] private Animator _animator;
		[SerializeField] private Button _backgroundImage;
		[SerializeField] private LocalizedLabel _titleLabel;

		[Header("Parameters")]
		[SerializeField] private EType _type = EType.FREE_BUILDER;
		/// <summary>
		/// Delay in seconds after the user's tutorialFinishTime before the free builder becomes
		/// claimable; RefreshData also divides by it to get progress.
		/// </summary>
		[SerializeField] private int _offerDelay;
		/// <summary>
		/// When set, a widget that is not yet claimable collapses to the partial state once it has
		/// been shown for _hideTime seconds, or when it is tapped.
		/// </summary>
		[SerializeField] private bool _autoHide = false;
		[SerializeField] private float _hideTime;
		[SerializeField] private string _waitingKey;
		[SerializeField] private string _claimableKey;
		/// <summary>
		/// Title key that AsWaiting uses for a daily quest that is already completed and claimed
		/// and is counting down to its reset.
		/// </summary>
		[SerializeField] private string _waitingToEnableKey;
		/// <summary>
		/// Copied into the LayoutElement's preferred width and height at initialization.
		/// </summary>
		[SerializeField] private Vector2 _size;

		[Header("Quest Parameters")]
		[SerializeField] private string _questGroupId;

		[Header("Waiting Colors")]
		[SerializeField] private ColorBlock _waitingColors = new ColorBlock();

		[Header("Claimable Colors")]
		[SerializeField] private ColorBlock _claimableColors = new ColorBlock();

		[Inject(Id = "localplayer")] protected UserModel			_userModel			= null;
		[Inject] protected IMessageBus								_messageBus			= null;
		[Inject] protected BattleController							_battleController	= null;
		[Inject] protected MenuProvider								_menuProvider		= null;
		[Inject] protected Zaltanix.Assets.Zaltanix.Zombies.Calls.Sales.CallClaimFreeBuilder.Factory	_callClaimFreeBuilderFactory = null;
		[Inject] protected CallQuestsClaim.Factory					_callQuestsClaimFactory			= null;
		[Inject] protected CallQuestsRefresh.Factory				_callQuestsRefreshFactory		= null;
		[Inject] protected ServerTimeController						_serverTimeController			= null;
		[Inject] protected TutorialSystem							_tutorialSystem					= null;
		[Inject] protected IWarehouse<QuestGroup>					_questGroupsWarehouse			= null;
		[Inject] protected IWarehouse<Quest>						_questWarehouse					= null;

		[Inject(Id = "localplayer")] protected GameDynamicModel		_gameDynamicModel				= null;
		[Inject] protected GameStaticModel							_gameStaticModel				= null;

		[Inject] protected VideoAdSystem							_videoAdSystem					= null;

		[Inject] protected IAnalyticsProvider						_analyticsProvider				= null;
		[Inject] protected BuildingsController						_buildingsController			= null;
		[Inject] protected GachaSystem								_gachaSystem					= null;

		[Inject] protected AudioSystem 								_audioSystem					= null;

		[Inject] protected UIController								_uiController					= null;

		/// <summary>
		/// Taken from the warehouse by _questGroupId; the free builder type never loads it, so
		/// _quest stays null for that type.
		/// </summary>
		private QuestGroup											_questGroup						= null;
		private Quest												_quest							= null;
		/// <summary>
		/// With _partial, this gives three states: visible; partial, which reopens only when the
		/// offer is claimable; and hidden, which reopens as soon as the offer is available.
		/// </summary>
		private bool												_isVisible						= false;
		private bool												_partial						= false;

		/// <summary>
		/// Time.time at the last Show; Refresh compares it with _hideTime for the auto-hide.
		/// </summary>
		private float												_shownTime						= 0;

		/// <summary>
		/// Killed and recreated with a one-second interval on every Show and Hide.
		/// </summary>
		private Sequence											_visibilitySequence				= null;

		private LayoutElement										_layoutElement					= null;


		/// <summary>
		/// Subscribes first, then loads _quest for the quest types so RefreshData has a quest
		/// before the first tick, and starts hidden so the first tick decides whether to show.
		/// </summary>
		protected override void InitializeWidget()
		{
			this._messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(this.OnSecondElapsed);

			if(_type == EType.FREE_GACHA || _type == EType.DAILY_QUEST || _type == EType.FREE_VIDEO_GACHA){
				RefreshQuest();
			}

			_timeLeftLabel.text = "...";
			_progressBar.value = 0;
			_layoutElement = GetComponent<LayoutElement>();

			_visibilitySequence = DOTween.Sequence();

			_layoutElement.preferredWidth = _size.x;
			_layoutElement.preferredHeight = _size.y;

			_videoAdSystem.PreloadVideo(null);
			this.Hide();
		}

		/// <summary>
		/// Takes the first quest the group's enumeration yields. If the group is missing, ticks
		/// stop and the widget hides, so it stays hidden from then on.
		/// </summary>
		protected void RefreshQuest(){
			_questGroup = _questGroupsWarehouse.Find(_questGroupId);
			if(_questGroup == null){
				UnsubscribeToEvents();
				this.Hide();
				return;
			}
			IEnumerator<KeyValuePair<string, Quest>> enumerator = ((IEnumerable<KeyValuePair<string, Quest>>)_questGroup.Quests).GetEnumerator();
			if(enumerator == null){
				return;
			}
			enumerator.MoveNext();
			_quest = enumerator.Current.Value;
		}

		/// <summary>
		/// Asks the server for fresh quest data, builds a new QuestGroup from the static model and
		/// the returned dynamic group, replaces the warehouse entry, and reloads _quest. Any
		/// missing piece stops the ticks and hides the widget.
		/// </summary>
		protected void RefreshDailyQuest(){
			CallQuestsRefresh call = _callQuestsRefreshFactory.Create ();
			if (call == null) {
				if (_analyticsProvider != null) {
					_analyticsProvider.SendEvent (new ErrorEvent ("CallQuestRefreshFactoryError", ErrorEvent.ESeverity.HIGH, "call quest refresh factory doesn't create a call on Refresh Daily Quest method"));
				}
				return;
			}

			call.Call (
				delegate(CallBase reply) {
					if(call == null || call.dynamicData == null || _quest == null || _questGroupsWarehouse == null || _gameStaticModel == null){
						UnsubscribeToEvents();
						this.Hide();
						return;
					}
					QuestGroupDynamicModel questGroupDynamicModel = call.dynamicData.GetQuestGroup(_questGroupId);
					QuestDynamicModel questDynamicModel = call.dynamicData.GetQuest(_quest.Id);

					if(questGroupDynamicModel == null || questDynamicModel == null){
						UnsubscribeToEvents();
						this.Hide();
						return;
					}

					QuestGroupStaticModel staticModel = this._gameStaticModel.GetQuestGroup(_questGroupId);
					QuestGroup questGroup = new QuestGroup(staticModel,questGroupDynamicModel);

					// The old entry is unregistered first so the same id can be registered again
					// with the new group.
					this._questGroupsWarehouse.Unregister(_questGroupId);
					this._questGroupsWarehouse.RegisterAndResolve(_questGroupId,questGroup);
					RefreshQuest();
				},
				delegate(CallBase reply) {
					this.OnSyncError();
				}
			);
		}

		/// <summary>
		/// Works out the seconds left and the progress for each type. Example for the free builder:
		/// tutorialFinishTime 1000, _offerDelay 600 and time 1300 leave 300 seconds, so progress is
		/// 1 - 300/600 = 0.5.
		/// </summary>
		protected void RefreshData(int time){
			int timeToSpendInSeconds = 0;
			string readableTime = string.Empty;
			float progress = 0;
			switch(_type){
				case EType.FREE_BUILDER:
					timeToSpendInSeconds = Math.Max(0, this._userModel.tutorialFinishTime + _offerDelay - time);
					progress = 1 - (float)timeToSpendInSeconds/(float)_offerDelay;
					readableTime = timeToSpendInSeconds.ToReadableTime();
				break;
				case EType.FREE_GACHA:
				case EType.FREE_VIDEO_GACHA:
					timeToSpendInSeconds = Math.Max(0,_quest.StartTime + _quest.GetTargetValue(0) - time);
					progress = 1 - (float)timeToSpendInSeconds/(float)_quest.GetTargetValue(0);
					readableTime = timeToSpendInSeconds.ToReadableTime();
				break;
				case EType.DAILY_QUEST:
					// A claimed daily quest counts down ManagerParameter hours from its StartTime,
					// so "24" gives 86400 seconds; any other daily quest shows its own progress
					// text and value instead.
					if(_quest.IsCompleted && _quest.IsClaimed){
						int hours;
						int.TryParse(_questGroup.ManagerParameter, out hours);
						timeToSpendInSeconds = Math.Max(0, _quest.StartTime + hours * 60 * 60 - time);
						readableTime = timeToSpendInSeconds.ToReadableTime();
						progress = 1 - (float)timeToSpendInSeconds/(float)(hours * 60 * 60);
					}else{
						readableTime = _quest.GetVisualProgress(0);
						progress = _quest.GetProgress(0);
					}
				break;
			}

			_progressBar.value			= progress;
			_timeLeftLabel.text 		= readableTime;
		}

		/// <summary>
		/// Runs every tick whatever the state. A visible widget hides once it is unavailable;
		/// otherwise it is restyled, and it may auto-collapse. A partial widget reopens only when
		/// claimable. A hidden widget reopens when available. RefreshData always runs last.
		/// </summary>
		private void Refresh(int time){
			if(_isVisible){
				if(!CheckAvilability()){
					this.Hide();
				}else{
					if(CheckClaimable()){
						this.AsClaimable();
					}else{
						this.AsWaiting();
					}
					// Example: shown at Time.time 10 with _hideTime 5, a widget still not
					// claimable collapses on the first tick after 15.
					if(_autoHide && !CheckClaimable() && this._shownTime + _hideTime < Time.time){
						this.HidePartial();
					}
				}
			}else if(_partial){
				if(CheckClaimable()){
					this.Show();
				}
			}else if(CheckAvilability()){
				this.Show();
			}
			this.RefreshData(time);
		}

		protected override void CleanWidget(){
			this.UnsubscribeToEvents();
		}

		private void OnDestroy() 
		{
			this.UnsubscribeToEvents();
		}

		public void UnsubscribeToEvents()
		{
			this._messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(this.OnSecondElapsed);
		}

		/// <summary>
		/// The free builder stops being available once it has been claimed or once builder capacity
		/// reaches the length of the builder_guild template's per-level array. Every type that gets
		/// past this still needs the guided tutorial to be finished.
		/// </summary>
		protected bool CheckAvilability()
		{
			switch(_type)
			{
				case EType.FREE_BUILDER:
					int level = this._buildingsController.CalculateMaxCapacity ("builder");
					int maxLevel = this._buildingsController.GetTemplate ("builder_guild").max_per_main_building_level.Length;
					if(this._userModel.freeBuilderClaimed || level >= maxLevel)
					{
						// Moves the widget under the ui object's transform each time this check
						// fails.
						this.transform.SetParent(this.ui.transform);
						return false;
					}
				break;
			}
			return _tutorialSystem.IsTutorialGuidedFinished;
		}

		/// <summary>
		/// The timed types become claimable when the server timestamp reaches the end of their
		/// wait; the daily quest becomes claimable when it is completed and not yet claimed. All
		/// types must also pass CheckAvilability.
		/// </summary>
		protected bool CheckClaimable()
		{
			int time = 0;
			bool isQuestTimeComplete = false;
			switch(_type)
			{
				case EType.FREE_BUILDER:
					time = this._userModel.tutorialFinishTime + this._offerDelay;
					isQuestTimeComplete = this._serverTimeController.GetServerTimestamp() >= time;
				break;
				case EType.FREE_GACHA:
				case EType.FREE_VIDEO_GACHA:
					time = this._quest.GetTargetValue(0) + this._quest.StartTime;
					isQuestTimeComplete = this._serverTimeController.GetServerTimestamp() >= time;
				break;
				case EType.DAILY_QUEST:
					isQuestTimeComplete = _quest.IsCompleted && !_quest.IsClaimed;
				break;
			}
			return CheckAvilability() && isQuestTimeComplete;
		}

		/// <summary>
		/// When a claimed daily quest's cooldown has ended, a server refresh is requested before
		/// Refresh runs. The request is asynchronous, so it repeats every second until the reply
		/// replaces _quest with one that is not claimed.
		/// </summary>
		private void OnSecondElapsed(IMessageBusEvent eventData)
		{
			ServerTimeController.SecondElapsedEvent e = eventData as ServerTimeController.SecondElapsedEvent;
			if(_type == EType.DAILY_QUEST && _quest.IsClaimed && _quest.IsCompleted){
				int hours;
				int.TryParse(_questGroup.ManagerParameter, out hours);
				int timeToSpendInSeconds = Math.Max(0, _quest.StartTime + hours * 60 * 60 - e.Time);
				if(timeToSpendInSeconds <= 0){
					this.RefreshDailyQuest();
				}
			}
			this.Refresh(e.Time);
		}

		/// <summary>
		/// Shows the timer label again and uses the waiting colours; the daily-quest override must
		/// come before Localize.
		/// </summary>
		private void AsWaiting(){
			_titleLabel.key = _waitingKey;
			if(_type == EType.DAILY_QUEST && _quest.IsCompleted && _quest.IsClaimed){
				_titleLabel.key = _waitingToEnableKey;
			}
			_titleLabel.Localize();
			_timeLeftLabel.gameObject.SetActive(true);
			_backgroundImage.colors = _waitingColors;
		}

		/// <summary>
		/// Changes only the title and the colours; the timer label's active state is left as it is.
		/// </summary>
		private void AsClaimable(){
			_titleLabel.key = _claimableKey;
			_titleLabel.Localize();
			_backgroundImage.colors = _claimableColors;
		}

		/// <summary>
		/// Restarts the visibility sequence and records _shownTime so the auto-hide delay counts
		/// from this moment.
		/// </summary>
		public void Show(){
			_isVisible = true;
			this._animator.SetBool("IsVisible",_isVisible);
			if(_visibilitySequence.IsPlaying()){
				_visibilitySequence.Kill();
			}
			_visibilitySequence = DOTween.Sequence();
			_visibilitySequence.AppendInterval(1f);
			_shownTime = Time.time;
		}

		/// <summary>
		/// Clears both flags, so Refresh shows the widget again once it is available. The flags are
		/// cleared before the animator null check, so the state changes even when there is no
		/// animator.
		/// </summary>
		public void Hide(){
			_isVisible = false;
			_partial = false;
			if(_animator == null){
				return;
			}
			this._animator.SetBool("IsVisible",_isVisible);
			this._animator.SetBool("Partial", _partial);
			if(_visibilitySequence != null && _visibilitySequence.IsPlaying()){
				_visibilitySequence.Kill();
			}
			_visibilitySequence = DOTween.Sequence();
			_visibilitySequence.AppendInterval(1f);
		}

		/// <summary>
		/// The animator is updated only while it is active and enabled, but the flags change either
		/// way.
		/// </summary>
		public void HidePartial(){
			_isVisible = false;
			_partial = true;
			if(this._animator.isActiveAndEnabled){
				this._animator.SetBool("IsVisible",_isVisible);
				this._animator.SetBool("Partial", _partial);
			}
		}

		/// <summary>
		/// A tap on a widget that is not visible only shows it. A tap on a claimable widget runs
		/// the action for its type. Any other tap collapses the widget when auto-hide is on.
		/// </summary>
		public void OnClick(){
			if(!_isVisible){
				this.Show();
				return;
			}
			if(CheckClaimable())
			{
				switch(_type){
					case EType.FREE_BUILDER:
						DoFreeBuilderCall();
						break;
					case EType.FREE_GACHA:
					case EType.DAILY_QUEST:
						DoClaimQuestCall();
						break;
					case EType.FREE_VIDEO_GACHA:
						if(_videoAdSystem.IsVideoAvailable()){
							// Audio levels are changed through SetAllVolumes before the ad plays;
							// OnVideoFinished sets them back from the settings menu.
							_audioSystem.SetAllVolumes(0.0f, 1.0f);
							_videoAdSystem.ShowVideo("VIDEO CHEST", OnVideoFinished);
						}else{
							// When no video is available, the reward is claimed as if the video
							// had been watched.
							OnVideoFinished(true);
						}
						break;
				}
			}else
			{
				if(_autoHide){
					this.HidePartial();
				}
			}
		}

		/// <summary>
		/// Reapplies the effects and music volumes through the settings menu when it exists, then
		/// claims the quest on success or shows a one-button error popup on failure.
		/// </summary>
		private void OnVideoFinished(bool success)
		{
			SettingsMenu settings = _uiController.GetMenuAssociatedToState(UIController.EState.Settings) as SettingsMenu;
			if(settings != null)
			{
				settings.RefreshEffectsVolume(false);
				settings.RefreshMusicVolume(false);
			}

			if(success){
				DoClaimQuestCall();
			}else{
				ConfirmationPopup popup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");

				popup.Initialize();
				popup.SetLocalPosition(Vector3.zero);
				popup.SetAcceptCallback(null);
				popup.SetDescription(LocalizationSystem.Localize("UI_VIDEO_ERROR", LocalizationSystem.ECategory.UI));
				popup.SetAcceptText(LocalizationSystem.Localize("UI_ACCEPT", LocalizationSystem.ECategory.UI));
				popup.DisableCancelButton();
				popup.Show(false);
			}
		}

		/// <summary>
		/// Sends the current server timestamp with the claim; on success and on failure alike, the
		/// loading popup and the widget are hidden.
		/// </summary>
		protected void DoFreeBuilderCall(){
			LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
			loadingPopup.SetLocalPosition(Vector3.zero);
			loadingPopup.SetDescription(LocalizationSystem.Localize("UI_WAITING_SERVER", LocalizationSystem.ECategory.UI));
			loadingPopup.Initialize();
			loadingPopup.Show(false);
			CallClaimFreeBuilder call = _callClaimFreeBuilderFactory.Create();
			call.Time = this._serverTimeController.GetServerTimestamp();
			call.Call(
				delegate(CallBase reply) {
					loadingPopup.Hide(false);
					this.Hide();
				},
				delegate(CallBase reply) {
					loadingPopup.Hide(false);
					this.Hide();
					this.OnSyncError();
				}
			);
		}

		/// <summary>
		/// Claims _quest on the server. On success it sends analytics named after the type, opens
		/// the gacha menu when rewards came back, then rebuilds and re-registers the quest group as
		/// RefreshDailyQuest does, so the timers follow the new quest state. The loading popup is
		/// hidden on every path.
		/// </summary>
		protected void DoClaimQuestCall(){
			LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
			loadingPopup.SetLocalPosition(Vector3.zero);
			loadingPopup.SetDescription(LocalizationSystem.Localize("UI_WAITING_SERVER", LocalizationSystem.ECategory.UI));
			loadingPopup.Initialize();
			loadingPopup.Show(false);
			CallQuestsClaim call = _callQuestsClaimFactory.Create();
			call.QuestGroup = _questGroupId;
			call.QuestId = _quest.Id;
			call.Call(
				delegate(CallBase reply) {
					this.SendClaimSuccessAnalytics(_type.ToString());
					// The gacha opening menu gets a fixed context, gacha id and box, plus the
					// rewards converted from the legacy format.
					if(call.questGachaReward != null && call.questGachaReward.gacha.Count > 0)
					{
						GachaOpeningMenu openingMenu = _menuProvider.GetMenuNow<GachaOpeningMenu>("UI_GachaOpeningMenu");
						openingMenu.Context = "Gacha";
						openingMenu.GachaId = "Free";
						openingMenu.Box = "pvp_box";
						openingMenu.OnFinishAction = OnGachaMenuEnds;
						openingMenu.Prizes = _gachaSystem.ConvertFromLegacy(call.questGachaReward.gacha.ToArray());
						openingMenu.Initialize();
						openingMenu.Show(false);
					}
					QuestGroupDynamicModel questGroupDynamicModel = call.dynamicData.GetQuestGroup(_questGroupId);
					if(questGroupDynamicModel == null){
						loadingPopup.Hide(false);
						UnsubscribeToEvents();
						this.Hide();
						return;
					}

					QuestGroupStaticModel staticModel = this._gameStaticModel.GetQuestGroup(_questGroupId);
					QuestGroup questGroup = new QuestGroup(staticModel,questGroupDynamicModel);

					this._questGroupsWarehouse.Unregister(_questGroupId);
					this._questGroupsWarehouse.RegisterAndResolve(_questGroupId,questGroup);
					RefreshQuest();
					
					loadingPopup.Hide(false);
					this.Hide();
				},
				delegate(CallBase reply) {
					loadingPopup.Hide(false);
					this.Hide();
					this.OnSyncError();
				}
			);
		}

		/// <summary>
		/// Has no body; it is passed as the gacha menu's finish action.
		/// </summary>
		protected void OnGachaMenuEnds()
		{
		}

		/// <summary>
		/// Has no body; it is called from every failure callback of the server calls.
		/// </summary>
		protected void OnSyncError(){
		}

		/// <summary>
		/// Sends a design event named by the given string, with empty data and the single tag
		/// Gacha.
		/// </summary>
		private void SendClaimSuccessAnalytics(string gachaId)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();

			string[]      tags  = {
				"Gacha"
			};
			DesignEvent   eventt     = new DesignEvent(gachaId, data, tags);
			this._analyticsProvider.SendEvent(eventt);
		}

	}
}
