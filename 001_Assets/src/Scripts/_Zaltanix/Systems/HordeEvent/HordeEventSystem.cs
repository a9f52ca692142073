/*
 * Manages the local player's time-limited horde events. It builds wave, level and event models
 * from static game data into warehouses and answers time-window and level questions against the
 * server clock. It also sends start, finish and ranking requests to the server. RefreshWarehouses
 * has to fill the warehouses before the queries below can find anything, since every other method
 * reads from them. Start and finish checks run locally first. After a successful server reply, the
 * event's dynamic data is reloaded, the warehouses are refreshed and matching events are published
 * on the global message bus, so listeners learn of level, victory and defeat changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Calls.HordeEvent;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Model.HordeEvent.Events;
using Zaltanix.Zombies.Model.User;
using zaltanix.core.model.character;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using Zenject;
using zaltanix.corebase;
using Zaltanix.Core.Utility.Serialized;
using UserModel = Zaltanix.Zombies.Model.User.UserModel;

namespace Zaltanix.Zombies.Systems.HordeEvent
{
    public class HordeEventSystem : IInitializable
    #region Variables
    {
        [Inject] private GameStaticModel _gameStaticModel;
        /// <summary>
        /// Holds the local player's per-event progress; it is read when an event model is first
        /// built and again after each successful start or finish call.
        /// </summary>
        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
        [Inject] private IWarehouse<HordeEventModel> _eventWarehouse;
        [Inject] private IWarehouse<HordeEventLevelModel> _levelWarehouse;
        [Inject] private IWarehouse<HordeEventWaveModel> _waveWarehouse;
        [Inject] private HordeEventWaveModel.Factory _waveFactory;
        [Inject] private HordeEventLevelModel.Factory _levelsFactory;
        [Inject] private HordeEventModel.Factory _eventsFactory;
        [Inject] private ServerTimeController _timeController;
        [Inject(Id = "localplayer")] private UserModel _userModel;
        [Inject] private IWarehouse<Character> _charactersWarehouse;
        
        [Inject] private CallHordeEventStartGameplay.Factory _callStartFactory;
        [Inject] private CallHordeEventFinishGameplay.Factory _callFinishFactory;
        [Inject] private CallHordeEventRefreshRanking.Factory _callRefreshFactory;
        
        [Inject] private UserController _userController;
        [Inject] private IMessageBusGlobalSubscriber _messageBus;
    #endregion

        #region Properties
        /// <summary>
        /// Lazily yields every non-test event whose end time has not yet passed, so events that
        /// have not started are included too; each enumeration re-reads the server clock.
        /// </summary>
        public IEnumerable<HordeEventModel> AvailableEvents
        {
            get
            {
                foreach (var hordeEvent in _eventWarehouse)
                {
                    if (hordeEvent.Template.test)
                    {
                        continue;
                    }

                    if (IsEventFinished(hordeEvent))
                    {
                        continue;
                    }
                    
                    yield return hordeEvent;
                }
            } 
        }
        #endregion
        
        #region Public Methods
        public void Initialize()
        {
        }
        
        /// <summary>
        /// Builds waves, then levels, then events, and resolves references for each kind before
        /// building the next, so each group is complete before the following one is created. Ids
        /// already in a warehouse are skipped, so repeated calls only add new models and never
        /// replace existing ones. For that reason the gameplay callbacks assign Data to the
        /// existing model themselves.
        /// </summary>
        public void RefreshWarehouses()
        {
            foreach (var waveId in _gameStaticModel.HordeEventWaves)
            {
                var waveTemplate = _gameStaticModel.GetHordeEventWave(waveId);
                if (waveTemplate == null)
                {
                    continue;
                }
                
                var wave = _waveWarehouse.Find(waveId);
                if (wave != null)
                {
                    continue;
                }
                
                wave = _waveFactory.Create(waveTemplate);
                _waveWarehouse.Register(waveId, wave);
            }
            _waveWarehouse.ResolveAllReferences();
            
            foreach (var levelId in _gameStaticModel.HordeEventLevels)
            {
                var levelTemplate = _gameStaticModel.GetHordeEventLevel(levelId);
                if (levelTemplate == null)
                {
                    continue;
                }

                var level = _levelWarehouse.Find(levelId);
                if (level != null)
                {
                    continue;
                }
                
                level = _levelsFactory.Create(levelTemplate);
                _levelWarehouse.Register(levelId, level);
            }
            _levelWarehouse.ResolveAllReferences();
            
            // Unlike waves and levels, the warehouse lookup comes before the template lookup here,
            // and events with test templates are never registered by this loop.
            foreach (var eventId in _gameStaticModel.HordeEvents)
            {
                var hordeEvent = _eventWarehouse.Find(eventId);
                if (hordeEvent != null)
                {
                    continue;
                }
                
                var hordeEventTemplate = _gameStaticModel.GetHordeEvent(eventId);

                if (hordeEventTemplate == null)
                {
                    continue;
                }

                if (hordeEventTemplate.test)
                {
                    continue;
                }
                
                var hordeEventData = _gameDynamicModel.GetHordeEvent(eventId);
                // An event the player has never played has no saved progress, so a fresh dynamic
                // model with score 0 is created and the event can still be listed.
                if (hordeEventData == null)
                {
                    hordeEventData = new HordeEventDynamicModel
                    {
                        id = eventId,
                        score = 0,
                    };
                }
                
                hordeEvent = _eventsFactory.Create(hordeEventTemplate, hordeEventData);
                _eventWarehouse.Register(eventId, hordeEvent);
            }
            _eventWarehouse.ResolveAllReferences();
        }

        /// <summary>
        /// Picks the finished non-test event with the largest EndTime, or null if none has
        /// finished; the strict comparison keeps the earlier-enumerated event on a tie.
        /// </summary>
        public HordeEventModel GetLastFinishedEvent()
        {
            HordeEventModel lastHordeEvent = null;

            foreach (var hordeEvent in _eventWarehouse)
            {
                if (hordeEvent.Template.test)
                {
                    continue;
                }
                
                if (IsEventFinished(hordeEvent))
                {
                    if (lastHordeEvent == null || lastHordeEvent.EndTime < hordeEvent.EndTime)
                    {
                        lastHordeEvent = hordeEvent;
                    }
                }
            }

            return lastHordeEvent;
        }
        
        /// <summary>
        /// Returns the first running non-test event in warehouse enumeration order, not the one
        /// with the earliest start, or null if none is running.
        /// </summary>
        public HordeEventModel GetFirstRunningEvent()
        {
            foreach (var hordeEvent in _eventWarehouse)
            {
                if (hordeEvent.Template.test)
                {
                    continue;
                }
                
                if (IsEventRunning(hordeEvent))
                {
                    return hordeEvent;
                }
            }

            return null;
        }
        
        /// <summary>
        /// A null model or missing time controller counts as not started. The start is inclusive,
        /// so at Time == StartTime the event is already started.
        /// </summary>
        public bool IsEventStarted(HordeEventModel eventModel)
        {
            if (eventModel == null || _timeController == null)
            {
                return false;
            }
            
            if (_timeController.Time < eventModel.StartTime)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares against the user level from UserController. HasEnoughLevelToStartGameplay uses
        /// the main character's level instead, and the two checks can disagree.
        /// </summary>
        public bool HasEnoughLevel(HordeEventModel eventModel)
        {
            var userLevel = _userController.GetUserCurrentLevel();
            return userLevel >= eventModel.LevelRequired;
        }
        
        public bool HasEnoughtLevelToSeeTheEvent(HordeEventModel eventModel)
        {
            var userLevel = _userController.GetUserCurrentLevel();
            return userLevel >= eventModel.LevelRequiredToSee;
        }

        /// <summary>
        /// True if any warehouse entry has started; unlike AvailableEvents, this and the other
        /// parameterless overloads do not skip test events.
        /// </summary>
        public bool IsEventStarted()
        {
            foreach(var eventModel in _eventWarehouse)
            {
                if (IsEventStarted(eventModel))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The end is exclusive: at Time == EndTime the event is not yet finished and still counts
        /// as running. No null check is made here, unlike IsEventStarted.
        /// </summary>
        public bool IsEventFinished(HordeEventModel eventModel)
        {
            if (_timeController.Time > eventModel.EndTime)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// True only inside the countdown window before start. Example: StartTime 1,000,000 and
        /// DaysCountdown 2 give a window from just after 827,200 up to 999,999.
        /// </summary>
        public bool IsEventBeenAdvised(HordeEventModel eventModel)
        {
            if (!IsEventStarted(eventModel) && HasEventBeenAdvised(eventModel))
            {
                return true;
            }

            return false;
        }
        
        public bool HasEventBeenAdvised(HordeEventModel eventModel)
        {
            // Converts the countdown from days to seconds (2 days → 172,800) and subtracts it from
            // StartTime; the comparison is strict, so the window's first second is excluded.
            return _timeController.Time > eventModel.StartTime - eventModel.DaysCountdown * 3600 * 24;
        }

        public bool IsEventFinished()
        {
            foreach(var eventModel in _eventWarehouse)
            {
                if (IsEventFinished(eventModel))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Running means started (inclusive) and not finished (exclusive end), i.e. StartTime ≤
        /// Time ≤ EndTime.
        /// </summary>
        public bool IsEventRunning(HordeEventModel eventModel)
        {
            if (!IsEventStarted(eventModel))
            {
                return false;
            }
            
            if (IsEventFinished(eventModel))
            {
                return false;
            }

            return true;
        }

        public bool IsEventRunning()
        {
            foreach(var eventModel in _eventWarehouse)
            {
                if (IsEventRunning(eventModel))
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasEnoughtLevelToSeeTheEvent()
        {
            foreach (var eventModel in _eventWarehouse)
            {
                if (HasEnoughtLevelToSeeTheEvent(eventModel))
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Returns true as soon as the warehouse yields any entry, whatever its time window or test
        /// flag.
        /// </summary>
        public bool HasEventAvailable()
        {
            foreach (var eventModel in _eventWarehouse)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns 0 once the event has started or finished, otherwise the remaining seconds; e.g.
        /// StartTime 500 at Time 200 gives 300.
        /// </summary>
        public int CalculateTimeToStart(HordeEventModel eventModel)
        {
            if (IsEventStarted(eventModel))
            {
                return 0;
            }
            
            if (IsEventFinished(eventModel))
            {
                return 0;
            }
            
            return eventModel.StartTime - _timeController.Time;
        }
        
        /// <summary>
        /// Non-zero only while the event is running; e.g. EndTime 900 at Time 850 gives 50, and at
        /// Time == EndTime the subtraction itself yields 0.
        /// </summary>
        public int CalculateTimeToFinish(HordeEventModel eventModel)
        {
            if (IsEventFinished(eventModel))
            {
                return 0;
            }
            
            if (!IsEventStarted(eventModel))
            {
                return 0;
            }
            
            return eventModel.EndTime - _timeController.Time;
        }

        public int CalculateDuration(HordeEventModel eventModel)
        {
            return eventModel.EndTime - eventModel.StartTime;
        }

        /// <summary>
        /// Resources are checked first, and the &amp;&amp; short-circuit skips the character lookup
        /// when they are lacking.
        /// </summary>
        public bool CanStartGameplay(HordeEventModel eventModel)
        {
            return HasResourcesToStartGameplay(eventModel) && HasEnoughLevelToStartGameplay(eventModel);
        }
        
        /// <summary>
        /// Every named cost must be covered by the user's current amount of that resource; an event
        /// with no costs always passes. Nothing is deducted here.
        /// </summary>
        public bool HasResourcesToStartGameplay(HordeEventModel eventModel)
        {
            foreach (var resourceCost in eventModel.ResourceCostNames)
            {
                var resource = _userModel.resources[resourceCost].Value;
                if (resource < eventModel.GetResourceCostAmount(resourceCost))
                {
                    return false;
                }
            }
            
            return true;
        }
        
        public bool HasEnoughLevelToStartGameplay(HordeEventModel eventModel)
        {
            // The main character is found under a key built from the user id, so this depends on
            // that naming scheme in the character warehouse.
            var character = _charactersWarehouse.Find($"MAIN_PLAYER-{_userModel.id_user}");
            return character.Level >= eventModel.LevelRequired;
        }

        /// <summary>
        /// The checks run in a fixed order, and only the first failing one is reported: NotStarted,
        /// AlreadyFinished, NotEnoughtLevel, NotEnoughResources. A return of true means only that
        /// the request was sent; the outcome arrives later through onSuccess or onError.
        /// </summary>
        public bool StartGameplay(HordeEventModel eventModel, Action onSuccess = null, Action<EHordeEventError> onError = null)
        {
            if (!IsEventStarted(eventModel))
            {
                onError?.Invoke(EHordeEventError.NotStarted);
                return false;
            }
            
            if (IsEventFinished(eventModel))
            {
                onError?.Invoke(EHordeEventError.AlreadyFinished);
                return false;
            }
            
            if (!HasEnoughLevelToStartGameplay(eventModel))
            {
                onError?.Invoke(EHordeEventError.NotEnoughtLevel);
                return false;
            }
            
            if (!HasResourcesToStartGameplay(eventModel))
            {
                onError?.Invoke(EHordeEventError.NotEnoughResources);
                return false;
            }
            
            var call = _callStartFactory.Create();
            call.EventId = eventModel.Id;

            call.Call((reply) =>
            {
                // Rebinds the model to the player's dynamic data for this event so CurrentLevel
                // reflects the state after the server reply, before the level-started event is
                // published with it.
                eventModel.Data = _gameDynamicModel.GetHordeEvent(eventModel.Id);
                RefreshWarehouses();

                _messageBus.Notify(new HordeEventLevelStartedEvent(eventModel, eventModel.CurrentLevel));
                
                onSuccess?.Invoke();
                
            }, (reply) =>
            {
                // The server's numeric error code is cast straight to the enum, so callers see the
                // server's own code.
                var error = ConvertToError(reply.errorCode);
                onError?.Invoke(error);
            });

            return true;
        }
        
        /// <summary>
        /// Repeats the start-time and level checks but not the resource check, since resources only
        /// gate starting. The last battle token is sent along with the result.
        /// </summary>
        public bool FinishGameplay(HordeEventModel eventModel, HordeEventGameplayResultModel result, Action onSuccess = null, Action<EHordeEventError, int> onError = null)
        {
            if (!IsEventStarted(eventModel))
            {
                onError?.Invoke(EHordeEventError.NotStarted, 0);
                return false;
            }
            
            if (IsEventFinished(eventModel))
            {
                onError?.Invoke(EHordeEventError.AlreadyFinished, 0);
                return false;
            }
            
            if (!HasEnoughLevelToStartGameplay(eventModel))
            {
                onError?.Invoke(EHordeEventError.NotEnoughtLevel, 0);
                return false;
            }

            var call = _callFinishFactory.Create();
            call.EventId = eventModel.Id;
            call.Completed = result.IsVictory;
            call.ScoreDelta = result.Score;
            call.Token = _userModel.lastBattleToken;

            // Captured before the call because the success handler replaces Data and CurrentLevel
            // may advance. Example: winning level 3 that unlocks level 4 publishes Finished(3),
            // Victory(3), then LevelReached(4).
            var currentLevelBeforeSendingDataToServer = eventModel.CurrentLevel;
            
            call.Call((reply) =>
            {
                eventModel.Data = _gameDynamicModel.GetHordeEvent(eventModel.Id);
                RefreshWarehouses();

                _messageBus.Notify(new HordeEventLevelFinishedEvent(eventModel, currentLevelBeforeSendingDataToServer));

                if (result.IsVictory)
                {
                    _messageBus.Notify(new HordeEventVictoryEvent(eventModel, currentLevelBeforeSendingDataToServer));
                    
                    // LevelReached is published only when the refreshed data shows a higher level
                    // than the one played, so a victory that does not advance the level sends no
                    // such event.
                    if (currentLevelBeforeSendingDataToServer < eventModel.CurrentLevel)
                    {
                        _messageBus.Notify(new HordeEventLevelReachedEvent(eventModel, eventModel.CurrentLevel));
                    }
                }
                else
                {
                    _messageBus.Notify(new HordeEventDefeatEvent(eventModel, currentLevelBeforeSendingDataToServer));
                }

                onSuccess?.Invoke();

            }, (reply) =>
            {
                var error = ConvertToError(reply.errorCode);
                // Besides the converted error, the failure callback gets the score the call
                // reports from the server.
                onError?.Invoke(error, call.ServerScore);

            });
            
            return true;
        }
        
        /// <summary>
        /// Only a finished event is rejected, so rankings can be requested before the event starts.
        /// A successful reply changes no local data here.
        /// </summary>
        public bool RefreshRanking(HordeEventModel eventModel, Action onSuccess = null, Action<EHordeEventError> onError = null)
        {
            if (IsEventFinished(eventModel))
            {
                onError?.Invoke(EHordeEventError.AlreadyFinished);
                return false;
            }

            var call = _callRefreshFactory.Create();
            call.EventId = eventModel.Id;

            call.Call((reply) =>
            {
                onSuccess?.Invoke();

            }, (reply) =>
            {
                var error = ConvertToError(reply.errorCode);
                onError?.Invoke(error);
            });
            
            return true;
        }
        
        /// <summary>
        /// Scans every reward template and returns a new list of those whose event_id matches, or
        /// an empty list if none do.
        /// </summary>
        public List<HordeEventRewardStaticModel> GetEventRewards(string eventId)
        {
            var rewards = new List<HordeEventRewardStaticModel>();

            foreach (var rewardId in _gameStaticModel.HordeEventRewards)
            {
                var reward = _gameStaticModel.GetHordeEventReward(rewardId);
                if (reward.event_id == eventId)
                {
                    rewards.Add(reward);
                }
            }

            return rewards;
        }
        #endregion
        
        #region Bonus Items
        /// <summary>
        /// A null event counts as having no bonus, which makes CalculateFinalScore return the base
        /// score unchanged.
        /// </summary>
        public bool HasStaticScoreBonusItem(HordeEventModel eventModel)
        {
            if (eventModel == null)
            {
                return false;
            }

            return eventModel.StaticBonusItems.Count > 0;
        }
        
        public bool HasConsumableScoreBonusItem(HordeEventModel eventModel)
        {
            if (eventModel == null)
            {
                return false;
            }

            return eventModel.IsConsumableBonusScoreActivated();
        }

        public bool HasConsumableDamageBonusItem(HordeEventModel eventModel)
        {
            if (eventModel == null)
            {
                return false;
            }
            
            return eventModel.IsConsumableBonusDamageActivated();
        }
        
        /// <summary>
        /// The two score bonuses multiply: both active gives ×4, either one alone gives ×2; e.g. a
        /// base score of 150 becomes 600 with both. The damage bonus does not affect the score.
        /// </summary>
        public int CalculateFinalScore(HordeEventModel eventModel, int baseScore)
        {
            var hasStaticBonus = HasStaticScoreBonusItem(eventModel);
            var hasConsumableBonus = HasConsumableScoreBonusItem(eventModel);
            
            if (hasStaticBonus && hasConsumableBonus)
            {
                return baseScore * 4;
            }
            
            if (hasConsumableBonus)
            {
                return baseScore * 2;
            }
            
            if (hasStaticBonus)
            {
                return baseScore * 2;
            }

            return baseScore;
        }
        #endregion
        
        #region Private Methods
        /// <summary>
        /// No range check is made, so a code with no named member yields an unnamed enum value.
        /// </summary>
        private EHordeEventError ConvertToError(int errorCode)
        {
            return (EHordeEventError)errorCode;
        }
        #endregion
    }
}
