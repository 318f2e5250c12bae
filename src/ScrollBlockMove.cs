using UnityEngine;

public class ScrollBlockMove : MonoBehaviour {

    int speed = 30;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        Vector3 pos = transform.position;
        pos.y += speed * Time.deltaTime;
        transform.position = pos;

        // While the crazy-time value is between 0 and 1, alpha is 1 minus it, e.g. 0.25 gives
        // 0.75.
        if (GameProgress.GetInstance().CrazyTimeElapsed > 0f && GameProgress.GetInstance().CrazyTimeElapsed < 1f)
        {
            float changeAlpha = 1 - GameProgress.GetInstance().CrazyTimeElapsed;
            Color color = GetComponent<SpriteRenderer>().color;
            color.a = changeAlpha;
            GetComponent<SpriteRenderer>().color = color;
        }

        // Rises 30 units per second and is destroyed above y 10.
        if (pos.y > 10)
        {
            Destroy(gameObject);
        }
    }
}
