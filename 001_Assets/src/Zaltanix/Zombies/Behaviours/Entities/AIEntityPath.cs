using BehaviorDesigner.Runtime;
using System.Collections.Generic;
using UnityEngine;

// SharedVariables to transform a List<Vector3> pathCache [PATH] into a variable used in behaviour trees

public class SharedPath : SharedVariable<List<Vector3>>
{
    /// <summary>
    /// Starts with an empty list rather than null when created without a value.
    /// </summary>
    public SharedPath()
    {
        Value = new List<Vector3>();
    }
    public static implicit operator SharedPath(List<Vector3> value)
    {
        return new SharedPath { Value = value };
    }
}
