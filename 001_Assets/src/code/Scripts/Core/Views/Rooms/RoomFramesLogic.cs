/*
 * Swaps the mesh of each frame MeshFilter for the level-specific mesh that the injected
 * RoomFramesController supplies for a room template. An "invisible" template is left untouched, a
 * negative level is treated as level 0, and a missing mesh list, frame, filter or mesh is logged
 * and skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class RoomFramesLogic : MonoBehaviour
{
    [Inject]
    private RoomFramesController _roomFramesController;

    // List of all the MeshFilters of this room.
    public List<MeshFilter> Frames;

    // Interface method to change the room meshes according to current level of unit.
    public void ReplaceFramesByLevel(string templateId, int level)
    {
        // No meshes for ID = Invisible
        if (templateId == "invisible")
        {
            return;
        }
        
        // Setting to Level 0 if negative
        if (level < 0)
        {
            level = 0;
        }

        var meshes = _roomFramesController.GetFramesByRoomType(templateId, level);
        if (meshes == null)
        {
            Debug.LogError($"No meshes setup for room {templateId} of level {level}. Check the RoomFramesController.");
            return;
        }

        // Frames pair with meshes by index, and meshIndex advances only after an assignment at a
        // frame index below the last mesh index, so extra frames reuse the last mesh: 3 frames and
        // 2 meshes give frame 0 mesh 0, frames 1 and 2 mesh 1.
        var meshIndex = 0;
        var maxIndex = meshes.Count - 1;
        for (var index = 0; index < Frames.Count; index++)
        {
            if (Frames[index] == null)
            {
                Debug.LogError($"Missing frame mesh for {templateId}");
                continue;
            }
            
            var frameMesh = Frames[index];
            var levelMesh = meshes[meshIndex];
            if (levelMesh == null)
            {
                Debug.LogError($"Missing mesh filter from RoomFramesController for {templateId} at level {level}");
                continue;
            }
            
            if (levelMesh.sharedMesh == null)
            {
                Debug.LogError($"Missing mesh from mesh by level from RoomFramesController for {templateId} at level {level}");    
                continue;
            }
            frameMesh.mesh = levelMesh.sharedMesh;
                
            if (index < maxIndex)
            {
                ++meshIndex;
            }
        }
    }
}
