/*
 * Binds the chat settings and chat controller from Inspector fields as single instances, the
 * controller also under its interfaces. It also binds a factory that builds the model ChatMessage
 * when an IChatMessage is requested.
 */
using Zaltanix.Zombies.Model.Chat;
using zaltanix.core.game.chat;
using Zenject;
using ChatMessage = Zaltanix.Zombies.Model.Chat.ChatMessage;

namespace Zaltanix.Zombies.Installers
{
    public class DIChatInstaller : MonoInstaller
    {
        #region Inspector

        public ChatSettings chatSettings;
        public ChatController chatController;

        #endregion

        public override void InstallBindings()
        {
            Container.Bind<ChatSettings>().FromInstance(chatSettings).AsSingle();
            Container.BindAllInterfacesAndSelf<ChatController>().To<ChatController>().FromInstance(chatController).AsSingle();
            Container.BindFactory<IChatMessage, ChatMessageFactory>().To<ChatMessage>();
        }
    }
}
