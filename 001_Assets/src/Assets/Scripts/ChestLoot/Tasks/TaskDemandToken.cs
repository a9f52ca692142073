/*
 * Startup task that broadcasts a token request event on the global message bus, then completes
 * immediately.
 */
using zaltanix.game.remotepush;
using zaltanix.taskmanager;
using Zaltanix.Kernel;
using Zenject;

public class TaskDemandToken : Task
{
    [Inject] IMessageBusGlobalSubscriber _messageBus;
    protected override void DoStart()
    {
        dontRunAgain = true;
        _messageBus.Notify<EventRequestToken>(new EventRequestToken());
        Complete();
    }
}
