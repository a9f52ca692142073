/*
 * Integration test, with a 30 second timeout, that registers a new user, builds item and inventory
 * objects from the local player's dynamic model, and checks crafting. TestRegister subscribes to
 * sync errors and starts DoTest only after registration succeeds. DoTest resolves the systems and
 * fills the warehouses, looks up the PLAYERBASE and EQUIPMENT inventories and runs TestCraftItem.
 * It passes after one second unless Fail has set _failed. The move, swap, remove and improve
 * coroutines each act on those inventories, wait, and read the slots back to compare.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix;
using zaltanix.corebase;
using zaltanix.corebase.calls.items;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.user;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zenject;

[IntegrationTest.DynamicTest("TestItem"), IntegrationTest.Timeout(30)]
public class TestItem : MonoBehaviour
{

    #region private fields

    private ItemSystem _itemSystem;
    private IWarehouse<Item> _itemWarehouse;
    private IWarehouse<Inventory>  _inventoryWarehouse;
    private IGameDynamicModel _gameDynamicModel;
    private IGameStaticModel _gameStaticModel;
    private DiContainer _container;
    private IMessageBusGlobalSubscriber _messageBus;
    private bool _failed;
    private Inventory inventory;
    private Inventory equipment;

    #endregion

    #region monobehaviour implementation

    void Start()
    {
        var context = FindObjectOfType<SceneContext>();
        _container = context.Container;

        TestRegister();        
    }

    #endregion

    #region	 private method

    private void TestRegister()
    {
        _messageBus = _container.Resolve<IMessageBusGlobalSubscriber>();
        _messageBus.SubscribeToGlobalBus<SyncErrorEvent>(OnSyncError);

        var call = _container.Resolve<CallUserRegister>();
        // The device name uses the current UTC time so each run registers as a fresh device.
        call.device = "EDITOR TEST DEVICE-" + System.DateTime.UtcNow;
        call.Call(callObject =>
        {
            StartCoroutine(DoTest());
        }, callObject =>
        {
            IntegrationTest.Fail("Login error");
        });
    }
    

    private void OnSyncError(IMessageBusEvent busEvent)
    {
        IntegrationTest.Fail("Sync error");
    }

    private IEnumerator DoTest()
    {
        _itemSystem = _container.Resolve<ItemSystem>();
        _itemWarehouse = _container.Resolve<IWarehouse<Item>>();
        _inventoryWarehouse = _container.Resolve<IWarehouse<Inventory>>();
        _gameDynamicModel = _container.Resolve<IGameDynamicModel>("localplayer");
        _gameStaticModel =  _container.Resolve<IGameStaticModel>();

        // The warehouses have to be filled first because the Find calls below read what
        // InitWarehouses registered.
        InitWarehouses();
        // GetInventoryByTemplateId returns the dynamic model, and its id is the key the inventory
        // was registered under.
        var inventoryDynamicModel = _gameDynamicModel.GetInventoryByTemplateId("PLAYERBASE");
        this.inventory = _inventoryWarehouse.Find(inventoryDynamicModel.id);
        inventoryDynamicModel = _gameDynamicModel.GetInventoryByTemplateId("EQUIPMENT");
        this.equipment = _inventoryWarehouse.Find(inventoryDynamicModel.id);

        yield return StartCoroutine(TestCraftItem());
        // A failure inside TestCraftItem ends DoTest without Pass; the failure was already
        // reported through Fail.
        if (_failed == true) yield break;

        yield return new WaitForSeconds(1);
        IntegrationTest.Pass();
    }


    /// <summary>
    /// Items are registered and resolved before inventories because each inventory is initialised
    /// with the item warehouse. ResolvePending runs after each batch of Register calls.
    /// </summary>
    private void InitWarehouses()
    {
        foreach (var itemId in _gameDynamicModel.Items)
        {
            var itemDynamicModel = _gameDynamicModel.GetItem(itemId);
            var itemStaticModel = _gameStaticModel.GetItem(itemDynamicModel.templateId);
            // A new Item is resolved from the container for every id and then initialised from its
            // static template and its dynamic data.
            var item = _container.Resolve<Item>();
            item.Init(itemStaticModel, itemDynamicModel);
            _itemWarehouse.Register(itemId, item);
        }
        _itemWarehouse.ResolvePending();

        foreach (var inventoryId in _gameDynamicModel.Inventories)
        {
            var inventoryDynamicModel = _gameDynamicModel.GetInventory(inventoryId);
            var inventoryStaticModel = _gameStaticModel.GetInventory(inventoryDynamicModel.templateId);
            var inventoryModel = _container.Resolve<Inventory>();
            inventoryModel.Init(inventoryStaticModel, inventoryDynamicModel, _itemWarehouse,_gameDynamicModel);
            _inventoryWarehouse.Register(inventoryId, inventoryModel);
        }
        _inventoryWarehouse.ResolvePending();
    }

    private IEnumerator TestMove()
    {
        var originalItem = inventory.GetItemBySlotPosition(0);

        // Moves the item in slot 0 of the base inventory to slot 2 of equipment. It then checks by
        // reference that the same object now sits in that slot.
        var error = _itemSystem.Move(inventory.Id, 0, equipment.Id, 2);
        if (error != ErrorCodes.ItemsNone)
        {
            Fail("TestMove error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        var item = equipment.GetItemBySlotPosition(2);          
        if (item != originalItem) Fail("TestMove not same item");

        yield return new WaitForSeconds(0.2f);
    }

    private IEnumerator TestSwap()
    {
        var originalItem = inventory.GetItemBySlotPosition(1);

        // Swaps slots 1 and 3 within the base inventory; afterwards slot 3 must hold the object
        // that was in slot 1.
        var error = _itemSystem.Swap(inventory.Id, 1, 3);
        if (error != ErrorCodes.ItemsNone)
        {
            Fail("TestSwap error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        var item = inventory.GetItemBySlotPosition(3);
        if (item != originalItem) Fail("TestSwap not same item");

        yield return new WaitForSeconds(0.2f);
    }

    private IEnumerator TestRemove()
    {
        var originalItem = inventory.GetItemBySlotPosition(2);

        // Passing the item's full quantity removes the whole stack from slot 2, so the slot must
        // then read null.
        var error = _itemSystem.Remove(inventory.Id, 2, originalItem.Quantity);
        if (error != ErrorCodes.ItemsNone)
        {
            Fail("TestSwap error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        var item = inventory.GetItemBySlotPosition(2);
        if (item != null) Fail("TestSwap item shouldn't be in the slot");

        yield return new WaitForSeconds(0.2f);
    }

    private IEnumerator TestImprove()
    {
        // Improves the item in slot 0 of the inventory keyed "CRAFTING" and expects level 2
        // afterwards, so an item that starts at level 1 passes.
        var inventoryModel = _inventoryWarehouse.Find("CRAFTING");
        var item = inventoryModel.GetItemBySlotPosition(0);

        var error = _itemSystem.ImproveItem(item.Id, inventoryModel, null);
        if (error != ErrorCodes.ItemsNone)
        {
            Fail("TestSwap error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(0.5f);

        var item2= inventoryModel.GetItemBySlotPosition(0);
        if (item.Level != 2)
            Fail("TestImprove item level should be 2");
    }

    private IEnumerator TestCraftItem()
    {
        var inventoryModel = _inventoryWarehouse.Find("CRAFTING");
        // Crafts one ITEM_CRAFTING_2 into the CRAFTING inventory; only the returned error code
        // decides the outcome.
        var itemModel = _gameStaticModel.GetItem("ITEM_CRAFTING_2");
        var error = _itemSystem.CraftItem(itemModel.id, inventoryModel,null,1);
        if (error != ErrorCodes.ItemsNone)
        {
            Fail("TestSwap error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(0.5f);

        var item1 = inventoryModel.GetItemBySlotPosition(0);
    }

    /// <summary>
    /// Reports the failure to the test framework and sets _failed, which DoTest checks to skip
    /// Pass.
    /// </summary>
    private void Fail(string text)
    {
        IntegrationTest.Fail(text);
        _failed = true;
    }
    #endregion
}
