/*
 * Builds a level-0 character from a static model and shows its view under this transform for a
 * dedicated camera, whose render texture other code can read. SetCharacter must come first to pick
 * the model and faction. Initialize then creates the view once, and Show turns the camera on only
 * after that. Hide and Clean free the view and reset all state, and both Initialize and Show fall
 * back to Clean when nothing is set up.
 */
using Zaltanix.Frameworks.Extensions;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Views.Characters;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Utils
{
    public class CharacterCamera : MonoBehaviour
    {
        [SerializeField] private Camera _characterCamera;
        [Inject] private zaltanix.corebase.IGameStaticModel _gameStaticModel;
        [Inject(Id = "player")] private Faction _playerFaction;
        [Inject(Id = "rival")] private Faction _rivalFaction;
        [Inject] private CharactersController _characterController;

        private CharacterStaticModel _characterStaticModel;
        private CharacterView _characterView;
        private bool _isInitialized;
        private bool _isAlly;

        public void Initialize()
        {
            // Without a static model there is nothing to build, so any leftover view is freed
            // instead.
            if (_characterStaticModel == null)
            {
                Clean();
                return;
            }
            
            // Keeps repeated calls from creating a second view.
            if (_isInitialized) return;

            var dynModel = new CharacterDynamicModel()
            {
                level = 0
            };

            var character = new Model.Characters.Character(_characterStaticModel, dynModel, _gameStaticModel.GetLeveling(),
                new System.Collections.Generic.Dictionary<string, zaltanix.corebase.Inventory>())
            {
                Faction = _isAlly ? _playerFaction : _rivalFaction
            };

            _characterView = _characterController.Show(character, transform);

            // Moves the view to a fixed point far out on the x axis and turns it half around the y
            // axis.
            _characterView.transform.position = new Vector3(-1000f, -1.2f, -19.5f);
            _characterView.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            _isInitialized = true;
        }

        public void Show()
        {
            if (_isInitialized == false)
            {
                Clean();
                return;
            }

            if (_characterCamera != null) _characterCamera.gameObject.SetActive(true);
        }

        public void Hide()
        {
            if (_characterCamera != null) _characterCamera.gameObject.SetActive(false);
            Clean();
        }

        public void Clean()
        {
            if (_characterView != null)
            {
                _characterController.FreeView(_characterView);
                _characterView = null;
            }

            // Clean also drops the static model, so SetCharacter must be called again before the
            // next Initialize.
            if (_characterStaticModel != null) _characterStaticModel = null;

            _isInitialized = false;
        }

        public RenderTexture GetRenderTexture()
        {
            if (_characterCamera != null) return _characterCamera.targetTexture;
            return null;
        }

        public void SetCharacter(string characterStaticId, bool isAlly = true)
        {
            // The as-cast gives null for any other model type, which makes a later Initialize
            // clean up instead of building.
            _characterStaticModel = _gameStaticModel.GetCharacter(characterStaticId) as CharacterStaticModel;
            _isAlly = isAlly;
        }
    }
}
