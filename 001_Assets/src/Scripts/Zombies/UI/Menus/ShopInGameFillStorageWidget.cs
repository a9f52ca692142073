/*
 * Shows and sells an in-game offer that fills the player's storage of one resource in exchange for
 * premium currency. At initialization and again on each click, it prices the fill from storage
 * capacity and the player's current amount. Partial mode uses a fixed fraction of capacity and
 * Full mode uses the space still free. When the price is zero the widget hides itself and turns
 * grey. Clicking opens a confirmation popup, and accepting runs the gems check and sends the fill
 * call behind a loading popup; on success it reports analytics and invokes the purchase callback.
 */
namespace Zaltanix.Assets.Zaltanix.Zombies.UI.Menus.BuildMenu
{
  using zaltanix.buildings;
  using zaltanix.coreserver.calls;
  using zaltanix.coreserver.calls.user;
  using global::Zaltanix.Core.Analytics;
  using global::Zaltanix.Core.Game.AssetsProviders;
  using global::Zaltanix.Core.Game.Utils.ExtensionMethods;
  using global::Zaltanix.Zombies.Controllers.Resources;
  using global::Zaltanix.Zombies.UI.Menus;
  using global::Zaltanix.Zombies.UI.Widgets;
  using global::Zaltanix.Zombies.Utils.Data;
  using global::Zaltanix.Zombies.Utils.Localization;
  using TMPro;
  using UnityEngine;
  using UnityEngine.UI;
  using Zenject;

  public class ShopInGameFillStorageWidget : Widget
  {
    public delegate void OnPurchased();

    public enum EFillMode
    {
      Partial,
      Full
    }

    [Header("Parameters")]
    public EFillMode fillMode;
    public string resource;
    [Range(0, 1f)]
    public float fillAmount;

    [Header("References")]
    public TextMeshProUGUI fillAmountLabel;
    public TextMeshProUGUI costAmountLabel;
    public Image resourceIcon;
    public Image backgroundImage;

    [Header("Resources")]
    public Sprite materialsIconSprite;
    public Sprite materialsFullIconSprite;
    public Material greyscaleMaterial;

    [Inject]
    private BuildingSystem _buildingSystem;
    [Inject]
    private BuildingsController _buildingsController;
    [Inject]
    private zaltanix.corebase.user.UserController _userController;
    [Inject]
    private IAssetProvider _assetProvider;
    [Inject]
    private zaltanix.ui.MenuProvider _menuProvider;
    [Inject]
    private ResourcesController _resourcesController;
    [Inject]
    private zaltanix.inapp.IInGameSystem _inGameSystem;
    [Inject]
    private CallFactory _callFactory;
    [Inject]
    private IconManager _iconManager;
    [Inject]
    private IAnalyticsProvider _analyticsProvider;

    public bool IsInteractable { get; private set; }

    private OnPurchased _purchaseCallback;
    private int _costAmount;
    private int _amountToFill;
    private int _maxCapacity;

    public void SetPurchaseCallback(OnPurchased purchaseCallback)
    {
      _purchaseCallback = purchaseCallback;
    }

    protected override void InitializeWidget()
    {
      // _maxCapacity is refreshed only here, while the cost helpers read capacity again on every
      // call.
      _maxCapacity = _buildingSystem.GetMaxCapacity(resource);
      CalculateAmountRequired();

      if (_costAmount > 0)
      {
        base.gameObject.SetActive(true);
        resourceIcon.material = null;
        backgroundImage.material = null;
        costAmountLabel.text = _costAmount.ToDotSeparated();
        IsInteractable = true;
      }
      else
      {
        // With nothing to pay, the widget deactivates its own GameObject and reports itself as not
        // interactable.
        base.gameObject.SetActive(false);
        resourceIcon.material = greyscaleMaterial;
        backgroundImage.material = greyscaleMaterial;
        costAmountLabel.text = "0";
        IsInteractable = false;
      }
      // The fraction is shown as a percentage; for example, 0.25 becomes "25%".
      fillAmountLabel.text = fillAmount * 100 + "%";
    }

    protected void CalculateAmountRequired()
    {
      switch (fillMode)
      {
        case EFillMode.Partial:
          _costAmount = CalculatePremiumRequiredToFill(resource, fillAmount);
          // Example: a capacity of 1000 and a fillAmount of 0.25 give 250 units to fill.
          _amountToFill = Mathf.FloorToInt(_maxCapacity * fillAmount);
          resourceIcon.sprite = materialsIconSprite;
          break;
        case EFillMode.Full:
          // Full mode prices the free space. With capacity 1000 and 300 stored, 700 units are to
          // fill and the premium cost is computed for a fill fraction of 0.7.
          _costAmount = CalculatePremiumRequiredToFillRemaining(resource);
          _amountToFill = CalculateRemainingAmountToFill(resource);
          resourceIcon.sprite = materialsFullIconSprite;
          break;
        default:
          _costAmount = 0;
          _amountToFill = 0;
          resourceIcon.sprite = materialsIconSprite;
          break;
      }
    }

    protected override void CleanWidget()
    {
      resourceIcon.material = null;
      backgroundImage.material = null;
      // Resets the greyscale materials and the interactability that InitializeWidget sets for a
      // zero-cost widget.
      IsInteractable = true;
    }

    protected int CalculatePremiumRequiredToFill(string resourceId, float fill)
    {
      int capacity = _buildingSystem.GetMaxCapacity(resourceId);
      int remaininCapacity = _userController.View.Model.resources[resourceId].Value;
      float storagePercentage = (float)remaininCapacity / capacity;
      Debug.Log("Storage for " + resourceId + " is at " + storagePercentage * 100 + "% (" + remaininCapacity + "/" + capacity + ")");
      // remaininCapacity holds the player's current amount of the resource. The cost is zero once
      // the stored fraction is above the requested one; at exactly that fraction a price is still
      // computed. Example: with capacity 1000, 300 stored and fill 0.5, 0.3 is not above 0.5, so
      // ceil(1000 * 0.5) = 500 units are converted to premium.
      if (storagePercentage > fill)
      {
        return 0;
      }
      // The price covers the whole requested fraction of capacity, rounded up, and not only the
      // part missing from current storage.
      int final = _buildingsController.resources.CalculateConversionToPremium(resourceId, Mathf.CeilToInt(capacity * fill));
      return final;
    }

    protected int CalculatePremiumRequiredToFillRemaining(string resourceId)
    {
      int remaining = CalculateRemainingAmountToFill(resourceId);
      int capacity = _buildingSystem.GetMaxCapacity(resourceId);
      float fill = (float)remaining / capacity;
      return CalculatePremiumRequiredToFill(resourceId, fill);
    }

    protected int CalculateRemainingAmountToFill(string resourceId)
    {
      int capacity = _buildingSystem.GetMaxCapacity(resourceId);
      int remaininCapacity = _userController.View.Model.resources[resourceId].Value;
      // Free space is capacity minus the player's current amount, so it is negative if the amount
      // is above capacity.
      return capacity - remaininCapacity;
    }

    public void OnClicked()
    {
      // Recalculated on every click so the price reflects storage changes since initialization.
      CalculateAmountRequired();
      if (_costAmount > 0)
      {
        // Buy item
        ConfirmationPopup popup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
        popup.Initialize();
        popup.SetLocalPosition(Vector3.zero);
        popup.SetAcceptCallback(OnPurchaseAccepted);
        popup.SetCancelCallback(null);
        popup.SetDescription(Language.Get("UI_IN_GAME_CONFIRMATION"));
        popup.SetAcceptText(Language.Get("UI_ACCEPT"));
        popup.SetCancelText(Language.Get("UI_CANCEL"));
        popup.EnableCancelButton();
        popup.Show(false);
      }
    }

    public void OnPurchaseAccepted()
    {
      // The purchase steps run inside the callback passed to the gems check, together with the
      // current cost.
      _resourcesController.CheckResource("gems", _costAmount, delegate
      {
        LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
        loadingPopup.SetLocalPosition(Vector3.zero);
        loadingPopup.SetDescription(global::Zaltanix.Zombies.Utils.Localization.LocalizationSystem.Localize("UI_PURCHASE_LOADING"));
        loadingPopup.Initialize();
        loadingPopup.Show(false);

        CallUserFillWarehouse call = _callFactory.Create<CallUserFillWarehouse>();
        call.resource = resource;
        // The call sends the configured fillAmount fraction in both fill modes.
        call.percentage = fillAmount;
        call.Call(delegate (CallBase obj)
        {
          // Success
          SendPurchaseSuccessAnalytic(_costAmount, _amountToFill);
          loadingPopup.Hide(false);
          if (_purchaseCallback != null)
          {
            _purchaseCallback.Invoke();
          }
        },
        delegate (CallBase obj)
        {
          // Failure
          loadingPopup.Hide(false);
        });
      });
    }

    private void SendPurchaseSuccessAnalytic(int gemsCost, int materialsAmount)
    {
      // Example: resource "materials" with fillAmount 0.25 gives the item id "MATERIALS_FILL_25".
      string itemId = string.Format("{0}_FILL_{1}", resource.ToUpper(), fillAmount * 100);

      // The gems spent are reported as a sink under the premium resource id, and the filled amount
      // as a source of the resource; both use the Shop label.
      var gemsEvent = new ResourceEvent(ResourceEvent.EType.Sink, "Shop", itemId, gemsCost, _buildingsController.resources.GetPremiumId());
      _analyticsProvider.SendEvent(gemsEvent);

      var materialEvent = new ResourceEvent(ResourceEvent.EType.Source, "Shop", itemId, materialsAmount, resource);
      _analyticsProvider.SendEvent(materialEvent);

      // User levels design event
      var designParameters = new System.Collections.Generic.Dictionary<string, string>();
      var designLabels = new[] { "Shop", "Fill", resource };
      var designEvent = new DesignEvent(itemId, designParameters, designLabels);
      _analyticsProvider.SendEvent(designEvent);
    }
  }
}
