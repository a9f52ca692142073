/*
 * Exposes a list of hand pivot objects, set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZombieWeaponPivotsHelper : MonoBehaviour {
    public List<GameObject> HandPivotsList;
}
