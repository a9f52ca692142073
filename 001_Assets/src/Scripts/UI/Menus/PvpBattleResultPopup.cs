/*
 * Shows the end-of-battle screen for a PvP or tutorial fight and then sends the player back to the
 * city. ShowMenu reads the Battle from the container, sends the plunder request and fills the
 * labels and colours while every content group starts hidden. The in-animation then runs a chain
 * of callbacks: the dark fade, the paintings widening, a white flash and the staggered group
 * reveals. Its last step polls the plunder flag before it reveals the accept button.
 * OnPlunderSuccess is the only place that clears that flag and stores the gacha prizes, which
 * OnAcceptButtonClick opens before OnGachaMenuEnds enters the city scene.
 */
using System.Collections;
using System.Collections.Generic;
using zaltanix.calls;
using zaltanix.configurations;
using zaltanix.coreserver.calls.battle;
using zaltanix.coreserver.calls.gachas;
using zaltanix.corebase;
using zaltanix.corebase.calls;
using zaltanix.corebase.user;
using zaltanix.kernel;
using zaltanix.sound;
using zaltanix.ui;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Rooms;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Zombies.Calls.BattleService.Calls;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Requests.BattleService;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Systems.Gacha;
using Zaltanix.Zombies.UI.Menus.Gacha;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils.Data;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Zaltanix.Zombies.Utils;
namespace Zaltanix.Zombies.UI.Menus
{
	public class PvpBattleResultPopup : Menu
	{
		public TextMeshProUGUI resultLabel;

		public TextMeshProUGUI eliminatedTitle;

		[Header("Common Screen references")]
		public TextMeshProUGUI FameLabel;
		public TextMeshProUGUI PlunderedMaterialLabel;
		public Color VictoryColor;
		public Color DefeatColor;
		public Image LoadingIcon;

		[Header("Coloureable objects")]
		public Image LeftPaintingObj;
		public Image RightPaintingObj;
		public Button ContinueButton;
		public DesaturableImage CrateImage;

		[Header("Animation objects")]
		public Image DarkBackground;
		public Image WhiteForeground;
		public GameObject ContentGroup;
		public CanvasGroup MessageGroup;
		public CanvasGroup FameGroup;
		public CanvasGroup RewardsLabelGroup;
		public CanvasGroup CrateBgGroup;
		public CanvasGroup CrateGroup;
		public CanvasGroup MaterialBgGroup;
		public CanvasGroup MaterialGroup;
		public CanvasGroup AcceptButtonGroup;
		public GameObject SorryLabelObj;

		[Header("Particles")]
		public ParticleSystem CrateFx;
		public ParticleSystem MaterialFx;
		public ParticleSystem ScoreGlowWin;
		public ParticleSystem ScoreGlowLose;

		[Header("Animation Settings")]
		public float ScaleAnimFactor = 2f;
		public float TweenAnimDuration = 0.2f;
		public Ease FadeEaseType = DG.Tweening.Ease.OutCubic;
		public Ease ScaleEaseType = DG.Tweening.Ease.InOutBack;

		/// <summary>
		/// Full size of the paintings, captured in OnInAnimationStart before their width is
		/// collapsed to zero; OnDarkBackgroundFadeInComplete tweens both back to it.
		/// </summary>
		private Vector2 _paintablesSizeDelta;
		[Inject]
		private zaltanix.kernel.Kernel _kernel;
		[Inject]
		private BaseCampController _baseCampController;
		[Inject]
		private BattleSystem _battleSystem;
		[Inject(Id = "localplayer")]
		private UserModel _userModel;
		[Inject]
		private UserController _userController;
		[Inject]
		private DiContainer _zenject;
		[Inject]
		private BattleController _battleController;
		[Inject]
		private IWarehouse<RoomModel> _roomWarehouse;
		[Inject]
		private MenuProvider _menuProvider;
		[Inject]
		private IconManager _iconManager;
		[Inject]
		private IWarehouse<Arena> _arenasWarehouse;
		[Inject]
		private zaltanix.inapp.ISalesSystem _salesSystem;
		[Inject]
		private AudioSystem _audioSystem;
		[Inject(Id = "localplayer")]
		private GameDynamicModel _dynamicModel;
		[Inject]
		private GachaSystem _gachaSystem;

		private Battle _battle;

		private bool _isVictory;
		/// <summary>
		/// Material total of the warehouses flagged as plundered, counted on the client in
		/// ShowMenu; it drives the material label and whether MaterialFx plays.
		/// </summary>
		private int _plunderedAmount = 0;
		/// <summary>
		/// True from the end of ShowMenu until OnPlunderSuccess runs; WaitingForResponseRoutine
		/// polls it each frame to hold back the accept button.
		/// </summary>
		private bool _waitingForPlunderResponse;

		[Inject]
		private IAnalyticsProvider _analytics;

		/// <summary>
		/// Prizes from the plunder response. It is null until then, and OnAcceptButtonClick treats
		/// null and empty alike by going straight to the city.
		/// </summary>
		private List<GachaPrizesModel> _gachas = new List<GachaPrizesModel>();

		protected override void InitializeMenu()
		{
			CrateImage.Initialize();
		}

		protected override void CleanMenu()
		{
		}

		protected override void ShowMenu()
		{
			_battle = _zenject.Resolve<Battle>();

			// Clears prizes from any earlier battle, so accepting before the new response arrives
			// cannot open old ones.
			_gachas = null;

			// Must be set before ApplyPlunderedWarehouses, because that call sends it to the
			// server as the "true" or "false" result string.
			_isVictory = _battle.result.Value == Battle.BATTLE_RESULT.VICTORY;
			
			_plunderedAmount = 0;

			// The request goes out before the rest of the setup, and its callback may arrive while
			// the intro animation is still playing.
			ApplyPlunderedWarehouses();

			// Sums the amounts known locally, so the label does not wait for the server; for
			// example, two plundered warehouses holding 300 and 450 give 750.
			for (var i = 0; i < _battle.warehouses.Count; i++)
			{
				var battleWarehouse = _battle.warehouses[i];

				if (battleWarehouse.hasBeenPlundered)
				{
					_plunderedAmount += _battleController.GetWarehouseMaterialAmount(battleWarehouse.Id);
				}
			}

            PlunderedMaterialLabel.text = _plunderedAmount.ToDotSeparated("N0");

			// Both glows are enabled here; the in-animation later plays one and stops the other.
			ScoreGlowWin.gameObject.SetActive(true);
			ScoreGlowLose.gameObject.SetActive(true);
			
			Color mainColor;

			if (_isVictory)
			{
				eliminatedTitle.text = Language.Get("UI_BATTLE_RESULT_POPUP_ELIMINATED_TITLE", "UI");
				resultLabel.text = Language.Get("UI_BATTLE_RESULT_POPUP_VICTORY", "UI");
				
				if (_battle.isTutorial)
				{
					SendTutorialVictoryAnalytic();
				}
				else
				{
					SendPvPVictoryAnalytic();
				}
				

				// A positive gain gets a plus sign, and zero or negative values print as they are:
				// 15 gives "+15" and -3 gives "-3".
				var elo = _battle.eloOnVictory;
				FameLabel.text = (elo > 0 ? "+" : string.Empty) + elo;
				
				mainColor = VictoryColor;
				
				SorryLabelObj.SetActive(false);
				CrateImage.AsColored();
			}
			else
			{
				eliminatedTitle.text = Language.Get("UI_BATTLE_RESULT_POPUP_NOT_ELIMINATED_TITLE", "UI");
				resultLabel.text = Language.Get("UI_BATTLE_RESULT_POPUP_DEFEAT", "UI");
				
				if (_battle.isTutorial)
				{
					SendTutorialDefeatAnalytic();
				}
				else
				{
					SendPvPDefeatAnalytic();
				}
				
				// On defeat a positive value is shown as a loss, so 12 gives "-12", while 0 prints
				// "0".
				var elo = _battle.eloOnDefeat;
				FameLabel.text = (elo > 0 ? "-" : string.Empty) + elo;
				
				mainColor = DefeatColor;
				
				SorryLabelObj.SetActive(true);
				CrateImage.AsGreyscale();
			}
			
			//Wait for confirmation from server of the plundered warehouses
			LoadingIcon.gameObject.SetActive(true);
			// The icon is left active but faded out, so WaitingForResponseRoutine can fade it in
			// only if the response is still pending.
			LoadingIcon.DOFade(0f, 0.1f);

			LeftPaintingObj.color = mainColor;
			RightPaintingObj.color = mainColor;
			eliminatedTitle.color = mainColor;

			// Unity Color arithmetic works per channel, including alpha, so the pressed state adds
			// 0.25 to each colour channel of the main colour.
			var buttonColorBlock = new ColorBlock
			{
				normalColor = mainColor,
				disabledColor = mainColor - Color.grey,
				highlightedColor = mainColor,
				pressedColor = mainColor + Color.grey * 0.5f,
				colorMultiplier = 1f
			};

			// Stays hidden until OnPlunderSuccess enables it again.
			ContinueButton.gameObject.SetActive(false);
			ContinueButton.colors = buttonColorBlock;

			// Every animated group starts transparent; FadeAndScaleAnimation fades each one back
			// to full alpha in OnContentShow and WaitingForResponseRoutine.
			MessageGroup.alpha = 0;
			FameGroup.alpha = 0;
			RewardsLabelGroup.alpha = 0;
			CrateBgGroup.alpha = 0;
			CrateGroup.alpha = 0;
			MaterialBgGroup.alpha = 0;
			MaterialGroup.alpha = 0;
			AcceptButtonGroup.alpha = 0;

			ContentGroup.SetActive(false);

			_waitingForPlunderResponse = true;
		}

		protected override void HideMenu() {
			// The next ShowMenu resolves a fresh Battle from the container.
			_battle = null;
		}

		public void OnAcceptButtonClick() {
			// Prizes go through the gacha opening menu, whose finish action leads to the same city
			// transition as the branch with no prizes.
			if (_gachas != null && _gachas.Count > 0) {
				GachaOpeningMenu menu = _menuProvider.GetMenuNow<GachaOpeningMenu>("UI_GachaOpeningMenu");
				menu.Context = "Gameplay";
				menu.GachaId = "PvP";
				menu.Box = "pvp_box";
				menu.OnFinishAction = OnGachaMenuEnds;
				menu.Prizes = _gachaSystem.ConvertFromLegacy(_gachas.ToArray());
				menu.Initialize();
				menu.Show(false);
			} else {
				OnGachaMenuEnds();
			}

			ScoreGlowWin.gameObject.SetActive(false);
			ScoreGlowLose.gameObject.SetActive(false);
		}

		/// <summary>
		/// Collects the ids of the warehouses flagged as plundered and sends them with the battle
		/// result. Tutorial battles use the tutorial call with the tutorial progress, while the
		/// others pass the revenge combat log id. Both calls route the reply to OnPlunderSuccess.
		/// </summary>
		private void ApplyPlunderedWarehouses() {
			
			List<string> warehousesIds = new List<string>();
			for (int i = 0; i < _battle.warehouses.Count; i++)
			{
				if (_battle.warehouses[i].hasBeenPlundered)
				{
					warehousesIds.Add(_battle.warehouses[i].Id);
				}
			}

			string[] warehousesIdsArray = warehousesIds.ToArray();

			string battleResult = _isVictory ? "true" : "false";

			if (_battle.isTutorial)
			{
				_battleSystem.PlunderTutorialLevel(_battle.opponentId, warehousesIdsArray, battleResult, _battle.tutorialProgress, OnPlunderSuccess);
			}
			else
			{
				_battleSystem.Plunder(_battle.opponentId, warehousesIdsArray, battleResult, OnPlunderSuccess, _battle.revengeCombatLogID);
			}
		}

		/// <summary>
		/// Enables the continue button, keeps the prize list from the response and refreshes the
		/// arena and sales warehouses. Outside tutorials it also frees the rival's data, and it
		/// finally clears the waiting flag.
		/// </summary>
		private void OnPlunderSuccess(CallBattleEnd call)
		{
			ContinueButton.gameObject.SetActive(true);

			var materials = 0;

			if (call.battleResponse != null)
			{
				// Replaced only when the call carries a battle response; otherwise _gachas stays
				// null and accepting goes straight to the city.
				_gachas = call.battleResponse.gacha;
		        foreach (var gacha in _gachas)
		        {
		            if (gacha.json == "materials")
		            {
		                materials += gacha.value;
		            }
		        }
			}

			//refresh warehouses
			_arenasWarehouse.ResolveAllReferences();
			_salesSystem.RefreshWarehouses();

			//Free opponent's data for performance pourpose
			if(!_battle.isTutorial)
				_battleController.FreeRivalData();

			// Cleared last, so the polling coroutine only reveals the accept button after the
			// refreshes above have run.
			_waitingForPlunderResponse = false;
		}

		public void OnGachaMenuEnds()
		{
			// Leaving the battle always goes to the city scene, which is looked up by its numeric
			// id.
			var scene = _kernel.settings.GetSceneById((int) SceneId.CITY_SCENE);
			_kernel.EnterScene(scene);
		}

		public void OnInAnimationStart()
		{

			// Saves the full size, then collapses both paintings to zero width while keeping their
			// height, so they can grow back later.
			var startingSize = RightPaintingObj.rectTransform.sizeDelta;
			_paintablesSizeDelta = startingSize;
			startingSize.x = 0;

			RightPaintingObj.rectTransform.sizeDelta = startingSize;
			LeftPaintingObj.rectTransform.sizeDelta = startingSize;
			DarkBackground.color = new Color(0, 0, 0, 0);

			Sequence sequence = DOTween.Sequence();
			// A 2 second pause comes before the dark fade, and the fade's completion continues the
			// chain in OnDarkBackgroundFadeInComplete.
			sequence.AppendInterval(2f);
			sequence.AppendCallback(() => {
				
                
				DarkBackground.DOFade(1f, 0.5f).OnComplete(OnDarkBackgroundFadeInComplete);

				string sound = string.Empty;
				
				// Only the glow that matches the result plays, together with a win or lose jingle
				// on the SFX category.
				if (_isVictory)
				{
					ScoreGlowWin.Play();
					ScoreGlowLose.Stop();
                    sound = "zombies_jingle_win";
				}
				else
				{
					ScoreGlowWin.Stop();
					ScoreGlowLose.Play();
                    sound = "zombies_jingle_lose";
				}
				
				_audioSystem.Play(sound, AudioSystem.ECategory.SFX);
            });

			sequence.Play();
		}

		private void OnDarkBackgroundFadeInComplete()
		{

			//Tween the paintings
			RightPaintingObj.rectTransform.DOSizeDelta(_paintablesSizeDelta, TweenAnimDuration, false);
			// Only the left tween carries the completion callback; both tweens use
			// TweenAnimDuration, so they finish together.
			LeftPaintingObj.rectTransform.DOSizeDelta(_paintablesSizeDelta, TweenAnimDuration, false).OnComplete(OnPaintingsShowInComplete);
		}

		private void OnPaintingsShowInComplete()
		{
			Sequence sequence = DOTween.Sequence();
			// A short white flash: the content is switched on while the flash sits at 0.75 alpha,
			// and then the white fades out.
			sequence.Append(WhiteForeground.DOFade(0.75f, 0.1f));
			sequence.AppendInterval(0.1f);
			sequence.AppendCallback(() => OnContentShow());
			sequence.Append(WhiteForeground.DOFade(0, 0.1f));
			sequence.AppendInterval(0.1f);
			sequence.Play();
        }

		private void OnContentShow()
		{
			ContentGroup.SetActive(true);

			var sequence = DOTween.Sequence();

			// Groups are revealed in order on one sequence; labels and backgrounds use 0.75 of the
			// base duration, while the crate and material icons use the full duration.
			FadeAndScaleAnimation(sequence, MessageGroup, 0.75f);
			FadeAndScaleAnimation(sequence, FameGroup, 0.75f);
			FadeAndScaleAnimation(sequence, RewardsLabelGroup, 0.75f);
			FadeAndScaleAnimation(sequence, CrateBgGroup, 0.75f);

			ParticleSystem particle = null;

			// Crate particles play only on victory, when the crate is coloured; material particles
			// play only when something was plundered.
			if (_battle.result.Value == Battle.BATTLE_RESULT.VICTORY)
			{
				particle = CrateFx;
			}

			FadeAndScaleAnimation(sequence, CrateGroup, 1f, particle);
			FadeAndScaleAnimation(sequence, MaterialBgGroup, 0.75f);

			particle = null;

			if (_plunderedAmount > 0) {
				particle = MaterialFx;
			}

			FadeAndScaleAnimation(sequence, MaterialGroup, 1f, particle);

			// The reveal chain ends by handing over to the wait for the plunder response.
			sequence.OnComplete(OnWaitingForPlunderReponse);
			sequence.Play();
		}

		private void OnWaitingForPlunderReponse() {
			StartCoroutine(WaitingForResponseRoutine());
		}

		/// <summary>
		/// If the response has not arrived, this fades the loading icon in and remembers that it
		/// did; otherwise it reveals the accept button at once. Both paths first let that sequence
		/// finish and then wait each frame until the flag clears. Only the waiting path then fades
		/// the icon out while the button appears.
		/// </summary>
		private IEnumerator WaitingForResponseRoutine() {
			bool isWaiting = true;

			Sequence sequence = DOTween.Sequence();

			if (_waitingForPlunderResponse) {
				sequence.Append(LoadingIcon.DOFade(1f, TweenAnimDuration));
				sequence.AppendInterval(TweenAnimDuration);
			}
			else {
				FadeAndScaleAnimation(sequence, AcceptButtonGroup, 1f);
				
				isWaiting = false;
			}

			sequence.Play();

			while (sequence.IsActive() && sequence.IsPlaying())
				yield return null;

			while (_waitingForPlunderResponse)
				yield return null;

			if (isWaiting) {
				sequence = DOTween.Sequence();
				sequence.Append(LoadingIcon.DOFade(0f, TweenAnimDuration));
				FadeAndScaleAnimation(sequence, AcceptButtonGroup, 1f);
				sequence.Play();
			}
		}

		/// <summary>
		/// Scales the group up by ScaleAnimFactor at once, then joins a fade to full alpha and a
		/// scale back to its starting size onto the sequence. With TweenAnimDuration at 0.2 and a
		/// factor of 0.75, both tweens last 0.15 s and a 0.075 s interval follows. A particle, when
		/// one is given, is played by a callback appended after the tweens.
		/// </summary>
		private void FadeAndScaleAnimation(Sequence sequence, CanvasGroup group, float durationFactor, ParticleSystem particle = null)
		{
			//Set fading effect
			Vector2 originalScale = group.rectTransform().localScale;
			// The current scale becomes the resting target, so the group must be at its normal
			// scale when this is called.
			var targetScale = originalScale;
			originalScale *= ScaleAnimFactor;
			group.rectTransform().localScale = originalScale;
			var duration = durationFactor * TweenAnimDuration;

			sequence.Join(group.DOFade(1f, duration).SetEase(FadeEaseType));
			sequence.Join(group.rectTransform().DOScale(targetScale, duration).SetEase(ScaleEaseType));

			if (particle != null)
			{
				sequence.AppendCallback(() =>
				{
					particle.Play();
				});
			}

			sequence.AppendInterval(duration * 0.5f);
		}

		public void OnOutAnimationStart()
		{
		}
		
		/// <summary>
		/// Sends PVP_VICTORY twice: first tagged Balance and PVP, then again with the main
		/// character's level added as a tag, or 0 when there is no main character.
		/// </summary>
		public void SendPvPVictoryAnalytic()
		{
			var attributes = new Dictionary<string, string>();

			var tags = new List<string>();
			tags.Add("Balance");
			tags.Add("PVP");

			DesignEvent victoryEvent = new DesignEvent("PVP_VICTORY", attributes, tags);
			_analytics.SendEvent(victoryEvent);

			tags.Add((_dynamicModel.GetMainCharacter()?.level ?? 0).ToString());

			victoryEvent = new DesignEvent("PVP_VICTORY", attributes, tags);
			_analytics.SendEvent(victoryEvent);
		}

		/// <summary>
		/// Uses the same two-event pattern as the victory method, with PVP_DEFEAT.
		/// </summary>
		public void SendPvPDefeatAnalytic()
		{
			var attributes = new Dictionary<string, string>();

			var tags = new List<string>();
			tags.Add("Balance");
			tags.Add("PVP");

			DesignEvent victoryEvent = new DesignEvent("PVP_DEFEAT", attributes, tags);
			_analytics.SendEvent(victoryEvent);

			tags.Add((_dynamicModel.GetMainCharacter()?.level ?? 0).ToString());

			victoryEvent = new DesignEvent("PVP_DEFEAT", attributes, tags);
			_analytics.SendEvent(victoryEvent);
		}

		/// <summary>
		/// Tutorial results send a single event with a TUTORIAL tag and no level tag.
		/// </summary>
		public void SendTutorialVictoryAnalytic()
		{
			var attributes = new Dictionary<string, string>();

			var tags = new List<string>();
			tags.Add("Balance");
			tags.Add("PVP");
			tags.Add("TUTORIAL");

			DesignEvent victoryEvent = new DesignEvent("PVP_VICTORY", attributes, tags);
			_analytics.SendEvent(victoryEvent);
			
		}

		public void SendTutorialDefeatAnalytic()
		{
			var attributes = new Dictionary<string, string>();

			var tags = new List<string>();
			tags.Add("Balance");
			tags.Add("PVP");
			tags.Add("TUTORIAL");

			DesignEvent victoryEvent = new DesignEvent("PVP_DEFEAT", attributes, tags);
			_analytics.SendEvent(victoryEvent);
		}
	}
}
