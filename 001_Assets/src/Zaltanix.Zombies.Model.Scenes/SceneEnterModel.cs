/*
 * Describes how to enter a scene: a state name, a message and a main-menu state. Clear restores
 * state and message but leaves mainMenuState untouched.
 */
using Zaltanix.Zombies.UI;

namespace Zaltanix.Zombies.Model.Scenes
{
    public class SceneEnterModel
    {
        public string state;
        public string message;
        public UIController.EState mainMenuState;

        public SceneEnterModel()
        {
            Clear();
        }
        
        public void Clear()
        {
            state = "Management";
            message = null;
        }
    }
}
