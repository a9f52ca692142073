/*
 * Shows the player's Elo through a resource label set to the "elo" resource, plus the arena badge
 * that matches it. Refresh shows the passed value, or the stored Elo when it gets the default of
 * -1.
 */
using Zaltanix.Zombies.Controllers.Arena;
using Zaltanix.Zombies.UI.Widgets;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Assets.Zaltanix.Zombies.UI.Widgets
{
    public class ArenaInfoWidget : MonoBehaviour
    {
        [SerializeField] private ResourceRelatedLabel _eloRelatedLabel  = null;
        [SerializeField] private Image                _arenaBadgeIcon    = null;
        
        [Inject] private zaltanix.corebase.user.UserController       _userController   = null;
        [Inject] private ArenaController             _arenaController = null;

        public void Refresh(int elo = -1)
        {
            _eloRelatedLabel.ResourceId = "elo";
            
            if (elo == -1)
            {
                _eloRelatedLabel.Amount = _userController.GetElo();
            }
            else
            {
                _eloRelatedLabel.Amount     = elo;
            }
            // The badge always comes from the user's stored Elo, even when Refresh was given an
            // explicit value. So a passed value changes only the number, not the icon.
            _arenaBadgeIcon.sprite      = _arenaController.FindArenaIcon(_userController.GetElo());
        }
    }
}
