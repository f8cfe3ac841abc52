/*
 * Spawns confetti one second after start and, once startConfetti is called, moves it each frame.
 * Each piece keeps its motion values on its ConfettiController. initializeConfetti randomises
 * those values and respawns a piece at the top after it falls out of view, so the same objects are
 * reused endlessly.
 */
using UnityEngine;

public class ConfettiMaker : MonoBehaviour
{
    public GameObject conf1;
    public GameObject conf2;
    public GameObject conf3;
    public GameObject confholder;
    /// <summary>
    /// Must stay at or below 100, the size of both arrays.
    /// </summary>
    public int numconfetti = 50;
    GameObject[] allconfs = new GameObject[100];
    ConfettiController[] allconfcs = new ConfettiController[100];
    public Color[] confcolors = new Color[3];
    bool confetti_on = false;
    void Start()
    {
        Invoke("setUpConfetti", 1.0f);
    }

    public void startConfetti()
    {
        confetti_on = true;
    }

    void setUpConfetti()
    {
        Debug.Log("confetti setup");

        for(int i = 0; i < numconfetti; i++)
        {
            // The integer Range excludes 3, so each of the three prefabs is equally likely.
            int confwhich = Mathf.FloorToInt(Random.Range(0, 3));

            GameObject confnow;


            if(confwhich == 0)
            {
                confnow = Instantiate(conf1, new Vector3(0, 0, 0), Quaternion.identity, confholder.transform);
            }
            else if(confwhich == 1)
            {
                confnow = Instantiate(conf2, new Vector3(0, 0, 0), Quaternion.identity, confholder.transform);
            }
            else
            {
                confnow = Instantiate(conf3, new Vector3(0, 0, 0), Quaternion.identity, confholder.transform);
            }

            allconfs[i] = confnow;

            ConfettiController confcont = confnow.transform.GetComponent<ConfettiController>();
            
            allconfcs[i] = confcont;
            
            initializeConfetti(i, true);

            confnow = null;
        }
    }

    void initializeConfetti(int i, bool firsttime)
    {
            GameObject confnow = allconfs[i];
            ConfettiController confcont = allconfcs[i];

            SpriteRenderer scr = confnow.GetComponent<SpriteRenderer>();
            int whichcol = Random.Range(0, confcolors.Length);
            scr.color = confcolors[whichcol];

            // Fall speed runs from 0.3 to 2.3 units per second. rs runs from -7.5 to 7.5 degrees
            // per frame at 60 fps. flips, from 0.5 to 5.5, is how fast the Y scale shrinks per
            // second.
            float ys = (Random.value + 0.15f) * 2.0f;
            confcont.ys = ys;

            float rs = (Random.value - 0.5f) * 15.0f;
            confcont.rs = rs;

            float sincounter = Random.value * Mathf.PI * 2.0f;
            confcont.sincounter = sincounter;

            float flips = (Random.value + 0.1f) * 5.0f;
            confcont.flips = flips;

            confcont = null;

            float x = (Random.value * 18.0f) - 9.0f;


            // Respawned pieces start at y 5.25, while the first batch is spread up to 10 units
            // higher so it doesn't arrive all at once.
            float y = 5.25f;
            if(firsttime)
            {
                y += Random.value * 10.0f;
            }

            confnow.transform.localScale = new Vector3(1.25f, 1.25f, 0);
            confnow.transform.localPosition = new Vector3(x, y, 0);
    }

    void moveConfetti()
    {
        for(int i = 0; i < numconfetti; i++)
        {
            GameObject confnow = allconfs[i];
            ConfettiController confcont = allconfcs[i];

            float oldypos = confnow.transform.localPosition.y;

            float ydist = confcont.ys * Time.deltaTime;

            confcont.sincounter += Time.deltaTime * 2;

            if(confcont.sincounter > Mathf.PI * 2)
                confcont.sincounter = 0;

            // The piece sways sideways by sin(phase) per second, with the phase advancing 2
            // radians per second.
            confnow.transform.localPosition = new Vector3(confnow.transform.localPosition.x + Mathf.Sin(confcont.sincounter) * Time.deltaTime, oldypos - ydist, confnow.transform.localPosition.z);
            confnow.transform.Rotate(new Vector3(0.0f, 0.0f, confcont.rs * Time.deltaTime * 60.0f));

            // Shrinking the Y scale and reversing at 0.05 and 1.25 fakes a paper flip. For
            // example, flips of 2.5 takes 0.48 s to go from 1.25 to 0.05. The edge values are set
            // just inside the limits so the next frame doesn't reverse again.
            confnow.transform.localScale = new Vector3(1.25f, confnow.transform.localScale.y - confcont.flips * Time.deltaTime, 1.0f);
            if(confnow.transform.localScale.y < 0.05f)
            {
                confnow.transform.localScale = new Vector3(1.55f, 0.06f, 0);
                confcont.flips *= -1;
            }
            else if(confnow.transform.localScale.y > 1.25f)
            {
                confnow.transform.localScale = new Vector3(1.25f, 1.24f, 0);
                confcont.flips *= -1;
            }

            // Below -5.25 the piece is recycled rather than destroyed.
            if(confnow.transform.localPosition.y < -5.25f)
            {
                initializeConfetti(i, false);
            }

            confnow = null;
            confcont = null;
        }
    }

    void Update()
    {
        if(confetti_on == true)
        {
            moveConfetti();
        }
    }
}
