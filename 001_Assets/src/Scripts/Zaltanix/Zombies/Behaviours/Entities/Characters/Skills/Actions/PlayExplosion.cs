/*
 * Behavior tree action whose start does nothing and whose every update returns Success straight
 * away.
 */
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

public class PlayExplosionAction : Action
{
    public override void OnStart()
    {
        return;
    }

    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Success;
    }
}
