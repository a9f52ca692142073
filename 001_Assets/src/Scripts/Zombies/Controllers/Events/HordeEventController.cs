/*
 * Runs one level of the horde event. StartLevel records the chosen level, spawns the first wave
 * through HordeEventEnemySpawner and starts listening to the server clock's per-second events. On
 * each tick, OnSecondElapsed checks whether the wave timed out or all tracked enemies died, then
 * starts the next wave or ends the level, and it ends the level as a loss if no squad member is
 * alive. Enemy deaths arrive on each enemy's own health bus; the handler removes the enemy, awards
 * its experience as score through a pooled flying number, and announces bosses. Initialize must
 * run before any level and ShowSquad before StartLevel, since LevelScore and Squad are used there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zaltanix.corebase;
using zaltanix.kernel;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Scenes;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Calls.HordeEvent;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Skills;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Controllers.UI;
using Zaltanix.Zombies.Enums;
using Zaltanix.Zombies.Gameplay.AreaOfEffect;
using Zaltanix.Zombies.Gameplay.Consumables;
using Zaltanix.Zombies.Gameplay.HordeEvent;
using Zaltanix.Zombies.Gameplay.Runes;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Model.HordeEvent.Events;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.Model.Stages;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.Utils.Behaviours;
using static Zaltanix.Zombies.Utils.Behaviours.Health;
using Zaltanix.Zombies.Views.BaseCamps;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Skills;
using Zaltanix.Zombies.Warehouses;
using UnityEngine;
using UniRx;
using Zenject;
using IInitializable = Zenject.IInitializable;

namespace Zaltanix.Zombies.Controllers.Events
{
    public class HordeEventController : MonoBehaviour, IInitializable, IEventSubscriber, IDisposable
    {
        [SerializeField] private HordeEventEnvironment _environment;
        
        [Inject] private zaltanix.kernel.Kernel _kernel;
        [Inject] private IMessageBus _messageBus;
        [Inject] private ServerTimeController _timeController;
        [Inject] private HordeEventSystem _hordeEventSystem;

        [Inject] private SquadController _squadController;
        [Inject] private CharactersController _charactersController;
        [Inject] private HordeEventEnemySpawner _enemiesSpawner;
        [Inject(Id = "player")] private Faction _playerFaction;
        [Inject] private IWarehouse<zaltanix.core.model.character.Character> _charactersWarehouse;

        [Inject] private SkillController _skillController;
        [Inject(Id = "score_displayer")] private ObjectPool _scoreNumberDisplayerPool;
        [Inject] private BaseCampController _baseCampController;
        [Inject] private UIController _uiController;
        [Inject] private HordeEventWarehouse _hordeEventWarehouse;
        [Inject] private CallHordeEventFinishGameplay.Factory _finishCallFactory;
        [Inject] private BattleController _battleController;

        /// <summary>
        /// Set by StartLevel and kept after FinishLevel, so score and wave queries still read the
        /// last level played.
        /// </summary>
        private HordeEventModel _event;
        private HordeEventLevelModel _eventLevel;
        private int _currentLevelIndex;
        private int _currentWaveIndex;

        /// <summary>
        /// Readings of _timeController.Time taken when the level and the current wave began; all
        /// elapsed times are measured against them.
        /// </summary>
        private int _levelStartTime;
        private int _waveStartTime;

        /// <summary>
        /// Every enemy spawned in this level and not yet removed. Waves append to it, so enemies
        /// left alive from a timed-out wave still count in HasDefeatedCurrentZombies.
        /// </summary>
        private List<CharacterView> _enemiesViews;

        private List<SkillView> _skillViews;

        /// <summary>
        /// Score already earned by kills whose flying number has not reached its target yet; it
        /// moves into LevelScore when that animation ends.
        /// </summary>
        private int _pendingScore;
        
        public Squad Squad { get; private set; }

        public bool IsPlayingLevel { get; private set; }
        public ReactiveProperty<int> LevelScore { get; private set; }
        public int LevelTimeElapsed => _timeController.Time - _levelStartTime;
        public int WaveTimeElapsed => _timeController.Time - _waveStartTime;
        public int LevelDuration => _eventLevel.Duration;
        public int SecondsToFinish => LevelDuration - LevelTimeElapsed;

        /// <summary>
        /// The current wave lasts until the next wave's start offset, or until the level duration
        /// for the last wave. Example: offsets 0, 30 and 60 with Duration 90 give each wave 30.
        /// </summary>
        public int WaveDuration
        {
            get
            {
                if (_currentWaveIndex < _eventLevel.Waves.Count - 1)
                {
                    int startTime = _eventLevel.GetWaveStartTime(_currentWaveIndex);
                    int endTime = _eventLevel.GetWaveStartTime(_currentWaveIndex + 1);
                    return endTime - startTime;
                }

                int start = _eventLevel.GetWaveStartTime(_currentWaveIndex);
                int end = _eventLevel.Duration;
                return end - start;
            }
        }

        public int CurrentWave => _currentWaveIndex;
        public int WaveCount => _eventLevel.Waves.Count;

        public void Initialize()
        {
            IsPlayingLevel = false;
            // LevelScore is created only here; StartLevel and SubscribeToLevelScore use it without
            // a null check.
            LevelScore = new ReactiveProperty<int>();
            _currentWaveIndex = 0;
        }

        public bool IsSubscribed { get; private set; }

        public void SubscribeToEvents()
        {
            // Guarded by IsSubscribed, so the repeated call from every StartLevel never adds a
            // second clock handler.
            if (IsSubscribed)
            {
                return;
            }

            _messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);

            IsSubscribed = true;
        }

        public void UnSubscribeToEvents()
        {
            if (!IsSubscribed)
            {
                return;
            }

            _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);

            IsSubscribed = false;
        }

        /// <summary>
        /// Only the clock subscription is removed here; each enemy's death subscription is removed
        /// in HideEnemy.
        /// </summary>
        public void Dispose()
        {
            UnSubscribeToEvents();
        }

        public Transform ScoreNumbersTarget { get; set; }

        public void Exit()
        {
            _kernel.EnterScene(1);
        }

        /// <summary>
        /// The caller owns the returned UniRx subscription and must dispose it to stop receiving
        /// score changes.
        /// </summary>
        public IDisposable SubscribeToLevelScore(Action<int> action)
        {
            var subscription = LevelScore.Subscribe(action);
            return subscription;
        }

        /// <summary>
        /// level is an index into currentEvent.Levels. Squad must already be set by ShowSquad
        /// because StackBonusDamageToSquad walks its members, and _event is assigned before that
        /// call because the bonus check reads it.
        /// </summary>
        public void StartLevel(HordeEventModel currentEvent, int level)
        {
            SubscribeToEvents();
            
            _event = currentEvent;
            _currentLevelIndex = level;
            
            _eventLevel = currentEvent.Levels[level];
            IsPlayingLevel = true;

            _levelStartTime = _timeController.Time;
            _currentWaveIndex = 0;
            // Both score parts are reset so a replayed level starts from zero.
            LevelScore.Value = 0;
            _pendingScore = 0;

            _enemiesViews = new List<CharacterView>();
            // The spawner's templates are switched to this event's enemy and boss types before the
            // first wave spawns.
            _enemiesSpawner.SetRegularZombieType(currentEvent.RegularEnemiesTemplateId, currentEvent.RegularEnemiesView);
            _enemiesSpawner.SetBossType(currentEvent.BossTemplateId, currentEvent.BossView);
            
            StackBonusDamageToSquad();
            _battleController.UnpauseGame();
            
            Debug.Log($"Level {_eventLevel.Id} started");

            _messageBus.Notify(new HordeEventLevelStartedEvent(currentEvent, level));

            // The first wave starts at once; every later wave is started only from
            // OnSecondElapsed.
            StartWave(_eventLevel.Waves[_currentWaveIndex]);
        }

        public void FinishLevel(bool isVictory)
        {
            // The flag and the unsubscription come first, so no further clock tick runs wave logic
            // while the level is being closed.
            IsPlayingLevel = false;

            UnSubscribeToEvents();

            Debug.Log($"Level {_eventLevel.Id} finished. Victory: {isVictory}");
            
            // quita los enemigos restantes de la escena
            var copyList = new List<CharacterView>(_enemiesViews);
            // Iterates a copy because HideEnemy removes each view from _enemiesViews, and changing
            // a List<T> while enumerating it throws.
            foreach (var enemyView in copyList)
            {
                HideEnemy(enemyView);
            }

            _battleController.PauseGame();

            // Score still in flight is included. Example: LevelScore 120 plus one 30-point number
            // in flight sends 150 to CalculateFinalScore.
            int finalScore = _hordeEventSystem.CalculateFinalScore(_event, LevelScore.Value + _pendingScore);

            _messageBus.Notify(new HordeEventLevelFinishedEvent(_event, _currentLevelIndex, finalScore, isVictory));
        }

        private void StartWave(HordeEventWaveModel levelWave)
        {
            // Wave time is measured from the actual start, so a wave that starts on a late tick
            // still gets its full WaveDuration.
            _waveStartTime = _timeController.Time;

            var wave = _enemiesSpawner.SpawnEnemies(levelWave);
            foreach (var enemyView in wave)
            {
                // Each enemy reports its death on its own health bus; HideEnemy removes this
                // handler again.
                enemyView.Health.MessageBus.Subscribe<DeathEvent>(OnEnemyKilled);
                enemyView.MovementController.RandomizeCurrentAnimation();
            }
            
            // The list is appended to, not replaced, so enemies still alive from earlier waves
            // stay tracked.
            _enemiesViews.AddRange(wave);

            Debug.Log($"Wave {_currentWaveIndex + 1} started");
            
            _messageBus.Notify(new HordeEventWaveStartedEvent(_event, _currentLevelIndex, _currentWaveIndex, wave.ToArray()));
        }

        private void StartNextWave()
        {
            _currentWaveIndex++;
            // Callers check HasNextWave first; without that check the index would run past Waves.
            StartWave(_eventLevel.Waves[_currentWaveIndex]);
        }

        private void FinishWave()
        {
            Debug.Log($"Wave {_currentWaveIndex + 1} finished.");
            _messageBus.Notify(new HordeEventWaveFinishedEvent(_event, _currentLevelIndex, _currentWaveIndex));
        }

        private bool HasNextWave()
        {
            return _currentWaveIndex + 1 < _eventLevel.Waves.Count;
        }

        private bool HasWaveTimedOut()
        {
            return WaveTimeElapsed >= WaveDuration;
        }
        
        private bool HasFinishedWave()
        {
            return HasWaveTimedOut() || HasDefeatedCurrentZombies();
        }

        private bool HasFinishedLevel()
        {
            return HasFinishedWave() && !HasNextWave();
        }
        
        private bool IsAnyZombieAlive()
        {
            foreach (var enemyView in _enemiesViews)
            {
                if (enemyView.Health.IsAlive)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An empty list counts as defeated, which is the usual state once HideEnemy has removed
        /// every killed enemy.
        /// </summary>
        private bool HasDefeatedCurrentZombies()
        {
            foreach (var enemyView in _enemiesViews)
            {
                if (enemyView.Health.IsAlive)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Null slots are skipped, so a squad made only of null or dead members counts as dead.
        /// </summary>
        private bool IsSquadAlive()
        {
            foreach (var step in Squad.Characters)
            {
                if (step == null)
                {
                    continue;
                }

                if (!step.IsDead)
                {
                    return true;
                }
            }

            return false;
        }

        public void ShowSquad(Squad squad)
        {
            // Stored for the later StartLevel and HideSquad calls, which walk this squad's
            // members.
            Squad = squad;

            // squadIndex advances only after a member is placed, so null members and members with
            // no spawn point take no slot.
            int squadIndex = 0;
            foreach (var character in squad.Characters)
            {
                if (character == null)
                {
                    continue;
                }
                
                _charactersWarehouse.ResolveReferences(character);
                
                Transform spawnPoint = _environment.GetSpawnPointForCharacter(squadIndex);

                if (spawnPoint == null)
                {
                    continue;
                }
                
                CharacterView characterView = _charactersController.Show(character, spawnPoint);
                // The shown view's model is forced into the player faction whatever faction it
                // had.
                characterView.Model.Faction = _playerFaction;

                // Zeroes the offset from its parent so the view sits exactly on that transform.
                characterView.transform.localPosition = Vector3.zero;
                characterView.transform.localRotation = Quaternion.identity;
                
                characterView.AiController.Initialize(characterView, characterView.SightLogic);
                characterView.AiController.EnableBehaviourTree();
                // HideSquad switches this back off before releasing the view.
                characterView.SightLogic.IgnoreTargetsOutsideRooms = true;
                
                squadIndex++;
            }
        }

        /// <summary>
        /// When the event has the consumable damage bonus, adds a 1f percentage damage modifier to
        /// each member that has a view; members with no view are skipped.
        /// </summary>
        private void StackBonusDamageToSquad()
        {
            if (!_hordeEventSystem.HasConsumableDamageBonusItem(_event))
            {
                return;
            }

            foreach (var character in Squad.Characters)
            {
                if (character == null)
                {
                    continue;
                }
                
                CharacterView characterView = _charactersController.FindView(character);
                if (characterView == null)
                {
                    continue;
                }
                
                characterView.Stats.StackPercentageModifier(CharacterStats.EStat.Damage, 1f);
            }
        }
        
        /// <summary>
        /// This undoes StackBonusDamageToSquad with the same modifier under the same condition, so
        /// the two balance only if HasConsumableDamageBonusItem gives the same answer both times.
        /// </summary>
        private void UnStackBonusDamageToSquad()
        {
            if (!_hordeEventSystem.HasConsumableDamageBonusItem(_event))
            {
                return;
            }

            foreach (var character in Squad.Characters)
            {
                if (character == null)
                {
                    continue;
                }
                
                CharacterView characterView = _charactersController.FindView(character);
                if (characterView == null)
                {
                    continue;
                }
                
                characterView.Stats.UnstackPercentageModifier(CharacterStats.EStat.Damage, 1f);
            }
        }

        public void HideSquad()
        {
            // _event stays null until a level has started, and the bonus check depends on it, so
            // nothing could have been stacked before then.
            if (_event != null)
            {
                UnStackBonusDamageToSquad();
            }

            foreach (var character in Squad.Characters)
            {
                if (character == null)
                {
                    continue;
                }
                
                CharacterView characterView = _charactersController.FindView(character);
                if (characterView == null)
                {
                    continue;
                }
                
                characterView.SightLogic.IgnoreTargetsOutsideRooms = false;
                _charactersController.FreeView(characterView);
            }
        }

        public void ShowMoveSquadSkill(Squad squad, Transform container)
        {
            _squadController.Show(squad, container);
        }
        
        public void HideMoveSquadSkill()
        {
            _squadController.FreeView();
        }

        /// <summary>
        /// Adds one skill view for each member that has a skill. The list is created on first use
        /// and is emptied only by HideSquadSkills.
        /// </summary>
        public void ShowSquadSkills(Squad squad, Transform container)
        {
            if (_skillViews == null)
            {
                _skillViews = new List<SkillView>();
            }
            
            foreach (var character in squad.Characters)
            {
                if (character == null)
                {
                    continue;
                }

                if (character.Skill == null)
                {
                    continue;
                }

                var skillView = _skillController.Show(character, container);
                _skillViews.Add(skillView);
            }
        }

        public void HideSquadSkills()
        {
            if (_skillViews == null)
            {
                return;
            }

            foreach (var skill in _skillViews)
            {
                _skillController.FreeView(skill);
            }

            _skillViews.Clear();
        }

        public int GetBaseScore()
        {
            return LevelScore.Value;
        }

        /// <summary>
        /// Unlike FinishLevel, this leaves out score still animating in _pendingScore.
        /// </summary>
        public int CalculateFinalScore()
        {
            int baseScore = GetBaseScore();
            int finalScore = _hordeEventSystem.CalculateFinalScore(_event, baseScore);
            return finalScore;
        }

        // Takes care of removing the object from the scene after it has been killed. Schedules the removal after a fixed
        // time.
        private void HideEnemy(CharacterView enemyView)
        {
            // The handler is removed first, so this view no longer reaches OnEnemyKilled.
            enemyView.Health.MessageBus.UnSubscribe<DeathEvent>(OnEnemyKilled);
		
            _enemiesViews.Remove(enemyView);
            _enemiesSpawner.Despawn(enemyView);
            // Drops the model the spawner registered when it created the enemy.
            _charactersWarehouse.Unregister(enemyView.Model.Id);
        }

        /// <summary>
        /// Runs every server second while subscribed. Example with three waves: when wave 2 ends by
        /// time or by kills, wave 3 starts; when wave 3 ends, the level is a win only if its
        /// enemies fell before time ran out.
        /// </summary>
        private void OnSecondElapsed(IMessageBusEvent eventData)
        {
            var secondElapsedEvent = eventData as ServerTimeController.SecondElapsedEvent;
            if (secondElapsedEvent == null)
            {
                return;
            }

            if (!IsPlayingLevel)
            {
                return;
            }

            // Wave completion is checked before squad survival, so a wave that ends on the same
            // tick the squad dies still advances or finishes normally.
            if (HasFinishedWave())
            {
                FinishWave();

                if (HasNextWave())
                {
                    StartNextWave();
                }
                else
                {
                    // Time and kills can both hold on the same tick; a timed-out last wave always
                    // counts as a loss.
                    bool isSuccess = !HasWaveTimedOut();
                    FinishLevel(isSuccess);
                }
            }
            else if (!IsSquadAlive())
            {
                // The squad fell mid-wave, so the wave is closed and the level is lost.
                FinishWave();
                FinishLevel(false);
            }
            else
            {
                Debug.Log($"Wave [{_currentWaveIndex + 1}/{_eventLevel.Waves.Count}]: {WaveTimeElapsed} s / {WaveDuration} s");
            }
        }

        private void OnEnemyKilled(IMessageBusEvent eventData)
        {
            var deathEvent = eventData as DeathEvent;
            if (deathEvent == null)
            {
                return;
            }

            var characterView = deathEvent.Target as CharacterView;
            if (characterView == null)
            {
                return;
            }

            // Ignores deaths of views that are not tracked in this level, including views already
            // hidden.
            bool isTrackedEnemy = _enemiesViews.Contains(characterView);
            if (!isTrackedEnemy)
            {
                return;
            }

            // HideEnemy only schedules the view's release, so Model and transform are still
            // readable below.
            HideEnemy(characterView);

            int score = characterView.Model.ExperienceObtained;

            // Bosses are recognized by their template id.
            if (characterView.Model.TemplateId == "HordeEvent_Boss")
            {
                _messageBus.Notify(new HordeEventBossKilledEvent(_event, _event.CurrentLevel, characterView.Model.Level));
            }

            // The number starts 4 units above the dead enemy.
            ShowScore(score, characterView.transform.position + Vector3.up * 4f);
        }

        /// <summary>
        /// Adds the score to _pendingScore first and moves it into LevelScore only when the
        /// displayer's completion callback fires; that callback also returns the pooled object.
        /// ScoreNumbersTarget must be set before the first kill.
        /// </summary>
        private void ShowScore(int score, Vector3 worldPosition)
        {
            GameObject numberObj = _scoreNumberDisplayerPool.Provide();

            var displayer = numberObj.GetComponent<ScoreNumberDisplayer>();
		
            // Converts the world point into UI space through the base camp view so the number
            // appears over the enemy.
            Vector2 uiPosition = _baseCampController.View.mouseToUi.ConvertFromWorldToUI(worldPosition);
            Vector3 scoreTarget = ScoreNumbersTarget.position;
		
            displayer.transform.localPosition = uiPosition;

            _pendingScore += score;
		
            displayer.Show(score, scoreTarget, () =>
            {
                _pendingScore -= score;
                LevelScore.Value += score;
			
                _scoreNumberDisplayerPool.Free(numberObj);
            });
        }
    }
}
