using System.Collections.Generic;
using System.Linq;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Host
{
    // The base-building menus.
    public static partial class Scenes
    {
        private static readonly string[] BaseMenus = { };

        static partial void ConfigureBase(SceneBuilder scene)
        {
            scene.Get<Zaltanix.Zombies.Tasks.TaskInitWarehouses>().Completed += task => PrintWarehouses();
            scene.Get<Zaltanix.Zombies.Tasks.TaskBuildCamp>().Completed += task => PrintBaseCamp(scene);
            RoomFramesController frames = scene.Get<RoomFramesController>();
            MeshFilter frame = scene.Add<MeshFilter>(scene.Child(frames.gameObject, "Frame"));
            frames.RoomFramesByTypeList = ProjectContext.Instance.Container.Resolve<GameStaticModel>().Rooms.Select(id => new RoomFramesController.RoomFramesByType
            {
                RoomType = id, RoomFilters = new List<RoomFramesController.MeshFilterListWrapper> {new RoomFramesController.MeshFilterListWrapper {MeshFilters = new List<MeshFilter> {frame}}}
            }).ToList();
        }

        // The base as TaskBuildCamp shows it: its sectors, rooms, exterior walls, doors and underground floor.
        private static void PrintBaseCamp(SceneBuilder scene)
        {
            BaseCamp camp = scene.Get<BaseCampController>().View.Model;
            UndergroundFloorController underground = scene.Get<UndergroundFloorController>();
            Debug.Log("Base camp: " + camp.Width + "x" + camp.Height + " sectors; rooms " + string.Join(", ", camp.Select(room => room.Id + " level " + room.Level + " at " + room.X + "," + room.Y))
                      + "; " + UnityEngine.Object.FindObjectsOfType<Zaltanix.Zombies.Views.Rooms.ExteriorWallView>().Length + " exterior walls; " + scene.Get<Zaltanix.Zombies.Controllers.Obstacles.DoorObstaclesController>().Count() + " doors; "
                      + underground.UndergroundTilePool.pooledElements.Count(element => element.IsUsed && element.SceneObject.activeSelf) + " underground tiles");
        }

        // What TaskInitWarehouses filled the warehouses with, from the shipped data and the player's state.
        private static void PrintWarehouses()
        {
            DiContainer project = ProjectContext.Instance.Container;
            Debug.Log("Warehouses: " + string.Join(", ", new[]
            {
                Count<zaltanix.buildings.Building>(project, "buildings"), Count<RoomModel>(project, "rooms"), Count<RoomImprovement>(project, "improvements"),
                Count<zaltanix.core.model.character.Character>(project, "characters"), Count<Zaltanix.Zombies.Model.Skills.Skill>(project, "skills"),
                Count<Zaltanix.Zombies.Model.Squads.Squad>(project, "squads"), Count<Zaltanix.Core.Game.Arenas.Arena>(project, "arenas"),
                Count<Zaltanix.Zombies.Model.Resources.Resource>(project, "resources")
            }));
        }

        private static string Count<T>(DiContainer container, string name)
        {
            IEnumerable<T> models = container.Resolve<IWarehouse<T>>();
            return models.Count() + " " + name;
        }
    }
}
