/*
 * Sets the CanvasScaler's width/height match from the screen aspect, once in Awake. For example,
 * 1920x1080 (1.78) is not under the 1.5 default limit, so the match becomes 0.9; 1024x768 (1.33)
 * gets 0.4.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(CanvasScaler))]
public class CanvasScalerDynamic : MonoBehaviour {
    [SerializeField] float aspectRatioLimit = 1.5f;
    [SerializeField] float matchWidthOrHeightUnderLimit = 0.4f;
    [SerializeField] float matchWidthOrHeightAboveLimit = 0.9f;
    public void Awake() {
        CanvasScaler scaler = GetComponent<CanvasScaler>();
        

        float screenAspect = (float)Screen.width / (float)Screen.height;

        if (screenAspect < aspectRatioLimit) {
            scaler.matchWidthOrHeight = matchWidthOrHeightUnderLimit;
        } else {
            scaler.matchWidthOrHeight = matchWidthOrHeightAboveLimit;
        }

    }
}
