using BehaviorDesigner.Runtime;

// SharedVariables to transform AIEntityController [SELF] and [TARGET] into variables used in behaviour trees

public class SharedAIEntityController : SharedVariable<Zaltanix.Zombies.Behaviours.AIEntityController>
{
    /// <summary>
    /// Wraps a controller in a new shared variable so it can be assigned directly.
    /// </summary>
    public static implicit operator SharedAIEntityController(Zaltanix.Zombies.Behaviours.AIEntityController value)
    {
        return new SharedAIEntityController { Value = value };
    }
}
