/*
 * Runs pathfinding through a pool of Seeker components. An idle seeker is reused; otherwise a new
 * one is created on its own GameObject under the container. Nothing here removes seekers, so the
 * pool grows to the largest number of requests pending at once.
 */
using System.Collections.Generic;
using System;
using Zaltanix.Zombies.Utils.Input;
using Pathfinding;
using UnityEngine;

namespace Zaltanix.Zombies.Systems
{
    public class PathSystem
    {
        private List<Seeker> _seekers;
        private Transform _seekerContainer;
        
        public PathSystem(Transform seekerContainer)
        {
            this._seekers = new List<Seeker>();
            this._seekerContainer = seekerContainer;
        }
        public bool SetupForGrid(MouseToGrid grid)
        {
            return true;
        }

        public void CalculatePath(Vector3 originPosition, Vector3 targetPosition, Action<List<Vector3>> onFinished)
        {
            Seeker seeker = Provide();
            // The caller receives only the path's list of world points. A seeker stays busy until
            // its request completes.
            seeker.StartPath(originPosition, targetPosition, (path) => { onFinished.Invoke(path.vectorPath); });
        }
        

        private Seeker Expand()
        {
            // The name uses the count before the add, so the first seeker is named "Seeker 0".
            GameObject seekerGO = new GameObject("Seeker " + this._seekers.Count);
            Seeker seeker = seekerGO.AddComponent<Seeker>();
            seekerGO.transform.SetParent(this._seekerContainer);
            this._seekers.Add(seeker);
            
            return seeker;
        }
        private Seeker Provide()
        {
            foreach (var seeker in this._seekers)
            {
                // A seeker counts as free once IsDone reports that it has no path pending.
                if (seeker.IsDone())
                    return seeker;
            }

            return this.Expand();
        }
        
    }
}
