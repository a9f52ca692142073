using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Zaltanix.Frameworks.MVC;
using UnityEngine;

namespace Zaltanix.Zombies.Host
{
    // The pools a scene file gives each controller that shows views by type: one per room, improvement, character type... of the shipped data.
    public static class ScenePools
    {
        private static JObject _data;

        internal static JObject Data
        {
            get
            {
                if (_data == null)
                {
                    _data = new JObject();
                    foreach (string file in Directory.GetFiles(Path.Combine(Resources.root, "Data", "Static"), "*.json").OrderBy(f => f))
                    {
                        _data.Merge(JObject.Parse(File.ReadAllText(file)));
                    }
                }
                return _data;
            }
        }

        private static IEnumerable<string> Keys(string table)
        {
            return (Data[table] as JObject)?.Properties().Select(p => p.Name) ?? Enumerable.Empty<string>();
        }

        private static IEnumerable<string> Values(string table, string field)
        {
            return (Data[table] as JObject)?.Properties().Select(p => (string) p.Value[field]).Where(v => !string.IsNullOrEmpty(v)).Distinct() ?? Enumerable.Empty<string>();
        }

        // A key's view, or its family's (supermarket_a and _b show as SupermarketView), or the fallback.
        private static Type View(string key, string suffix, string fallback)
        {
            string[] parts = key.Split('_').Select(part => part.Length == 0 ? part : char.ToUpperInvariant(part[0]) + part.Substring(1)).ToArray();
            string pascal = string.Concat(parts);
            return SceneBuilder.FindType(pascal + suffix) ?? SceneBuilder.FindType(pascal + "Room" + suffix) ?? SceneBuilder.FindType(parts[0] + suffix) ?? SceneBuilder.FindType(fallback);
        }

        public static void Fill(SceneBuilder scene)
        {
            foreach (var controller in scene.GetAll<Zaltanix.Zombies.Controllers.Rooms.RoomController>())
            {
                Add(scene, controller, Keys("rooms").ToDictionary(key => key, key => View(key, "View", "RoomView")));
            }
            foreach (var controller in scene.GetAll<Zaltanix.Zombies.Controllers.Rooms.Improvements.RoomImprovementsController>())
            {
                Add(scene, controller, Keys("improvements").ToDictionary(key => key, key => View(key, "ImprovementView", "RoomImprovementView")), key => (string) Data["improvements"][key]["type"] == "Defense" ? "Defense" : null);
            }
            foreach (var controller in scene.GetAll<Zaltanix.Zombies.Controllers.Characters.CharactersController>())
            {
                Add(scene, controller, Values("characters", "type").ToDictionary(key => key, key => SceneBuilder.FindType(key == "zombie" ? "ZombieView" : "CharacterView")));
            }
            foreach (var installer in scene.GetAll<Zaltanix.Zombies.Installers.DIFxInstaller>())
            {
                foreach (var pool in new[] {installer.suppliesInRoomPool, installer.resourcesCollectionTapPool})
                {
                    pool.pooledObject = SceneBuilder.Prefab(typeof(ParticleSystem));
                }
            }
            foreach (var pools in scene.GetAll<Zaltanix.Zombies.Utils.Data.PoolByType>().Where(p => p.pools.Length == 0))
            {
                FillEffects(scene, pools, RoomSizes().Concat(EffectKeys));
            }
            foreach (var controller in scene.GetAll<Zaltanix.Zombies.Controllers.Factions.FactionsController>())
            {
                Add(scene, controller, new Dictionary<string, Type> {{"baseShieldCell", SceneBuilder.FindType("FactionCellView")}});
            }
        }

        // Blank effects: a pool per key, each clone holding a particle system that plays nothing.
        public static void FillEffects(SceneBuilder scene, Zaltanix.Zombies.Utils.Data.PoolByType pools, IEnumerable<string> keys)
        {
            GameObject effect = new GameObject("Effect");
            effect.AddComponent<ParticleSystem>();
            EngineLoop.MakeAsset(effect);
            pools.pools = keys.Select(key =>
            {
                var pool = scene.Add<Zaltanix.Core.Game.Utils.Pools.ObjectPool>(scene.Child(pools.gameObject, "Pool " + key));
                pool.pooledObject = effect;
                return new Zaltanix.Zombies.Utils.Data.PoolByTypeNode {Type = key, Pool = pool};
            }).ToArray();
        }

        // The kinds the game asks its typed pools for by name: wall pieces and named effects.
        private static readonly string[] EffectKeys = {"left", "right", "top_left", "top_right", "top_middle", "top_single", "ShowElement", "FX_BuffMusic", "FX_FlyingStar"};

        public static IEnumerable<string> RoomSizes()
        {
            return (Data["buildings"] as JObject)?.Properties().Select(p => (int) (p.Value["width"] ?? 1) + "x" + (int) (p.Value["height"] ?? 1)).Distinct() ?? Enumerable.Empty<string>();
        }

        private static void Add(SceneBuilder scene, PooledByTypeController controller, Dictionary<string, Type> views, Func<string, string> variant = null)
        {
            controller.Pools = views.Select(pair =>
            {
                GameObject node = scene.Child(controller.gameObject, "Pool " + pair.Key);
                GenericPooledController pool = scene.Add<GenericPooledController>(node);
                pool.Pool = scene.Pool(node, pair.Value, variant?.Invoke(pair.Key));
                return new PoolByTypeNode {Type = pair.Key, Pool = pool};
            }).ToArray();
        }
    }
}
