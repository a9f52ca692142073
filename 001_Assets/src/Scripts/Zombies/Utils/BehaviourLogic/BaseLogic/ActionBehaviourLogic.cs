/*
 * Dispatches one action according to the game's current state: OnAction reads the state id from
 * the states controller and invokes the delegate registered for that state.
 */
using Zaltanix.Zombies.Controllers;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.States;
using UnityEngine;
using Zenject;

public class ActionBehaviourLogic : MonoBehaviour
{
    [Inject]
    private BaseCampController _baseCampController;

    [Inject]
    private StatesController _statesController;

    /// <summary>
    /// Public delegates that other components assign; any of them may be left null.
    /// </summary>
    public System.Action OnManagement;
    public System.Action OnBuilding;
    public System.Action OnBattle;
    public System.Action OnEdit;
    public System.Action OnRoomInfo;

    public void OnAction() {
        string stateId = _statesController.CurrentStateId;

        // Ids must match exactly and case-sensitively; an unknown id or an unset delegate does
        // nothing.
        switch (stateId)
        {
            case "Management":
                if (OnManagement != null)
                    OnManagement();
                break;


            case "Building":
                if (OnBuilding != null)
                    OnBuilding();
                break;

            case "Battle":
                if (OnBattle != null)
                    OnBattle();
                break;

            case "Edit":
                if (OnEdit != null)
                    OnEdit();
                break;

            case "RoomInfo":
                if (OnRoomInfo != null)
                    OnRoomInfo();
                break;
        }


    }

    public void Update()
    {
    }

}
