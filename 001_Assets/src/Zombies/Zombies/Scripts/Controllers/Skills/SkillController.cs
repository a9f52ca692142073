/*
 * Shows skill views for characters and ties each character's skill to that character's scene view.
 * At Initialize it stores the ratio of the canvas reference resolution to the screen size. It also
 * forwards move-and-execute requests to a character view's AI controller.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Pathfinder;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Skills;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.Controllers.Skills
{
    public class SkillController : PooledController<Character, SkillView>
    {
        [Inject] protected CharactersController CharacterController;
        [Inject] protected PathfinderController PathfinderController;
        [Inject] protected SquadController SquadController;
        [Inject] protected BaseCampController BaseCampController;
        [Inject] protected RoomController RoomController;

        public CanvasScaler CanvasScaler;

        private Vector2 _screenScaleFactor;

        public override void Initialize()
        {
            // Computed before base initialization: a 1920x1080 reference on a 960x540 screen gives
            // (2, 2). The value is not recomputed if the screen size changes later.
            _screenScaleFactor = new Vector2(CanvasScaler.referenceResolution.x / Screen.width, CanvasScaler.referenceResolution.y / Screen.height);

            base.Initialize();
        }

        public override SkillView Show(Character model)
        {
            SkillView view = base.Show(model);

            CharacterView charView = CharacterController.FindView(model);

            // The view's model is the character being shown, so its skill is associated with the
            // view found for that character.
            view.Model.Skill.AssociateTo(charView);
            return view;
        }

        public void MoveAndExecuteSkill(Skill model, CharacterView charView, int moveToPosX, int moveToPosY, bool roomTargeting)
        {
            // The target cell and the room-targeting flag go straight to the character view's AI
            // controller.
            charView.AiController.StartSkill(moveToPosX, moveToPosY, roomTargeting);
        }

        public Vector2 GetScreenScale()
        {
            return _screenScaleFactor;
        }
    }
}
