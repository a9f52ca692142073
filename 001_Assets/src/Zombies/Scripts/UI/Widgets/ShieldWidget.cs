/*
 * Paints a shield from three sprites and tints only the inside layer with the given color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Zombies.UI.Widgets {
public class ShieldWidget : MonoBehaviour {
    [SerializeField]
    private Image _baseImage;
    [SerializeField]
    private Image _insideImage;
    [SerializeField]
    private Image _iconImage;

    /// <summary>
    /// Each call overwrites all three sprites and the inside tint.
    /// </summary>
    public void Initialize(Sprite baseSprite, Sprite insideSprite, Sprite iconSprite, Color insideColor) {
        _baseImage.sprite = baseSprite;
        _insideImage.sprite = insideSprite;
        _insideImage.color = insideColor;
        _iconImage.sprite = iconSprite;
    }
}
}
