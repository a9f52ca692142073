/*
 * On each frame the Escape key goes down, which Unity also reports for the Android back button, an
 * AndroidBackButtonEvent is published on the injected message bus.
 */
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.UI.Events;
using Zaltanix.Messaging;

namespace Zaltanix.Zombies.Utils
{
    public class AndroidBackButtonHandler : MonoBehaviour
    {
        [Inject]
        private IMessageBus _messageBus;

        void Update()
        {
            if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
                _messageBus.Notify<AndroidBackButtonEvent>(new AndroidBackButtonEvent());
        }
    }
}
