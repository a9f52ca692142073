using zaltanix.chat;

public class ChatCommandIsAlive : ChatCommandExtensionBase
{
    public const string Question = "ISALIVE";
    public const string Answer = "ALIVE";

    private void Awake()
    {
        OnPrivate(Question, (sender, message) => GetComponent<PhotonChatController>().SendPrivateCommand(sender, Answer));
    }
}
