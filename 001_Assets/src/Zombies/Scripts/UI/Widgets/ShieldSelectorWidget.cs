/*
 * Sets up a shield choice button with its two sprites and its click action, skipping any reference
 * left unassigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Zombies.UI.Widgets {
public class ShieldSelectorWidget : MonoBehaviour {

    [SerializeField]
    private Image _baseImage;
    [SerializeField]
    private Image _insideImage;
    [SerializeField]
    private Button _button;


    public void Initialize(Sprite baseSprite, Sprite insideSprite, Action callback) {
        if(_baseImage != null) {
            _baseImage.sprite = baseSprite;
        }
        if(_insideImage != null) {
            _insideImage.sprite = insideSprite;
        }
        if(_button != null) {
            // Clearing first keeps repeated Initialize calls from stacking listeners; a null
            // callback leaves the button with none.
            _button.onClick.RemoveAllListeners();
            if(callback != null) {
                _button.onClick.AddListener(() => { callback(); });
            }
        }
    }
}
}
