/*
 * Applies targetFPS as the application frame-rate target at start and shows a smoothed frame time
 * and rate in a Text label each frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FpsCounter : MonoBehaviour {
    public int targetFPS;

    private float deltaTime = 0.0f;
    public Text FpsCounterText;

    void Start() {
        Application.targetFrameRate = targetFPS;
    }

    void Update() {
        // Exponential moving average: each frame moves the stored delta 10% of the way toward the
        // latest frame time.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        FpsCounterText.text = text;
    }
}
