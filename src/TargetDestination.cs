using UnityEngine;
/// <summary>
/// One stop on the level's route, in driving order. hasCompleted is set once the route moves past it.
/// </summary>
public class TargetDestination
{
    public Transform target;
    public bool hasCompleted;

    public TargetDestination(Transform target)
    {
        this.target = target;
    }
}
