/*
 * Counts how many more rooms can still be built from the game's static room list, counting only
 * room types listed in the serialized category filter.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Systems.Rooms;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets.Notifications
{
public class BuildableRoomsCounter : MonoBehaviour, ICounter
{
    [SerializeField]
    private List<string> _categoriesFilter = null;

    [Inject] private GameStaticModel _gameStaticModel;
    [Inject] private RoomSystem _roomSystem;

    /// <summary>
    /// Returns 0 when either injected dependency is missing. Each matching room that passes
    /// CanBuild at level 0 adds the count RoomSystem reports up to the current maximum, so one
    /// template can add more than one.
    /// </summary>
    public int CalculateCount()
    {
        int count = 0; 
        
        if (_gameStaticModel == null)
        {
            return count;
        }

        if (_roomSystem == null)
        {
            return count;
        }

        foreach (var roomId in _gameStaticModel.Rooms)
        {
            var model = _gameStaticModel.GetRoom(roomId);
            if (model == null)
            {
                continue;
            }

            // Filter rooms by categories.
            if (!_categoriesFilter.Contains(model.type))
            {
                continue;
            }
            
            bool canBuild = _roomSystem.CanBuild(model, 0);
            if (canBuild)
            {
                count += _roomSystem.CalculateRoomsToBuildUntilCurrentMax(model);
            }
        }

        return count;
    }
}
}
