/*
 * Drives the in-battle overlay for one horde event level. ShowMenu resets the score, timer and
 * boss bar and slides the level title in and out, and only when that exit tween ends does
 * StartWave place the squad skill UI, subscribe to score changes and start the level. Message-bus
 * handlers ignore events for any model other than the one picked in InitializeMenu. They refresh
 * the level and wave labels, bind the boss health bar on boss waves, and update the elapsed-time
 * label each second between level start and finish. When the level finishes, the result goes to
 * the event system and the menu hands over to the end menu, after a delay on victory.
 */
namespace Zaltanix.Zombies.UI.Menus.HordeEvent {
    using Zaltanix.Core.Game;
    using Zaltanix.Core.Game.Audio;
    using Zaltanix.Core.Game.Base.Warehouses;
    using Zaltanix.Core.Game.Utils.ExtensionMethods;
    using Zaltanix.Messaging;
    using Zaltanix.Zombies.Controllers.Events;
    using Zaltanix.Zombies.Model.HordeEvent;
    using Zaltanix.Zombies.Systems.HordeEvent;
    using Zaltanix.Zombies.Utils;
    using Zaltanix.Zombies.Utils.Localization;
    using Zaltanix.Zombies.Views.Characters;
    using Zaltanix.Zombies.Views.Squads;
    using DG.Tweening;
    using DG.Tweening.Core;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;
    using System;

    public class HordeEventGameplayMenu : Menu {

        #region Files

        [SerializeField]
        FormattedLocalizedLabel _titleLevelLabel;

        [SerializeField]
        RectTransform _titleLevelLabelTransform;

        [SerializeField]
        Transform _moveSquadContainer;

        [SerializeField]
        Transform _skillsContainer;

        [SerializeField]
        Transform _closeButton;

        [Header("Labels")]
        [SerializeField]
        Transform _labelsContainer;

        [SerializeField]
        FormattedLocalizedLabel _levelLabel;

        [SerializeField]
        FormattedLocalizedLabel _waveLabel;

        [SerializeField]
        TextMeshProUGUI _timeLabel;

        [SerializeField]
        TextMeshProUGUI _scoreLabel;

        [SerializeField]
        GameObject _bonusDamageLabel;

        [Header("Boss")]
        [SerializeField]
        Widgets.HealthBar _bossHealthBar;

        #endregion

        #region Inject

        [Inject]
        zaltanix.kernel.Kernel _kernel;

        [Inject]
        HordeEventController _hordeEventController;

        [Inject]
        HordeEventSystem _hordeEventSystem;

        [Inject]
        IMessageBus _messageBus;

        [Inject]
        zaltanix.ui.MenuProvider _menuProvider;

        [Inject(Id = "localplayer")]
        Model.User.UserModel _userModel;

        #endregion

        #region Data

        SquadView _moveSquadButton;
        /// <summary>
        /// Set in InitializeMenu from the first available event; every message handler compares
        /// incoming models against it with != and ignores the rest.
        /// </summary>
        HordeEventModel _eventModel;

        /// <summary>
        /// Value the score tween is currently showing; it can trail the controller score by up to
        /// 0.5 s and is where the next tween starts.
        /// </summary>
        int _levelScore;

        IDisposable _levelScoreSubscription;

        Tweener _scoreTween;

        /// <summary>
        /// Becomes true only once StartWave has run, so the close button does nothing while the
        /// title animation is still playing.
        /// </summary>
        bool _isWaveStarted;

        #endregion

        #region Behaviour

        protected override void ShowMenu() {
            RefreshLabels(_eventModel);
            AnimateEnterLabel();

            _bonusDamageLabel.SetActive(_eventModel.IsConsumableBonusDamageActivated());

            _scoreLabel.text = "0";
            // The controller score, the tween value and the label all start at zero, so the first
            // score tween counts up from 0.
            _hordeEventController.LevelScore.Value = 0;
            _levelScore = 0;
            // The close button stays invisible at scale zero until StartWave scales it back to 1.
            _closeButton.localScale = Vector3.zero;

            _timeLabel.text = "0s";

            _bossHealthBar.gameObject.SetActive(false);

            _isWaveStarted = false;

            if(_scoreTween != null) {
                _scoreTween.Complete();
            }
        }

        protected override void HideMenu() {
            // Removes the move-squad skill, squad and skill UI that StartWave asked the controller
            // to show in this menu's containers.
            _hordeEventController.HideMoveSquadSkill();
            _hordeEventController.HideSquad();
            _hordeEventController.HideSquadSkills();
        }

        protected override void InitializeMenu() {
            // Keeps only the first model the enumeration yields; later ones hit the continue. With
            // no available events it stays null and StartWave and OnSecondElapsedEvent return
            // early.
            _eventModel = null;
            foreach(var evt in _hordeEventSystem.AvailableEvents) {
                if(_eventModel != null) {
                    continue;
                }

                _eventModel = evt;
            }

            _bossHealthBar.gameObject.SetActive(false);
        }

        protected override void CleanMenu() {

        }

        protected override void SubscribeInternal() {
            _messageBus.Subscribe<HordeEventLevelStartedEvent>(OnLevelStarted);
            _messageBus.Subscribe<HordeEventLevelFinishedEvent>(OnLevelFinished);
            _messageBus.Subscribe<HordeEventWaveStartedEvent>(OnWaveStarted);
            _messageBus.Subscribe<HordeEventWaveFinishedEvent>(OnWaveFinished);
        }

        protected override void UnsubscribeInternal() {
            _messageBus.UnSubscribe<HordeEventLevelStartedEvent>(OnLevelStarted);
            _messageBus.UnSubscribe<HordeEventLevelFinishedEvent>(OnLevelFinished);
            _messageBus.UnSubscribe<HordeEventWaveStartedEvent>(OnWaveStarted);
            _messageBus.UnSubscribe<HordeEventWaveFinishedEvent>(OnWaveFinished);
        }

        void RefreshLabels(HordeEventModel eventModel) {
            // Clamps the level index to the last entry, e.g. CurrentLevel 5 with 5 levels becomes
            // 4, and the labels show it 1-based as 5.
            int currentLevel = (eventModel.CurrentLevel < eventModel.Levels.Count) ? eventModel.CurrentLevel : (eventModel.Levels.Count - 1);

            // While a level is playing, the level, wave and score labels are shown; otherwise only
            // the title label that AnimateEnterLabel slides across.
            if(_hordeEventController.IsPlayingLevel) {
                _labelsContainer.gameObject.SetActive(true);
                _titleLevelLabelTransform.gameObject.SetActive(false);

                _levelLabel.Localize(currentLevel + 1);
                // The controller's wave index is 0-based, so the first of 3 waves is passed as 1
                // and 3.
                _waveLabel.Localize(_hordeEventController.CurrentWave + 1, _hordeEventController.WaveCount);
                _scoreLabel.text = _hordeEventController.LevelScore.Value.ToDotSeparated();
            } else {
                _labelsContainer.gameObject.SetActive(false);
                _titleLevelLabelTransform.gameObject.SetActive(true);

                _titleLevelLabel.Localize(currentLevel + 1);
            }
        }

        void RefreshTime(HordeEventModel eventModel) {
            // Called once per second through OnSecondElapsedEvent; it writes nothing when no level
            // is being played.
            if(_hordeEventController.IsPlayingLevel) {
                _timeLabel.text = _hordeEventController.LevelTimeElapsed.ToReadableTime();
            }
        }

        #endregion

        #region Tween

        void AnimateEnterLabel() {
            // Starts the title off to the left; the sequence scales it to 1 for 0.4 s, slides it
            // to x 0 with overshoot in 0.35 s, then holds for 1.55 s because scale is already 1,
            // about 2.3 s in all.
            _titleLevelLabelTransform.anchoredPosition = new Vector2(-1000, 0);

            Sequence sequence = DOTween.Sequence();

            sequence.Append(_titleLevelLabelTransform.DOScale(1, 0.4f));
            sequence.Append(_titleLevelLabelTransform.DOLocalMoveX(0, 0.35f).SetEase(Ease.OutBack));
            sequence.Append(_titleLevelLabelTransform.DOScale(1, 1.55f));
            sequence.Play().OnComplete(AnimateExitLabel);
        }

        void AnimateExitLabel() {
            // The exit slide ends by calling StartWave, so the level starts only after the whole
            // title animation, about 2.65 s after ShowMenu.
            _titleLevelLabelTransform.DOLocalMoveX(1000, 0.35f).SetEase(Ease.InOutBack).OnComplete(StartWave);
        }

        #endregion

        #region Callback 

        public override void OnCloseButtonClick() {
            // Before the wave starts the click is ignored; afterwards only the popup's accept
            // button surrenders, through ExitBattle.
            if(!_isWaveStarted) {
                return;
            }

            ConfirmationPopup popup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
            popup.Initialize();
            popup.SetLocalPosition(Vector3.zero);
            popup.SetAcceptCallback(ExitBattle);
            popup.SetCancelCallback(null);
            popup.SetDescription(Language.Get("UI_SURRENDER_CONFIRMATION_POPUP", "UI"));
            popup.SetAcceptText(Language.Get("UI_ACCEPT", "UI"));
            popup.SetCancelText(Language.Get("UI_CANCEL", "UI"));
            popup.EnableCancelButton();
            popup.Show(false);
        }

        public void ExitBattle() {
            _hordeEventController.FinishLevel(false);
        }

        void StartWave() {
            if(_eventModel == null) {
                return;
            }

            int currentLevel = (_eventModel.CurrentLevel < _eventModel.Levels.Count) ? _eventModel.CurrentLevel : (_eventModel.Levels.Count - 1);

            _hordeEventController.ScoreNumbersTarget = _scoreLabel.transform;

            // Disposing the previous subscription first keeps a replayed level from feeding
            // OnScoreChanged twice.
            if(_levelScoreSubscription != null) {
                _levelScoreSubscription.Dispose();
            }
            _levelScoreSubscription = _hordeEventController.SubscribeToLevelScore(OnScoreChanged);

            _hordeEventController.ShowMoveSquadSkill(_hordeEventController.Squad, _moveSquadContainer);
            _hordeEventController.ShowSquadSkills(_hordeEventController.Squad, _skillsContainer);
            // The score subscription and skill UI are set up before StartLevel so score changes
            // from the level's start reach the label.
            _hordeEventController.StartLevel(_eventModel, currentLevel);

            _closeButton.DOScale(1, 0.2f);

            _isWaveStarted = true;
        }

        void OnScoreChanged(int score) {
            // A score of zero is written directly, with no sound or tween.
            if(score == 0) {
                _scoreLabel.text = score.ToDotSeparated();
                return;
            }
            
            un.Play("sfx_coin_double1");

            // Completing a running tween jumps _levelScore to its old target, so the new 0.5 s
            // tween counts on from there, e.g. targets 120 then 200 show 120 at once and then
            // count to 200.
            if(_scoreTween != null) {
                _scoreTween.Complete();
            }

            _scoreTween = DOTween.To(() => _levelScore, x => {
                _levelScore = x;
                _scoreLabel.text = _levelScore.ToDotSeparated();
            }, score, 0.5f);
        }

        #endregion

        #region Messages

        void OnLevelStarted(IMessageBusEvent eventData) {
            var evt = eventData as HordeEventLevelStartedEvent;
            if(evt == null) {
                return;
            }

            // Also starts the once-per-second time updates, which OnLevelFinished removes again.
            if(evt.EventModel != _eventModel) {
                return;
            }

            _messageBus.Subscribe<zaltanix.coreserver.controllers.ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
            un.Play("event_combat_music", AudioSystem.ECategory.MUSIC, 1f, AudioSystem.EPlayMode.ONCE, AudioSystem.EPriority.BACKGROUND_MUSIC);
            RefreshLabels(evt.EventModel);
        }

        void OnLevelFinished(IMessageBusEvent eventData) {
            var evt = eventData as HordeEventLevelFinishedEvent;
            if(evt == null) {
                return;
            }

            if(evt.EventModel != _eventModel) {
                return;
            }

            // On victory the end menu waits 1.5 s, on defeat it appears at once; in both cases the
            // result is sent straight away, before any delayed menu.
            Sequence sequence = DOTween.Sequence();
            if(evt.IsVictory) {
                sequence.AppendInterval(1.5f);
                sequence.AppendCallback(() => {
                    ShowEndMenu(evt.Level);
                });
                sequence.Play();
            } else {
                ShowEndMenu(evt.Level);
            }

            SendEndGameEvent(evt);

            _messageBus.UnSubscribe<zaltanix.coreserver.controllers.ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
        }

        void SendEndGameEvent(HordeEventLevelFinishedEvent levelFinishedEvent) {
            HordeEventModel model = _eventModel;
            // Uses the same last-level clamp as RefreshLabels to pick the level reported in the
            // result.
            HordeEventLevelModel level = _eventModel.Levels[(_eventModel.CurrentLevel < _eventModel.Levels.Count) ? _eventModel.CurrentLevel : (_eventModel.Levels.Count - 1)];

            HordeEventGameplayResultModel resultModel = new HordeEventGameplayResultModel(model, level, levelFinishedEvent.Score, levelFinishedEvent.IsVictory);
            // Success does nothing; an InvalidScore reply with a non-negative server score
            // overwrites the local event score with the server's value.
            _hordeEventSystem.FinishGameplay(_eventModel, resultModel, () => {}, (reply, serverScore) => {
                if(reply == EHordeEventError.InvalidScore && serverScore >= 0) {
                    _eventModel.Data.score = serverScore;
                }
            });
        }

        void ShowEndMenu(int level) {
            // Disposes the score subscription and hides this menu before the level result is
            // stored and the UI moves to the end-menu state.
            _levelScoreSubscription.Dispose();

            Hide(false);

            // Stores the controller's final score on the level index carried by the finish event.
            _eventModel.Levels[level].Score = _hordeEventController.CalculateFinalScore();

            uo.BindModelToState(_eventModel, UIController.EState.HordeEventEndMenu);
            uo.TransitionTo(UIController.EState.HordeEventEndMenu);

            un.Stop(AudioSystem.ECategory.MUSIC);
            un.Play("event_finish_music", AudioSystem.ECategory.MUSIC, 1f, AudioSystem.EPlayMode.ONCE, AudioSystem.EPriority.BACKGROUND_MUSIC);
        }

        void OnWaveStarted(IMessageBusEvent eventData) {
            var evt = eventData as HordeEventWaveStartedEvent;
            if(evt == null) {
                return;
            }

            if(evt.EventModel != _eventModel) {
                return;
            }

            RefreshLabels(evt.EventModel);

            // Looks up the wave using the level and wave indices carried by the event.
            HordeEventWaveModel waveModel = _eventModel.Levels[evt.Level].Waves[evt.Wave];

            if(waveModel.HasBoss) {
                // The boss is taken as the last entry in EnemiesViews, and the health bar follows
                // that view's model.
                var bossView = evt.EnemiesViews[evt.EnemiesViews.Length - 1];

                _bossHealthBar.gameObject.SetActive(true);
                _bossHealthBar.Initialize();
                _bossHealthBar.BindTo(bossView.Model);

                un.Stop(AudioSystem.ECategory.MUSIC);  
                un.Play("event_boss_combat_music", AudioSystem.ECategory.MUSIC, 1f, AudioSystem.EPlayMode.ONCE, AudioSystem.EPriority.BACKGROUND_MUSIC); 
            } else {
                // Non-boss waves hide the bar so it does not stay visible from an earlier boss
                // wave.
                _bossHealthBar.gameObject.SetActive(false);
            }
        }

        void OnWaveFinished(IMessageBusEvent eventData) {
            var evt = eventData as HordeEventWaveFinishedEvent;
            if(evt == null) {
                return;
            }

            if(evt.EventModel != _eventModel) {
                return;
            }

            RefreshLabels(evt.EventModel);
        }


        /// <summary>
        /// Receives the server time controller's per-second event, subscribed only between level
        /// start and finish.
        /// </summary>
        void OnSecondElapsedEvent(IMessageBusEvent eventData) {
            if(_eventModel == null) {
                return;
            }

            RefreshTime(_eventModel);
        }

        #endregion

    }

}
