/*
 * IMGUI test panel for chat presence. After injection it shows an id field and a button that asks
 * a fresh ChatIsConnected whether that user is connected, passing 5f, then displays the last
 * answer.
 */
using zaltanix.chat;
using UnityEngine;
using Zenject;

public class ChatGUITest : MonoBehaviour
{
    [Inject]
    private PhotonChatController chat;

    [Inject]
    private ChatIsConnected.Factory factoryIsConnected;

    private bool showMenu;
    private bool trying;

    private bool lastResult;

    private string id = "ID";

    [Inject]
    private void OnInject()
    {
        // showMenu is set only here, so OnGUI draws nothing until the injected factory is
        // available.
        showMenu = true;
    }

    private void OnGUI()
    {
        if(showMenu)
        {
            if(trying)
            {
                GUI.Label(new Rect(10f, 10f, 200f, 40f), "Preguntando");
            }
            else
            {
                GUI.Label(new Rect(10f, 10f, 200f, 40f), "Last result = " + lastResult);

                id = GUI.TextField(new Rect(10, 50f, 200f, 40f), id);

                if (GUI.Button(new Rect(10f, 100f, 200f, 40f), "Preguntar"))
                {
                    // trying replaces the form with a waiting label until one of the two callbacks
                    // records the result and clears it.
                    trying = true;
                    ChatIsConnected isConnected = factoryIsConnected.Create();

                    isConnected.IsUserConnected(id, 5f, () => { lastResult = true; trying = false; },() => { lastResult = false; trying = false; });
                }
            }
        }
    }
}
