/*
 * Integration test, with a 60 second timeout, that registers a new user with the server and then
 * exercises the in-box system. Start takes the scene container and calls TestRegister.
 * TestRegister subscribes to global sync errors, any one of which fails the test, and starts
 * DoTest only from the register call's success callback. DoTest logs the message count and the
 * first message's details, claims that message, lists every id in sorted order with its
 * expiration, and passes after one second. The building coroutines each follow a create, wait,
 * verify and complete pattern against a building system and warehouse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Factories.Buildings;
using Zaltanix.Core.Game.Model.Rewards;
using zaltanix;
using zaltanix.buildings;
using zaltanix.core.messaging;
using zaltanix.corebase;
using zaltanix.corebase.calls;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inbox;
using zaltanix.coreserver.calls.user;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zenject;

[IntegrationTest.DynamicTest("TestInBox"), IntegrationTest.Timeout(60)]
public class TestInBox : MonoBehaviour
{

    [Inject]
    private CoreInBoxSystem coreInBoxSystem;

    [Inject]
    private UserController _userController;
    
    #region private fields

    private BuildingSystem _buildingSystem;
    private IWarehouse<Building> _buildingWarehouse;
    private DiContainer _container;
    /// <summary>
    /// Set to true by Fail and reset to false in Start.
    /// </summary>
    private bool _failed;
    private IMessageBusGlobalSubscriber _messageBus;
    private IGameDynamicModel _gameDynamicModel;
    private IGameStaticModel _gameStaticModel;
    private IWarehouse<zaltanix.core.model.character.Character> _characterWarehouse;
    private zaltanix.core.model.character.ICharacterFactory<zaltanix.core.model.character.Character, zaltanix.core.model.character.CharacterStaticModel, zaltanix.core.model.character.CharacterDynamicModel> _characterFactory;

    #endregion

    #region monobehaviour implementation

    void Start()
    {
        var context = FindObjectOfType<SceneContext>();
        _container = context.Container;
        _failed = false;
        TestRegister();
    }

    #endregion

    #region	 private method

    private void TestRegister()
    {
        _messageBus = _container.Resolve<IMessageBusGlobalSubscriber>();
        _messageBus.SubscribeToGlobalBus<SyncErrorEvent>(OnSyncError);

        var call = _container.Resolve<CallUserRegister>();
        // The device string combines the current UTC time with a random number from 0 to 999, so
        // each run registers as a new device.
        call.device = "EDITOR TEST DEVICE-" + DateTime.UtcNow + "-" + UnityEngine.Random.Range(0, 1000);
        // The first lambda handles success and the second handles failure. DoTest starts only
        // after registration succeeds because it reads the local player's model.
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
        // The dynamic model is resolved by the id "localplayer". The user controller and in-box
        // system are then taken from the container again, replacing the injected values.
        this._gameDynamicModel = _container.Resolve<IGameDynamicModel>("localplayer");
		this._userController  = _container.Resolve<UserController>();
        coreInBoxSystem = _container.Resolve<CoreInBoxSystem>();

        Debug.Log("MessageCount " + coreInBoxSystem.GetMessageCount());

        var messages = coreInBoxSystem.GetMessagesIds();
        // Only the first id is inspected and claimed; with no messages this block is skipped and
        // only the sorted listing runs.
        if (messages.Count > 0)
        {
            Debug.Log("MESSAGE index0 = " + messages[0]);
            var model = coreInBoxSystem.GetMessage(messages[0]);
            Debug.Log("TITULO " + model.title.GetText());
            Debug.Log("FROM: " + model.from);
            Debug.Log("LOOT " + model.body.loot.Length);
            // Logs each loot entry's json and value in order; an empty loot array logs only the
            // count of 0.
            for (int i = 0; i < model.body.loot.Length; i++)
            {
                Debug.Log("LOOT " + model.body.loot[i].json + "  " + model.body.loot[i].value);
            }

            // Gold and gems are logged before the claim, and again in whichever claim callback
            // runs, so the reward can be compared in the log.
            Debug.Log("GOLD " + _userController.GetResourceAmount("gold"));
            Debug.Log("GEM " + _userController.GetResourceAmount("gems"));

            coreInBoxSystem.Claim(model.id, OnClaimOk, OnClaimError);

        }

        var sorted = coreInBoxSystem.GetSortedMessagesIds();
        for (int i = 0; i < sorted.Count; i++)
        {
            // Each sorted id is looked up again with GetMessage to read its expiration.
            Debug.Log("SORTED ID " + sorted[i] + "  EXPIRATION "+ coreInBoxSystem.GetMessage(sorted[i]).expiration);
        }

        // The one-second wait lets a claim callback that arrives within that time log before Pass
        // ends the test.
        yield return new WaitForSeconds(1);
		IntegrationTest.Pass();		
	}


    /// <summary>
    /// Success callback for the claim: logs gold and gems after the reward was applied.
    /// </summary>
    private void OnClaimOk(CallInBoxClaim call)
    {
        Debug.Log("CLAIM OK");
        Debug.Log("GOLD " + _userController.GetResourceAmount("gold"));
        Debug.Log("GEM " + _userController.GetResourceAmount("gems"));
    }

    /// <summary>
    /// Error callback for the claim: logs the call's error code and the unchanged gold and gem
    /// amounts.
    /// </summary>
    private void OnClaimError(CallInBoxClaim call)
    {
        Debug.Log("CLAIM ERROR " + call.errorCode);
        Debug.Log("GOLD " + _userController.GetResourceAmount("gold"));
        Debug.Log("GEM " + _userController.GetResourceAmount("gems"));
    }


    /// <summary>
    /// Creates a TOWER under a new id and checks after 0.2 s that the warehouse holds it with that
    /// id and template. It then advances time until construction completes and finishes it. Finally
    /// it starts a build from the current level and expects the building to be under construction
    /// at level 1.
    /// </summary>
    private IEnumerator TestBuild()
    {
        var templateId = "TOWER";
        var buildingId = _buildingSystem.GetNewBuildingId(templateId);

        var error = _buildingSystem.Create(buildingId, templateId, true);
        if (error != ErrorCodes.BuildingsNone)
        {

            Fail("TestBuild Create error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        var building = _buildingWarehouse.Find(buildingId);
        if (building == null || building.Id != buildingId || building.TemplateId != templateId)
        {
            Fail("TestBuild Invalid building");
            yield break;
        }

        // The loop ends once the building is no longer building or completion is reported;
        // UpdateTime runs after each frame's yield.
        while (building.IsBuilding && !_buildingSystem.CheckBuildCompletion(building.Id))
        {
            yield return null;
            _buildingSystem.UpdateTime();
        }

        error = _buildingSystem.FinishBuild(buildingId, true);
        if (error != ErrorCodes.BuildingsNone)
        {

            Fail("TestBuild Finish error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        error = _buildingSystem.Build(buildingId, building.Level, true);
        // The same building object is checked right after Build, so its fields have to reflect the
        // new construction straight away.
        if (error != ErrorCodes.BuildingsNone || building.IsBuilding == false || building.Level != 1)
        {

            Fail("TestBuild Build error: " + error + ", isBuilding: " + building.IsBuilding + ", level: " + building.Level);
            yield break;
        }

        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Runs the same create and complete steps for TEST_MINE, then boosts production and waits one
    /// second. The test then requires a positive amount from CollectResources; zero or less fails.
    /// </summary>
    private IEnumerator TestCollect()
    {
        var templateId = "TEST_MINE";
        var buildingId = _buildingSystem.GetNewBuildingId(templateId);

        var error = _buildingSystem.Create(buildingId, templateId, true);
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestCollect Create error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        var building = _buildingWarehouse.Find(buildingId);
        if (building == null || building.Id != buildingId || building.TemplateId != templateId)
        {
            Fail("TestCollect Invalid building");
            yield break;
        }

        while (building.IsBuilding && !_buildingSystem.CheckBuildCompletion(building.Id))
        {
            yield return null;
            _buildingSystem.UpdateTime();
        }

        error = _buildingSystem.FinishBuild(buildingId, true);
        if (error != ErrorCodes.BuildingsNone)
        {

            Fail("TestCollect Finish error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        error = _buildingSystem.BoostProduction(buildingId);
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestCollect Finish error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(1);

        var resourcesCollected = _buildingSystem.CollectResources(buildingId);
        if (resourcesCollected <= 0)
        {
            Fail("TestCollect resourcesCollected: " + resourcesCollected);
            yield break;
        }
    }

    /// <summary>
    /// CreateInstantly has to leave the building out of construction: IsBuilding being true after
    /// 0.2 s counts as a failure.
    /// </summary>
    private IEnumerator TestCreateInstantly()
    {
        Debug.LogWarning("TestCreateInstantly");

        var templateId = "SAWMILL";
        var buildingId = _buildingSystem.GetNewBuildingId(templateId);

        var error = _buildingSystem.CreateInstantly(buildingId, templateId, true);
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestCreateInstantly Create error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        var building = _buildingWarehouse.Find(buildingId);
        if (building == null || building.Id != buildingId || building.TemplateId != templateId || building.IsBuilding == true)
        {
            Fail("TestCreateInstantly Invalid building");
            yield break;
        }
    }

    /// <summary>
    /// Creates a TEST_MINE the normal way, then completes construction at once with
    /// FinishBuildInstantly, with no time updates in between; any error code other than
    /// BuildingsNone fails.
    /// </summary>
    private IEnumerator TestFinishBuildInstantly()
    {
        Debug.LogWarning("TestFinishBuildInstantly");

        var templateId = "TEST_MINE";
        var buildingId = _buildingSystem.GetNewBuildingId(templateId);

        var error = _buildingSystem.Create(buildingId, templateId, true);
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestFinishBuildInstantly Create error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        var building = _buildingWarehouse.Find(buildingId);
        if (building == null || building.Id != buildingId || building.TemplateId != templateId)
        {
            Fail("TestFinishBuildInstantly Invalid building");
            yield break;
        }

        error = _buildingSystem.FinishBuildInstantly(buildingId, true);
        if (error != ErrorCodes.BuildingsNone)
        {

            Fail("TestFinishBuildInstantly Finish error: " + error);
            yield break;
        }
    }

    /// <summary>
    /// Reports the failure to the test framework and records it in _failed, so a caller can stop
    /// early.
    /// </summary>
    private void Fail(string text)
    {
        IntegrationTest.Fail(text);
        _failed = true;
    }
    #endregion
}
