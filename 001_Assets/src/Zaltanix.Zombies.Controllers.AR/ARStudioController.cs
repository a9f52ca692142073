using System;
using System.Collections.Generic;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Views.Characters;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Controllers.AR
{
    public class ARStudioController : MonoBehaviour, IDisposable
    {
        public Transform charactersParent;

        [Inject] private CharactersController _charactersController;

        private readonly List<CharacterView> _views = new List<CharacterView>();

        public CharacterView ShowCharacter(Character character, Vector3 position, Quaternion rotation)
        {
            CharacterView view = _charactersController.Show(character, charactersParent != null ? charactersParent : transform);
            if (view == null)
            {
                return null;
            }
            view.transform.position = position;
            view.transform.rotation = rotation;
            _views.Add(view);
            return view;
        }

        public void Dispose()
        {
            foreach (CharacterView view in _views)
            {
                _charactersController.FreeView(view);
            }
            _views.Clear();
        }
    }
}
