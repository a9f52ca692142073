/*
 * Extends the core chat message with a settable Id so it can serve as an IModel.
 */
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Zombies.Model.Chat
{
	public class ChatMessage : zaltanix.core.game.chat.ChatMessage, IModel
	{
		public string Id { get; set; }
	}
}
