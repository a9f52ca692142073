/*
 * Shows one arena reward: its icon, a colour for the character's rarity and a localized name. The
 * static model is asked for the character by the reward's id. Callers choose between normal and
 * greyscale materials with AsUnlocked and AsLocked.
 */
using Zaltanix.Core;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Arena;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.core.model.character;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Character = Zaltanix.Zombies.Model.Characters.Character;

namespace Zaltanix.Zombies.Views.Arenas
{
    public class ArenaRewardView : View<ArenaReward>
    {
        public Image rarityImage;
        public Image featuredImage;
        public LocalizedLabel nameLabel;
        
        [HeaderAttribute("Materials")]
        public Material normalMaterial;
        public Material greyscaleMaterial;
        
        [Inject] private IconManager _iconManager;
        [Inject] private GameStaticModel _staticModel;
        
        /// <summary>
        /// Only the materials change, so the sprite and rarity colour stay as Show set them.
        /// </summary>
        public void AsUnlocked()
        {
            featuredImage.material = normalMaterial;
            rarityImage.material = normalMaterial;
        }
        
        public void AsLocked()
        {
            featuredImage.material = greyscaleMaterial;
            rarityImage.material = greyscaleMaterial;
        }
        
        protected override void Show(ArenaReward model)
        {
            featuredImage.sprite = _iconManager.Get(model.RewardId);
            rarityImage.color = SelectColor(model);
            
            // The character's name is used as the localization key, in the label's own category.
            var iconStaticModel = _staticModel.GetCharacter(model.RewardId);
            nameLabel.key = iconStaticModel.name;
            nameLabel.Localize();
        }

        /// <summary>
        /// The character is looked up again here, and its rarity value is cast to ERarity to pick
        /// the colour.
        /// </summary>
        private Color SelectColor(ArenaReward reward)
        {
            var character = _staticModel.GetCharacter(reward.RewardId); 
            return Character.GetRarityColor((ERarity) character.rarity);
        }
    }
}
