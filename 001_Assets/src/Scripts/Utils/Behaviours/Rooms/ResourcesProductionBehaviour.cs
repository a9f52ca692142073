/*
 * Drives a room's resource production and the visual feedback for collecting it. In management
 * state, Update ticks production immediately the first time and then every productionPeriod
 * seconds. Each tick runs the room system's production and, once enough is stored or production
 * was forced, places a pooled particle effect on the room. CollectResources asks the room system
 * to collect, shows the collect effect in UI space, returns the pooled effect and plays a sound.
 * HideVisuals and ShowVisuals remove or restore the effect without stopping production.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Controllers.States;
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.Model.Resources;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Systems.Rooms.Levels;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Views.Alerts;
using Zaltanix.Zombies.Views.Rooms;
using DoozyUI;
using Sirenix.OdinInspector;
using IState = Zaltanix.Zombies.Controllers.States.IState;


namespace Zaltanix.Zombies.Utils.Behaviours.Rooms
{
	public class ResourcesProduction : MonoBehaviour {
		#region ENUMS

		public enum EResource
		{
				Materials,
				Supplies
		}

		#endregion
		
		#region FIELDS

		[Header("Parameters")]
		public EResource resourceGenerated;
				
		/// <summary>
		/// Seconds between production ticks. The timer keeps counting outside management state, so
		/// on returning to that state a tick fires at once if the period has already passed.
		/// </summary>
		[Range(1, 120)] public float productionPeriod;

		[Header("References")]
		public RoomView view;

		[Inject(Id = "supplies_in_room_fx")]
		protected ObjectPool suppliesFx;

		[Inject(Id = "materials_in_room_fx")]
		protected PoolByType materialsFx;

		[Inject(Id = "resources_collection_tap_fx")]
		protected ObjectPool roomClickedFx;
		#endregion
		
		#region PRIVATE FIELDS
		
		[Inject]
		protected RoomSystem roomSystem;
		[Inject]
		private BaseCampController _baseCampController;
		[Inject]
		private AudioSystem _audioSystem;
		[Inject]
		private ResourcesController _resourcesController;
		[Inject]
		private StatesController _statesController;
		
		/// <summary>
		/// The pooled effect currently shown on the room, or null. ProduceResources and
		/// CollectResources test it to decide whether to provide or free an effect.
		/// </summary>
		protected GameObject resourcesAvailableFx;

		private float _timeElapsed;
		private bool _firstProduction;
		private bool _isVisible = true;
		
		/// <summary>
		/// Fraction of one production amount that must be stored before the effect appears; the
		/// threshold is applied in ProduceResources.
		/// </summary>
		[SerializeField]
		private float _CollectMinPercentage = 0.1f;

		#endregion
		
		#region PROPERTIES

		public bool HasResourcesToCollect { get; private set; }
		public bool IsForcedProduced { get; private set; }

		#endregion
		
		#region PUBLIC METHODS

		/// <summary>
		/// Forcing production shows the effect whatever the stored amount, and makes the next
		/// collection skip the room system's collect call.
		/// </summary>
		public void SetForceProduced(bool isforcedProduced)
		{
			IsForcedProduced = isforcedProduced;
			ProduceResources();
		}
		
		
		#endregion
		
		#region PRIVATE METHODS

		/// <summary>
		/// Materials effects come from a pool keyed by room size as width, "x", height, so a 2 by 3
		/// room uses key "2x3". Supplies use a single pool. The child particle system is cleared
		/// and restarted so a reused object does not carry old particles.
		/// </summary>
		protected GameObject ProvideFx(EResource resource, int width, int height)
		{
			GameObject pooledGo;

			switch (resource)
			{
				case EResource.Materials:
					pooledGo = materialsFx.Provide(width+"x"+height);
					break;
				case EResource.Supplies:
					pooledGo = suppliesFx.Provide();
					break;
				default:
					throw new System.Exception("Resource type " + resource + " has not built in support for showing an FX in ResourceProduction behaviour.");
			}
			
			var particles = (ParticleSystem) pooledGo.GetComponentInChildren(typeof(ParticleSystem));

			particles.Clear(true);
			particles.Play(true);

			return pooledGo;
		}
		
		/// <summary>
		/// Returns the effect to the pool ProvideFx took it from, so width and height must match
		/// the values used then. It also stops and clears the effect's particles.
		/// </summary>
		protected void FreeFx(EResource resource, int width, int height, GameObject fx)
		{
			var particles = fx.GetComponentInChildren(typeof(ParticleSystem)) as ParticleSystem;
			switch (resource)
			{
				case EResource.Materials:
					materialsFx.Free(width+"x"+height, fx);
					break;
				case EResource.Supplies:
					suppliesFx.Free(fx);
					break;
				default:
					throw new System.Exception("Resource type " + resource + " has not built in support for showing an FX in ResourceProduction behaviour.");
			}

			particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}
		
		public void ProduceResources()
		{
			ProduceResourcesLogic();

			// Production has already run above; visibility only decides whether the effect is
			// shown.
			if (!_isVisible)
			{
				return;
			}
			
			var rmodel = view.Model;
			rmodel.GetResourceStorage();
			var productionAmount = rmodel.GetProductionAmount();
			var resourceStoredAmount = rmodel.GetResourceStoredAmount();
			
			// Threshold example: production 50 and percentage 0.1 need more than 5 stored.
			// Production 5 gives 0.5, which Mathf.Max raises to 1, so more than 1 must be stored.
			if (IsForcedProduced || resourceStoredAmount > Mathf.Max(1, productionAmount * _CollectMinPercentage))
			{
				// An effect that is already shown is kept, so repeated ticks do not stack effects.
				if (resourcesAvailableFx == null)
				{
					resourcesAvailableFx = ProvideFx(resourceGenerated, rmodel.Width, rmodel.Height);

					resourcesAvailableFx.transform.position = transform.position;
                    HasResourcesToCollect = true;
				}
			}
			else if (resourcesAvailableFx != null)
			{
				FreeFx(resourceGenerated, rmodel.Width, rmodel.Height, resourcesAvailableFx);
				resourcesAvailableFx = null;
				HasResourcesToCollect = false;
			}
		}

		protected virtual void ProduceResourcesLogic()
		{
			roomSystem.ProduceResources(view.Model.Id);
		}

		public void CollectResources()
		{
			if (!IsForcedProduced)
			{
				CollectResourcesLogic();
			}
			var mainCamera = Camera.main;
			Camera uiCamera = UIManager.GetUICamera;
			// Projects the room's world position to the screen with the main camera and back into
			// the UI camera's world space, with z set to 0. The collect effect therefore starts
			// over the room as seen on screen.
			var tempPoint = uiCamera.ScreenToWorldPoint(mainCamera.WorldToScreenPoint(transform.position));
			_resourcesController.ShowCollectFX(resourceGenerated.ToString().ToLower(), new Vector3(tempPoint.x, tempPoint.y, 0));
			
			if (resourcesAvailableFx != null)
			{
				FreeFx(resourceGenerated, view.Model.Width, view.Model.Height, resourcesAvailableFx);
				resourcesAvailableFx = null;
			}
            HasResourcesToCollect = false;
            IsForcedProduced = false;

			PlayCollectSound(resourceGenerated);

			Debug.Log("Resources remaining in the room " + view.Model.Id + " = " + view.Model.GetResourceStoredAmount());
		}
		
		protected virtual void CollectResourcesLogic()
		{
			roomSystem.CollectResources(view.Model.Id);
		}

		protected void Update()
		{
			if (view.Model == null)
			{
				return;
			}
			
			var isManagementMode = _statesController.CurrentStateId == IState.EStateId.Management;
			
			// The !_firstProduction test makes the first management frame produce at once instead
			// of waiting a full period.
			if (isManagementMode && (_timeElapsed >= productionPeriod || !_firstProduction))
			{
				_firstProduction = true;
				
				_timeElapsed = 0;
				UpdateVisualFeedback();
			}
			else
			{
				_timeElapsed += Time.deltaTime;
			}
			
			// Keeps the effect on the room's current position each frame.
			if (resourcesAvailableFx != null)
			{
				resourcesAvailableFx.transform.position = transform.position;
			}
		}
		
		public void UpdateVisualFeedback()
		{
			if (view.Model == null)
			{
				return;
			}
			
			ProduceResources();
			
			if (resourcesAvailableFx != null)
			{
				resourcesAvailableFx.transform.position = transform.position;
			}
		}
		
		/// <summary>
		/// Stops and clears the particles at once, then returns the object to its pool after the
		/// delay, in seconds.
		/// </summary>
		private System.Collections.IEnumerator FreeDelayed(EResource resource, int width, int height, GameObject fx, float delay = 1.0f)
		{
			var particles = fx.GetComponentInChildren(typeof(ParticleSystem)) as ParticleSystem;
			particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
			
			yield return new WaitForSeconds(delay);
			
			switch (resource)
			{
				case EResource.Materials:
					materialsFx.Free(width+"x"+height, fx);
					break;
				case EResource.Supplies:
					suppliesFx.Free(fx);
					break;
				default:
					throw new System.Exception("Resource type " + resource + " has not built in support for showing an FX in ResourceProduction behaviour.");
			}
		}

		public void ShowVisuals()
		{
			_isVisible = true;
			ProduceResources();
		}
		/// <summary>
		/// Drops the effect but not production, since ProduceResources still runs its production
		/// step while hidden; ShowVisuals then re-evaluates whether the effect should appear.
		/// </summary>
		public void HideVisuals()
		{
			_isVisible = false;
			Clean();
		}

		/// <summary>
		/// Returns the current effect to the pool for its resource type and forgets it;
		/// HasResourcesToCollect is left as it is.
		/// </summary>
		public void Clean()
		{
			if (resourcesAvailableFx != null)
			{
				if (resourceGenerated == EResource.Materials)
				{
					materialsFx.Free(resourcesAvailableFx);
				}
				else
				{
					suppliesFx.Free(resourcesAvailableFx);
				}
				resourcesAvailableFx = null;
			}
		}
		
		/// <summary>
		/// Only materials and supplies have a sound; any other value plays nothing.
		/// </summary>
		public void PlayCollectSound(ResourcesProduction.EResource resource)
		{
			switch (resource)
			{
				case ResourcesProduction.EResource.Materials:
					_audioSystem.Play("UI-GetMaterials", AudioSystem.ECategory.UI, 1, AudioSystem.EPlayMode.Random, AudioSystem.EPriority.High);
					break;
				case ResourcesProduction.EResource.Supplies:
					_audioSystem.Play("UI-GetSupplies", AudioSystem.ECategory.UI, 1, AudioSystem.EPlayMode.Random, AudioSystem.EPriority.High);
					break;
			}
		}
		#endregion
	}
}
