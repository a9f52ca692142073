/*
 * Startup task that sets the chat controller's region from the device language, then completes.
 */
using zaltanix.core.game.chat;
using zaltanix.taskmanager;
using Zaltanix.Core.Game.Utils;
using Zenject;
using UnityEngine;

namespace zaltanix.game
{
	public class TaskInitRegionChat : Task
	{
		[Inject] private ChatController _chatController; 

		protected override void DoStart()
		{
			SystemLanguage systemLanguageRegion = LanguageUtil.GetDeviceLanguage();
			// The enum name, for example English, becomes the region string.
			string systemLanguage = systemLanguageRegion.ToString();
			
			_chatController.chatRegion = systemLanguage;
            Complete();
        }
	}
}
