/*
 * Binds the room improvement controllers assigned in the Inspector, plus a drag helper built by
 * the container, for injection into improvement code. The scene controllers are bound by their
 * concrete types. The improvement editor is the exception: it is also reachable through every
 * interface it implements.
 */
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Utils.Input;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIRoomImprovementsInstaller : MonoInstaller
    {
        public RoomImprovementsController roomImprovementsController;
        public RoomImprovementsBuildController roomImprovementsBuildController;
        public RoomImprovementViewController roomImprovementViewController;
        [SerializeField] private ImprovementEditorController _improvementEditorController;

        /// <summary>
        /// Header only groups the following field in the Inspector; the field is still bound like
        /// the others.
        /// </summary>
        [Header("Legacy")]
        public RoomImprovementsEditorController roomImprovementsEditorController;

        public override void InstallBindings() {
            // No scope is given, so each injection of SnappedDragOverGrid receives a freshly
            // constructed instance rather than a shared one.
            Container.Bind<SnappedDragOverGrid>().ToSelf();
            Container.Bind<RoomImprovementsController>().FromInstance(roomImprovementsController).AsSingle();
            Container.Bind<RoomImprovementsEditorController>().FromInstance(roomImprovementsEditorController).AsSingle();
            Container.Bind<RoomImprovementsBuildController>().FromInstance(roomImprovementsBuildController).AsSingle();
            Container.Bind<RoomImprovementViewController>().FromInstance(roomImprovementViewController).AsSingle();
            Container.BindAllInterfacesAndSelf<ImprovementEditorController>()
                .To<ImprovementEditorController>()
                .FromInstance(_improvementEditorController);
        }
    }
}
