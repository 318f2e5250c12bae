using UnityEngine;

/// <summary>
/// Plain data holder; unset fields keep the C# defaults of zero and null.
/// </summary>
public class ObjectTuning
{
    public GameObject TargetObject;

    public float Speed;

    public float MinDelay;

    public float MaxDelay;

    public float Spacing;

    public float Scale;


    public int RepeatCount;
}
