/*
 * Plain data holder grouping a target object with speed, scale and direction settings.
 */
using UnityEngine;

public class ObjectTuning
{
    public GameObject TargetObject;

    public float Speed;

    public float ShrinkSpeed;

    public float StartScale;

    public float FallSpeed;

    public float DriftSpeed;


    public int ScaleDirection;
}
