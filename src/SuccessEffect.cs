/*
 * Runs a confetti-style burst on a UI canvas. PlayEffect sets a batch size, and the first call
 * also starts one coroutine that spawns that many copies of effectImg under transBase on its next
 * 0.02-second tick. Update then moves, spins and shrinks every live copy each frame until it drops
 * below the screen or shrinks to zero, and then destroys it. The coroutine and Update share the
 * effects list and pendingCount, so a later PlayEffect call only sets a new batch size for the
 * loop that is already running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SuccessEffect : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it holds whichever instance awoke last.
    /// </summary>
    public static SuccessEffect instance;
    public Transform transBase;
    public GameObject effectImg;

    /// <summary>
    /// Keeps SpawnRoutine to a single running copy; Start clears it and PlayEffect sets it after
    /// the first start.
    /// </summary>
    public bool effectCheck;

    public float rotateSpeed = 1f;
    public float scaleSpeed = 1f;
    public float fallSpeed = 900f;
    public int posRange = 200;

    public float scalMax = 0.1f;

    public int num = 200;

    public SuccessEffect()
    {
    }

    private List<ObjectTuning> effects = new List<ObjectTuning>();
    private int pendingCount = 100;
    /// <summary>
    /// Nine RGB rows on a 0 to 255 scale; SpawnParticle picks one row per particle and divides each
    /// channel by 255 to get a Unity Color.
    /// </summary>
    private float[,] colors = new float[9, 3]
     {
        { 97, 80, 142 },{ 162, 122, 170 },
        { 0, 135, 142 },{ 20, 155, 89},
        { 154, 207, 130 },{121,44,69 },
        { 235,137,166},{121,126,178},
        { 8,116,150},
     };

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        effectCheck = false;
    }

    public void PlayEffect()
    {
        // Overwrites rather than adds, so two calls inside one 0.02-second tick spawn only one
        // batch of num.
        pendingCount = num;

        if (!effectCheck)
        {
            StartCoroutine(SpawnRoutine());

            effectCheck = true;
        }
    }

    private void SpawnParticle()
    {
        ObjectTuning _eff = new ObjectTuning();

        _eff.TargetObject = Instantiate(effectImg, transBase);

        // posRange is an int, so this is the integer Range with an exclusive max: with 200, x
        // falls in -400..399 and y in -200..199, a spawn box twice as wide as it is tall.
        float x = Random.Range(-posRange * 2, posRange * 2);
        float y = Random.Range(-posRange, posRange);

        _eff.TargetObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(x, y);


        // Degrees per second added to the z angle in Update; with the default rotateSpeed of 1
        // this is -19 to 21, so particles spin either way.
        _eff.Speed = Random.Range(rotateSpeed - 20, rotateSpeed + 20);
        _eff.ShrinkSpeed = Random.Range(0, scaleSpeed);
        _eff.StartScale = Random.Range(0.1f, 0.2f);
        // StartScale is 0.1 to 0.2, and ShrinkSpeed is how fast that scale shrinks per second.
        _eff.TargetObject.transform.localScale = new Vector3(_eff.StartScale, _eff.StartScale, _eff.StartScale);
        // FallSpeed and DriftSpeed both start anywhere in plus or minus fallSpeed.
        _eff.FallSpeed = Random.Range(-fallSpeed, fallSpeed);
        _eff.DriftSpeed = Random.Range(-fallSpeed, fallSpeed); ;
        _eff.ScaleDirection = 1;
        // The integer Range excludes 9, giving 0..8, one index for each of the nine color rows.
        int rand = Random.Range(0, 9);
        _eff.TargetObject.GetComponent<UnityEngine.UI.Image>().color = new Color(colors[rand, 0] / 255, colors[rand, 1] / 255, colors[rand, 2] / 255);
        effects.Add(_eff);
    }
    private IEnumerator SpawnRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.02f);
            // The whole pending batch is created within a single frame, then cleared so later
            // ticks spawn nothing until PlayEffect sets a new count.
            if (pendingCount > 0)
            {
                for (int i = 0; i < pendingCount; i++)
                {
                    SpawnParticle();
                }

                pendingCount = 0;
            }
        }
    }

    private void Update()
    {

        for (int i = 0; i < effects.Count; i++)
        {
            float _x = effects[i].TargetObject.GetComponent<RectTransform>().anchoredPosition.x + Time.deltaTime * effects[i].DriftSpeed;

            // Scale shrinks linearly at ShrinkSpeed per second; once it drops under 0.01 it is
            // snapped to 0, which also marks the particle for removal below.
            float scale = effects[i].TargetObject.transform.localScale.x - Time.deltaTime * effects[i].ShrinkSpeed;
            if (scale < 0.01f)
                scale = 0;
            // Only x and y shrink; z is held at the starting scale.
            effects[i].TargetObject.transform.localScale = new Vector3(scale, scale, effects[i].StartScale);
            float angleZ = effects[i].TargetObject.transform.eulerAngles.z + Time.deltaTime * effects[i].Speed;
            effects[i].TargetObject.transform.eulerAngles = new Vector3(0, 0, angleZ);

            // Acts as gravity of 1000 units per second squared, capped at 600. A particle that
            // starts at -900 first moves up, stops after 0.9 s, then falls and reaches the cap 0.6
            // s later.
            effects[i].FallSpeed = effects[i].FallSpeed + Time.deltaTime * 1000;
            if (effects[i].FallSpeed > 600)
                effects[i].FallSpeed = 600;

            // Subtracting FallSpeed means negative values move the particle up and positive values
            // move it down.
            float _y = effects[i].TargetObject.GetComponent<RectTransform>().anchoredPosition.y - Time.deltaTime * effects[i].FallSpeed;

            effects[i].TargetObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(_x, _y);

            if (effects[i].TargetObject.transform.localScale.x > effects[i].StartScale)
            {
                effects[i].ScaleDirection = -1;
            }
            else if (effects[i].TargetObject.transform.localScale.x < -effects[i].StartScale)
            {
                effects[i].ScaleDirection = 1;
            }
            // Removed once it sits 100 units below the bottom of the screen, with the center as
            // origin, or once its scale has reached 0. The i-- keeps the loop from skipping the
            // element that shifts into slot i after RemoveAt.
            if (effects[i].TargetObject.GetComponent<RectTransform>().anchoredPosition.y < -Screen.height / 2 - 100 || scale == 0)
            {
                Destroy(effects[i].TargetObject);

                effects.RemoveAt(i);
                i--;
            }
        }
    }
}
