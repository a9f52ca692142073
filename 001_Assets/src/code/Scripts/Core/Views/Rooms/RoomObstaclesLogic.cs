/*
 * Keeps a room's obstacles as a list of entries with an alive flag. Dead entries stay in the list
 * but are skipped when looking for the nearest target, while FreeView removes an entry outright.
 * Initialize must run before AddDoor when the list is null.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Zombies.Views.Obstacles;
using UnityEngine;

public class RoomObstaclesLogic : MonoBehaviour
{
    [Serializable]
    public class RoomObstacleElement
    {
        public ObstacleView View;
        public bool          IsAlive;

        public RoomObstacleElement(ObstacleView view)
        {
            View = view;
            IsAlive = true;
        }
    }

    public List<RoomObstacleElement> Obstacles;

    public void Initialize()
    {
        if (Obstacles == null)
        {
            Obstacles = new List<RoomObstacleElement>();
        }
    }

    public void AddDoor(ObstacleView view)
    {
        Obstacles.Add(new RoomObstacleElement(view));
    }

    /// <summary>
    /// Only the first entry matching the view is marked; an unknown view is ignored.
    /// </summary>
    public void SetObstacleAsDead(ObstacleView targetView)
    {
        var targetInfo = Obstacles.Find(x => x.View == targetView);
        if (targetInfo != null && targetInfo.IsAlive)
        {
            targetInfo.IsAlive = false;
        }
    }

    /// <summary>
    /// Returns the nearest alive obstacle strictly closer than 1000 units, or null when none is,
    /// including for an empty list.
    /// </summary>
    public ObstacleView GetCloserObstacle(Vector3 position)
    {
        ObstacleView selectedTarget = null;
        var shortestDistance = 1000f;
        for (var i = 0; i < Obstacles.Count; i++)
        {
            var obstacle = Obstacles[i];

            if (!obstacle.IsAlive)
            {
                continue;
            }

            var targetDistance = Vector3.Distance(obstacle.View.transform.position, position);
            if (targetDistance < shortestDistance)
            {
                shortestDistance = targetDistance;
                selectedTarget = obstacle.View;
            }
        }
        return selectedTarget;
    }

    /// <summary>
    /// Builds a new list of every view, dead ones included, and returns the same list that is
    /// written to views.
    /// </summary>
    public List<ObstacleView> GetObstacleViews(out List<ObstacleView> views, bool dynamics)
    {
        views = new List<ObstacleView>();
        for (var i = 0; i < Obstacles.Count; i++)
        {
            views.Add(Obstacles[i].View);
        }

        return views;
    }

    /// <summary>
    /// Removes the first matching entry and reports whether one was found.
    /// </summary>
    public bool FreeView(ObstacleView view)
    {
        var targetInfo = Obstacles.Find(x => x.View == view);

        if (targetInfo != null)
        {
            Obstacles.Remove(targetInfo);
            return true;
        }

        return false;
    }
}
