/*
 * Keeps the music and sound-effect switches in PlayerPrefsX under MUSIC_ENABLED and
 * EFFECTS_ENABLED, both defaulting to on, and mirrors them into AudioSystem volumes and the toggle
 * buttons. InitializeMenu applies the saved values instantly and fills the social description and
 * icons using the ANDROID suffix. ShowMenu initializes the social button, snapshots the scene and
 * stops main-camera rendering; HideMenu restores rendering and cleans the social button.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Authentication;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Widgets.Buttons;
using Zenject;
using zaltanix.coreserver.calls;
using zaltanix.corebase.user;
using zaltanix.ui;
using TMPro;
using zaltanix.corebase;
using zaltanix.kernel;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Utils.Data;
using System;

namespace Zaltanix.Zombies.UI.Menus
{
	public class SettingsMenu : Menu
	{
		[Inject]
		private AudioSystem _audioSystem;

		[Inject]
		private CallFactory _callFactory;

		[Inject]
		private IAuthenticationSystem _authenticationWrapper;

		[Inject(Id = "localplayer")]
		private UserModel _userModel;

		private UserModel _linkedUserModel;

		[HideInInspector]
		public MainMenu mainMenu;

		[Inject]
		private MenuProvider _menuProvider;

		[Inject]
		private RestartManager _restartManager;

		[Inject]
		private IGameStaticModel _gameData;

		[Inject]
		private IconManager _iconManager;

		[Inject]
		private SnapshotCamera _snapshotCamera;

		[Inject(Id = "mainCamera")]
		private CameraBoxedZoom _mainCamera;

		[SerializeField]
		private SocialButton _socialButton;

		[SerializeField]
		private ToggleButton _musicToggle;

		[SerializeField]
		private ToggleButton _effectsToggle;

		[SerializeField]
		private TextMeshProUGUI _descText;

		[SerializeField]
		private Image _socialNetWorkIcon;

		[SerializeField]
		private Image _socialNetworkButtonIcon;

		protected override void CleanMenu()
		{
		}

		protected override void HideMenu()
		{
			_mainCamera.EnableRendering();
			_socialButton.Clean();
		}

		protected override void InitializeMenu()
		{
			SetMusicEnabled(IsMusicEnabled(), true);
			SetEffectsEnabled(AreEffectsEnabled(), true);
			string val = "ANDROID";
			val = "ANDROID";
			// The keys are built as UI_CONNECT_DESC_ANDROID and SOCIAL_ANDROID.
			_descText.text = LocalizationSystem.Localize("UI_CONNECT_DESC_" + val, LocalizationSystem.ECategory.UI);
			_socialNetWorkIcon.sprite = _iconManager.Get("SOCIAL_" + val);
			_socialNetworkButtonIcon.sprite = _iconManager.Get("SOCIAL_" + val);
		}

		protected override void ShowMenu()
		{
			Debug.Log((object)("Social network count data = " + _userModel.social_network_data.Keys.Count));
			foreach (UserModel.SocialNetworkData value in _userModel.social_network_data.Values)
			{
				Debug.Log((object)("Social network value data id = " + value.id + " network = " + value.social_network));
			}
			_socialButton.Initialize();
			_snapshotCamera.TakeSnapshot();
			_mainCamera.DisableRendering();
		}

		public void OnMusicButton()
		{
			SetMusicEnabled(!IsMusicEnabled());
		}

		public void OnEffectsButton()
		{
			SetEffectsEnabled(!AreEffectsEnabled());
		}

		/// <summary>
		/// Static, so the saved setting can be read without a menu instance.
		/// </summary>
		public static bool IsMusicEnabled()
		{
			return PlayerPrefsX.GetBool("MUSIC_ENABLED", true);
		}

		public static bool AreEffectsEnabled()
		{
			return PlayerPrefsX.GetBool("EFFECTS_ENABLED", true);
		}

		/// <summary>
		/// Both music categories get volume 1 when enabled and 0 when disabled, with a third
		/// argument of 0 if instant and 1 otherwise. Example: music on, not instant, gives
		/// SetVolume(BGM_EVENTS, 1, 1) and SetVolume(BGM, 1, 1).
		/// </summary>
		public void RefreshMusicVolume(bool instantly)
		{
			int v = IsMusicEnabled() ? 1 : 0;
			int num = instantly ? 0 : 1;
			_audioSystem.SetVolume(AudioSystem.ECategory.BGM_EVENTS, (float)v, (float)num);
			_audioSystem.SetVolume(AudioSystem.ECategory.BGM, (float)v, (float)num);
		}

		/// <summary>
		/// Same rule as RefreshMusicVolume, applied to the two effects categories.
		/// </summary>
		public void RefreshEffectsVolume(bool instantly)
		{
			int v = AreEffectsEnabled() ? 1 : 0;
			int num = instantly ? 0 : 1;
			_audioSystem.SetVolume(AudioSystem.ECategory.EFFECTS_EVENTS, (float)v, (float)num);
			_audioSystem.SetVolume(AudioSystem.ECategory.EFFECTS, (float)v, (float)num);
		}

		private void SetMusicEnabled(bool enabled, bool instant = false)
		{
			// The preference is saved before the volume refresh, which reads it back; reversing
			// the order would apply the old value.
			PlayerPrefsX.SetBool("MUSIC_ENABLED", enabled);
			RefreshMusicVolume(instant);
			_musicToggle.SetActive(enabled);
		}

		private void SetEffectsEnabled(bool enabled, bool instant = false)
		{
			// Same order as SetMusicEnabled: save, apply the volume, then update the toggle.
			PlayerPrefsX.SetBool("EFFECTS_ENABLED", enabled);
			RefreshEffectsVolume(instant);
			_effectsToggle.SetActive(enabled);
		}
	}
}
