/*
 * Maps a room template id and a level to a list of mesh filters set up in the inspector. Each
 * RoomFramesByType holds one wrapped list per level, and GetFramesByRoomType picks the type's
 * entry and then the list for that level.
 */
using Zaltanix.Zombies.Utils;
using System.Collections.Generic;
using UnityEngine;

public class RoomFramesController : MonoBehaviour
{
    /// <summary>
    /// Wraps a list so that a list of lists can be serialized by Unity.
    /// </summary>
    [System.Serializable]
    public class MeshFilterListWrapper
    {
        public List<MeshFilter> MeshFilters;
    }

    [System.Serializable]
    public class RoomFramesByType
    {
        public string RoomType;
        public List<MeshFilterListWrapper> RoomFilters;
    }

    public List<RoomFramesByType> RoomFramesByTypeList;

    public List<MeshFilter> GetFramesByRoomType(string templateId, int roomLevel)
    {
        // The "invisible" template has no frames and returns null without logging.
        if (templateId == "invisible")
        {
            return null;
        }

        RoomFramesByType frameList = GetFrameList(templateId);

        if (frameList == null)
        {
            Debug.LogError("Room type " + templateId + " not setup in the frames controller.");
            return null;
        }

        // The level goes through Clamp with bounds 0 and the last index of RoomFilters before it
        // indexes the list.
        roomLevel = roomLevel.Clamp(0, frameList.RoomFilters.Count - 1);

        MeshFilterListWrapper meshFilters = frameList.RoomFilters[roomLevel];

        if (meshFilters == null)
        {
            Debug.LogError("Missing mesh filters for room of type " + templateId + " in the frames controller.");
            return null;
        }

        return meshFilters.MeshFilters;
    }

    private RoomFramesByType GetFrameList(string templateId)
    {
        // Returns the first entry whose RoomType equals the id, or null.
        return RoomFramesByTypeList.Find(x => x.RoomType == templateId);
    }
}
