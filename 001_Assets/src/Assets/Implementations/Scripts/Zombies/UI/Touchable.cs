/*
 * A UI Text subclass whose Awake only runs the base Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class Touchable : Text {

	protected override void Awake()
	{
        base.Awake();
	}
}
