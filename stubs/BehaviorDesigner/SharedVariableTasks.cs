// Stand-in for Behavior Designer's shared-variable tasks (the Behavior Designer asset is not available outside Unity).
namespace BehaviorDesigner.Runtime.Tasks.Unity.SharedVariables
{
    public class CompareSharedBool : Conditional
    {
        public SharedBool variable;
        public SharedBool compareTo;

        public override TaskStatus OnUpdate()
        {
            return variable.Value == compareTo.Value ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
