/*
 * Hands scene objects set in the Inspector to the Zenject container so UI code can inject them
 * instead of finding them itself. InstallBindings registers each reference once, when the context
 * installs. Controllers and cameras are bound as the given objects. The many ObjectPool fields are
 * each bound under a string id. Because they all share the ObjectPool type, a consumer gets the
 * right pool only by asking with the matching id, so a renamed id here must be renamed at every
 * injection point too.
 */
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Zombies.Controllers;
using Zaltanix.Zombies.Controllers.Ranking;
using Zaltanix.Zombies.Controllers.PvE;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Views.PvE;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIUIControllerInstaller : MonoInstaller
    {
        public UIController UIController;
        /// <summary>
        /// Bound under the id mainCamera, so consumers must request the CameraBoxedZoom with that
        /// id.
        /// </summary>
        public CameraBoxedZoom mainCamera;
        /// <summary>
        /// Both this and uiCamera are plain Camera references; only their ids tell them apart when
        /// injected.
        /// </summary>
        public Camera gachaCamera;
        public Camera uiCamera;

        [Header("Build Menu")]
        public ObjectPool buildMenuWidgetsPool;

        [Header("Shop Menu")]
        public ObjectPool shopInAppItemWidgetsPool;
        public ObjectPool shopInGameItemWidgetsPool;
        public ObjectPool shopGroupPool;
        public ObjectPool gachaShopItemWidgetsPool;
        public ObjectPool characterShopItemWidgetsPool;

        [Header("Factions")]
        public ObjectPool factionWidgetsPool;
        public ObjectPool colorTooglePool;
        public ObjectPool memberFactionPool;

        /// <summary>
        /// worldMapMenuEmenyWidgetPool is registered under the id worldMapMenuEnemyWidgets, not
        /// under its field name.
        /// </summary>
        [Header("World Map Menu")]
        public ObjectPool worldMapMenuEmenyWidgetPool;
        public ChaptersController chaptersController;

        [Header("Events")]
        public ObjectPool tireRewardPool;

        [Header("Ranking")]
        public RankingViewController _rankingController;

        [Header("Resources")]
        public ResourcesUIController _resourcesController;
        
        [Header("Utils")] public CharacterCamera _charactersCamera;

        public override void InstallBindings()
        {
            // No scope or source is given, so each request for a ChapterView builds a new one
            // rather than sharing an instance.
            Container.Bind<ChapterView>();
            // Registers the Inspector UIController under its own type and every interface it
            // implements, all pointing at that one object.
            Container.BindAllInterfacesAndSelf<UIController>().To<UIController>().FromInstance(UIController).AsSingle();
            //Build Menu Widget's Pool
            Container.BindAllInterfacesAndSelf<ObjectPool>().WithId("buildMenuWidgets").To<ObjectPool>()
                .FromInstance(buildMenuWidgetsPool);
            //Shop Menu
            //In app shop items' Pool
            Container.BindAllInterfacesAndSelf<ObjectPool>().WithId("shopInAppItemWidgets").To<ObjectPool>()
                .FromInstance(shopInAppItemWidgetsPool);
            //In game shop items' Pool
            Container.BindAllInterfacesAndSelf<ObjectPool>().WithId("shopInGameItemWidgets").To<ObjectPool>()
                .FromInstance(shopInGameItemWidgetsPool);
            //Groups in shop
            Container.BindAllInterfacesAndSelf<ObjectPool>().WithId("shopGroup").To<ObjectPool>()
                .FromInstance(shopGroupPool);
            // Like the other pools, these are found only through their ids; a request for
            // ObjectPool without an id matches none of these bindings.
            Container.BindAllInterfacesAndSelf<ObjectPool>().WithId("gachaShopItemWidgets").To<ObjectPool>()
                .FromInstance(gachaShopItemWidgetsPool);
            Container.BindAllInterfacesAndSelf<ObjectPool>().WithId("characterShopItemWidgets").To<ObjectPool>()
                .FromInstance(characterShopItemWidgetsPool);

            //WorldMap menu            
            Container.BindAllInterfacesAndSelf<ObjectPool>().WithId("worldMapMenuEnemyWidgets").To<ObjectPool>()
                .FromInstance(worldMapMenuEmenyWidgetPool);
            // Ranking and chapter controllers are scene instances bound AsSingle, so every
            // injection receives these exact objects.
            Container.BindAllInterfacesAndSelf<RankingViewController>().To<RankingViewController>().FromInstance(_rankingController).AsSingle();
            Container.BindAllInterfacesAndSelf<ChaptersController>().To<ChaptersController>().FromInstance(chaptersController).AsSingle();

            //Faction's pool
            Container.BindAllInterfacesAndSelf<ObjectPool>().WithId("factionPool").To<ObjectPool>()
                .FromInstance(factionWidgetsPool);
            // Colour-toggle and faction-member pools complete the faction set; both ids equal
            // their field names.
            Container.BindAllInterfacesAndSelf<ObjectPool>().WithId("colorTooglePool").To<ObjectPool>()
                .FromInstance(colorTooglePool);
            Container.BindAllInterfacesAndSelf<ObjectPool>().WithId("memberFactionPool").To<ObjectPool>()
                .FromInstance(memberFactionPool);
            //Events
            Container.BindAllInterfacesAndSelf<ObjectPool>().WithId("tireRewardPool").To<ObjectPool>()
                .FromInstance(tireRewardPool);

            //Cameras
            //Main Camera
            Container.Bind<CameraBoxedZoom>().WithId("mainCamera").FromInstance(mainCamera);
            Container.Bind<Camera>().WithId("gachaCamera").FromInstance(gachaCamera);
            Container.Bind<Camera>().WithId("uiCamera").FromInstance(uiCamera);

            //Resources            
            Container.Bind<ResourcesUIController>().FromInstance(_resourcesController).AsSingle();            

            //Utils
            Container.Bind<CharacterCamera>().FromInstance(_charactersCamera).AsSingle();
        }
    }
}
