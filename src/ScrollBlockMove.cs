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

        // Alpha fades from 1 to 0 as the ready countdown runs down from 1 to 0, e.g. 0.25 gives
        // 0.75.
        if (GameProgress.GetInstance().fReadyStartTime > 0f && GameProgress.GetInstance().fReadyStartTime < 1f)
        {
            float changeAlpha = 1 - GameProgress.GetInstance().fReadyStartTime;
            Color asd = GetComponent<SpriteRenderer>().color;
            asd.a = changeAlpha;
            GetComponent<SpriteRenderer>().color = asd;
        }

        // Rises 30 units per second and is destroyed above y 10.
        if (pos.y > 10)
        {
            Destroy(gameObject);
        }
    }
}
