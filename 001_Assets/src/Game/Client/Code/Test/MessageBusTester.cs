/*
 * MonoBehaviour whose Start and Update hooks are both empty, so it has no effect.
 */
using UnityEngine;

public class MessageBusTester : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
