/*
 * Draws a health bar with two sliders bound to one target, which is a character, a room
 * improvement or an obstacle. Each BindTo drops the old subscription, clears the other two targets
 * and subscribes to the new target's reactive hit points. Each value is divided by that target's
 * maximum health and passed to SetProgress. Animated updates run a DOTween sequence that moves one
 * slider fast, pauses, then moves the other slowly, so the gap shows the change in the positive or
 * negative colour. Exceptions thrown inside the handlers are caught and reported as analytics
 * error events.
 */
using System;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Obstacles;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Obstacles;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using Zaltanix.Core.Analytics;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
	public class HealthBar : Widget
	{
		public Slider primaryBar;
		public Slider secondaryBar;
		public Image secondaryForeground;
		public Color positiveColor;
		public Color negativeColor;
		
		private Character _character;
		private RoomImprovement _roomImprovement;
		private Obstacle _obstacle;

		[Inject] private CharactersController _characterController;
		[Inject] private RoomImprovementsController _roomImprovementsController;
		[Inject] private DoorObstaclesController _obstaclesController;
		[Inject] private IAnalyticsProvider _analyticsProvider;

		/// <summary>
		/// Holds the single live hit-point stream, since only one target is bound at a time.
		/// </summary>
		private IDisposable _subscription;

		protected override void InitializeWidget()
		{
			// Starts full, with no animation.
			SetProgress(1f, false);
		}

		protected override void CleanWidget()
		{
			UnsubscribeToProperties();

			if (_character == null)
			{
				return;
			}
			
			UnsubscribeToProperties();
			// Resets to full without animation and clears all three targets, but only on the path
			// where a character was bound.
			SetProgress(1f, false);
			_character = null;
			_roomImprovement = null;
			_obstacle = null;
		}
		
		public void BindTo(Character character)
		{
			UnsubscribeToProperties();
			_character = character;
			_roomImprovement = null;
			_obstacle = null;
			SubscribeToProperties();
		}
		
		public void BindTo(RoomImprovement roomImprovement)
		{
			UnsubscribeToProperties();
			_roomImprovement = roomImprovement;
			_character = null;
			_obstacle = null;
			SubscribeToProperties();
		}
		
		public void BindTo(Obstacle obstacle)
		{
			UnsubscribeToProperties();
			_obstacle = obstacle;
			_roomImprovement = null;
			_character = null;
			SubscribeToProperties();
		}

		/// <summary>
		/// alpha is the fraction the handlers compute as current over maximum health. The
		/// non-animated path sets only the primary slider and leaves the secondary one as it was.
		/// </summary>
		public void SetProgress(float alpha, bool animated = true)
		{
			if (!animated)
			{
				primaryBar.value = alpha;
				return;
			}

			// An unchanged value takes the positive path.
			if (alpha < primaryBar.value)
			{
				SetNegativeProgress(alpha);
			}
			else
			{
				SetPositiveProgress(alpha);
			}
		}

		private void SetPositiveProgress(float alpha)
		{
			secondaryForeground.color = positiveColor;

			var sequence = DOTween.Sequence();
			// Example: primary 0.4 and alpha 0.7. The secondary slider rises to 0.7 in 0.1s, then
			// after a 0.5s pause the primary slider catches up over 0.5s, so the gain is visible
			// for about 1.1s.
			sequence.Append(DOTween.To(() => secondaryBar.value, (i) => { secondaryBar.value = i; }, alpha, .1f).SetEase(Ease.OutCubic));
			sequence.AppendInterval(.5f);
			sequence.Append(DOTween.To(() => primaryBar.value, (i) => { primaryBar.value = i; }, alpha, .5f).SetEase(Ease.OutCubic));
			sequence.Play();
		}

		private void SetNegativeProgress(float alpha)
		{
			secondaryForeground.color = negativeColor;

			var sequence = DOTween.Sequence();
			// Example: primary 0.8 and alpha 0.3. The primary slider drops to 0.3 in 0.1s, the
			// secondary slider holds at its old value for 0.5s, then it shrinks to 0.3 over 0.5s.
			sequence.Append(DOTween.To(() => primaryBar.value, (i) => { primaryBar.value = i; }, alpha, .1f).SetEase(Ease.OutCubic));
			sequence.AppendInterval(.5f);
			sequence.Append(DOTween.To(() => secondaryBar.value, (i) => { secondaryBar.value = i; }, alpha, .5f).SetEase(Ease.OutCubic));
			sequence.Play();
		}
		
		/// <summary>
		/// Sets the primary slider at once and tweens the secondary slider from its current value
		/// over 0.5s through a captured local.
		/// </summary>
		private void SetProgressAnimated(float alpha)
		{
			primaryBar.value = alpha;
			var currentValue = secondaryBar.value;

			DOTween.To(() => currentValue, (x) =>
			{
				currentValue = x;
				secondaryBar.value = currentValue;
			}, alpha, .5f).SetEase(Ease.OutCubic);
		}

		private void SubscribeToProperties()
		{
			// Disposes the earlier stream before replacing it, so an old target can no longer
			// drive the bar.
			if (_subscription != null)
			{
				_subscription.Dispose();
			}

			if (_character != null)
			{
				_subscription = _character.Data.current_health.Subscribe((value) =>
				{
					try
					{
						OnCharacterHealthChanges(value);
					}
					catch (Exception e)
					{
						// A failing handler is reported and not rethrown, so the subscription
						// stays alive for later values.
						SendAnalytic("Heath Bar line 217" + e.Message);
					}
				});
			}
			else if (_roomImprovement != null)
			{
				_subscription = _roomImprovement.rxCurrentHp.Subscribe((value) =>
				{
					try
					{
						OnRoomImprovementHealthChanges(value);
					}
					catch (Exception e)
					{
						SendAnalytic("Heath Bar line 232" + e.Message);
					}
					
				});
			}
			else if (_obstacle != null)
			{
				_subscription = _obstacle.rxCurrentHp.Subscribe((value) =>
				{
					try
					{
						OnObstacleHealthChanges(value);
					}
					catch (Exception e)
					{
						SendAnalytic("Heath Bar line 247" + e.Message);
					}
				});
			}
		}

		private void UnsubscribeToProperties()
		{
			if (_subscription == null)
			{
				return;
			}
			
			_subscription.Dispose();
		}

		private void OnCharacterHealthChanges(float health)
		{
			// Maximum health comes from the view's stats. If the character has no view, the update
			// is skipped.
			var character = _characterController.FindViewByInstance(_character.Id);
			if (character == null)
			{
				return;
			}
			
			// Example: health 30 against a total of 120 gives 0.25.
			var progress = health / character.Stats.GetStatTotal(CharacterStats.EStat.Health);
			SetProgress(progress, true);
		}
		
		private void OnRoomImprovementHealthChanges(float health)
		{
			var roomImprovement = _roomImprovementsController.FindView(_roomImprovement);
			if (roomImprovement == null)
			{
				return;
			}
			
			var progress = health / roomImprovement.Stats.GetStatTotal(ImprovementStats.EStat.Health);
			SetProgress(progress, true);
		}
		
		
		private void OnObstacleHealthChanges(float health)
		{
			if (_obstacle == null)
			{
				return;
			}

			// Obstacles read their capacity from the model, so no view lookup is needed.
			var progress = health / _obstacle.HealthPointsCapacity;
			SetProgress(progress, true);
		}
		
		/// <summary>
		/// Calls to this method remain only in builds that define UNITY_ANDROID or UNITY_IOS.
		/// Elsewhere the calls and their argument expressions are dropped.
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_ANDROID")]
		[System.Diagnostics.Conditional("UNITY_IOS")]
		private void SendAnalytic(string errorMessage = "")
		{
			string stackTrace = StackTraceUtility.ExtractStackTrace();

			var event_message = $"{errorMessage}\nStack: {stackTrace}";
			// The event carries the caller's message plus the current stack trace, at Error
			// severity.
			ErrorEvent evt = new ErrorEvent("ASSERTION_FAILED", ErrorEvent.ESeverity.Error, event_message);
			_analyticsProvider.SendEvent(evt);
		}
	}
}
