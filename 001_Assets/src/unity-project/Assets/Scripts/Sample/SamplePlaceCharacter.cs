/*
 * Sample that places a character on an AR hit point. Start hides the character and starts
 * ARManager with an IOSARKitEngine. Update moves the character to the point found under the first
 * touch.
 */
using UnityEngine;
using zaltanix.ar;

public class SamplePlaceCharacter : MonoBehaviour
{
    public Transform myCharacter;
    public ARManager arManager;

	void Start ()
    {
        myCharacter.gameObject.SetActive(false);
        // This replaces whatever engine was injected into the manager.
        arManager.SetEngine(new IOSARKitEngine());
        arManager.StartEngine();
	}
	
    /// <summary>
    /// Show character in the spot when player touch it
    /// </summary>
	void Update ()
    {
		if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
            {
                Transform hitPoint = arManager.CanPlaceAt(touch.position);

                // A null transform means no placeable spot, so the character keeps its last pose
                // or stays hidden.
                if (hitPoint != null)
                {
                    myCharacter.gameObject.SetActive(true);

                    myCharacter.position = hitPoint.position;

                    myCharacter.rotation = hitPoint.rotation;
                }
            }
        }
	}
}
