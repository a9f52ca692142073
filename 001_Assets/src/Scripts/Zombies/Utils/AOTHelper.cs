/*
 * The constructor subscribes a log-only handler for SyncErrorEvent, notifies the bus with a new
 * event and unsubscribes, which references those generic message-bus methods for that event type
 * in code.
 */
using Zaltanix.Messaging;
using Zenject;
using Zaltanix.Core.Account;
using System;
using zaltanix.corebase;
using zaltanix.levels;

namespace Zaltanix.Zombies.Utils {
	public class AOTHelper
	{
		IMessageBus _messageBus;
        SyncErrorEvent _erroEvent;

        public AOTHelper ()
		{
            this._erroEvent = new SyncErrorEvent();
            Action<IMessageBusEvent> asd = ((IMessageBusEvent evt ) => {
                UnityEngine.Debug.Log("Doing shit so AOT compiles this motherfucking class");
            });
            this._messageBus.Subscribe<SyncErrorEvent>(asd);
            this._messageBus.Notify<SyncErrorEvent>(this._erroEvent);
            this._messageBus.UnSubscribe<SyncErrorEvent>(asd);
        }
	}
}
