/*
 * Holds a reference to a base view object, set in the Unity inspector.
 */
using UnityEngine;

public class CoreColliderLogic : MonoBehaviour
{
    public GameObject BaseViewObject;
}
