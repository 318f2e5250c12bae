using UnityEngine;

public class ScrollBackground : MonoBehaviour
{
    public float speed = 0.5f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Offset grows with game time, so the texture needs repeat wrapping to keep tiling.
        Vector2 offset = new Vector2(Time.time * speed, 0);
        GetComponent<Renderer>().material.mainTextureOffset = offset;
    }
}
