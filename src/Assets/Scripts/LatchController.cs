/*
 * Runs a five-latch unlock overlay. Start caches sounds and particle systems, shows every latch
 * and button, then hides the object; showHatchCanvas reopens it, sets num_s and eases the latch
 * in. clickLatch opens a latch only under the unlock rules; opening latch 4 calls
 * scenecontroller.unlockHatch and closes the overlay. Update applies shake and mouse tilt each
 * frame. latch_sfx is used by position: 0–4 per opening, 5 open, 6 close, 7 rejected click.
 */
using UnityEngine;

public class LatchController : MonoBehaviour
{
    public TootVesselSceneScript scenecontroller;
    public CanvasGroup fullfade;
    public GameObject[] latches = new GameObject[5];
    /// <summary>
    /// A latch is true once opened. Only Start resets these and latchcount, so progress persists
    /// across showHatchCanvas calls.
    /// </summary>
    private bool[] latchstates = new bool[5];

    public GameObject allbtns;
    private AudioSource[] latch_sfx = new AudioSource[8];
    public GameObject[] latchglows = new GameObject[5];
    public GameObject[] latchbuttons = new GameObject[5];
    /// <summary>
    /// Depth of latchobj, applied by Update every frame and changed only through tweens.
    /// </summary>
    private float latchzpos = 5f;
    /// <summary>
    /// Gate for hideLatchCanvas; set 1 s after opening, so a close during the intro tween is
    /// ignored.
    /// </summary>
    private bool readytoclose = false;

    private GameObject latchobj;
    /// <summary>
    /// Phase in radians, growing by 70 per second without wrapping.
    /// </summary>
    private float latchshake = 0f;
    /// <summary>
    /// Shake amplitude, tweened back to 0 after each click.
    /// </summary>
    private float shakemult = 0f;
    private int latchcount = 0;


    /// <summary>
    /// How many latches may be opened in this showing.
    /// </summary>
    private int num_s = 0;

    public GameObject latchsfx;
    public GameObject particleobj;
    private ParticleSystem latchps;
    private ParticleSystem latchps2;

    // Start is called before the first frame update
    void Start()
    {
        // GetComponents keeps component order, which the indices 0–7 used below depend on.
        latch_sfx = latchsfx.GetComponents<AudioSource>();
        fullfade.alpha = 1f;
        latchstates = new bool[5];
        latches[0].SetActive(true);
        latches[1].SetActive(true);
        latches[2].SetActive(true);
        latches[3].SetActive(true);
        latches[4].SetActive(true);

        latchbuttons[0].SetActive(true);
        latchbuttons[1].SetActive(true);
        latchbuttons[2].SetActive(true);
        latchbuttons[3].SetActive(true);
        latchbuttons[4].SetActive(true);

        latchps = particleobj.transform.GetChild(0).GetComponent<ParticleSystem>();
        latchps2 = particleobj.transform.GetChild(1).GetComponent<ParticleSystem>();

        latchobj = this.transform.GetChild(0).gameObject;
        // Hides itself after caching; showHatchCanvas reactivates it.
        this.gameObject.SetActive(false);

    }

    public void hideLatchCanvas() {
        if (readytoclose) {
            latch_sfx[6].Play();
            allbtns.SetActive(false);
            readytoclosefalse();
            // Pulls the latch back from 10 to 9 while the canvas fades to opaque; the object is
            // deactivated after 0.5 s.
            LeanTween.value(10f, 9f, 0.5f).setEaseOutQuart().setOnUpdate( (float val) =>
            {
                latchzpos = val;
            }
            );

            LeanTween.alphaCanvas(fullfade, 1f, 0.5f);
            Invoke("killcanvas", 0.5f);
        }
    }  

    private void killcanvas() {
        this.gameObject.SetActive(false);
    }

    public void showHatchCanvas() {
        num_s = 0;

        //new rules
        if (!GlobalVariables.localsettings.acc_unlockhatches) {
            // Counts saved track entries whose second field, uppercased, is "S", skipping null
            // entries; three such tracks give num_s 3.
            for (int i = 0; i < GlobalVariables.localsave.data_trackscores.Length; i++) {
                if (GlobalVariables.localsave.data_trackscores[i] != null) {
                    if ( GlobalVariables.localsave.data_trackscores[i][1].ToUpper() == "S" ) {
                        num_s += 1;
                    }
                }
            }
        } else if (GlobalVariables.localsettings.acc_unlockhatches ) {
            // Gives one unlock per four tracks played: 10 tracks gives floor(2.5) = 2.
            num_s = ((int)(Mathf.Floor(GlobalVariables.localsave.tracks_played * 0.25f)));
            Debug.Log(GlobalVariables.localsave.tracks_played +" tracks played");
        }
        Debug.Log("Player has "+num_s+" S's");
        

        this.gameObject.SetActive(true);
        latch_sfx[5].Play();
        allbtns.SetActive(true);
        readytoclosefalse();
        LeanTween.alphaCanvas(fullfade, 0f, 1f);
        // Update overrides this depth on the same frame with latchzpos, which tweens from 6 to 10.
        latchobj.transform.localPosition = new Vector3(0f, 0f, 6f);

        LeanTween.value(6f, 10f, 1f).setEaseOutQuart().setOnUpdate( (float val) =>
        {
            latchzpos = val;
        }
        );

        Invoke("readytoclosetrue", 1f);

    }

    private void readytoclosetrue() {
        readytoclose = true;
    }

    private void readytoclosefalse() {
        readytoclose = false;
    }

    public void clickLatch0() {
        clickLatch(0);
    }

        public void clickLatch1() {
        clickLatch(1);
    }

        public void clickLatch2() {
        clickLatch(2);
    }

        public void clickLatch3() {
        clickLatch(3);
    }

        public void clickLatch4() {
        clickLatch(4);
    }

    /// <summary>
    /// Latches 0–3 open in any order; latch 4 needs all four already open. Clicking an already-open
    /// latch counts as a bad click unless all five are open.
    /// </summary>
    public void clickLatch(int latchindex) {
        if (!latchstates[latchindex]) {


            //latch button

            if (latchindex < 4 || ( (latchindex == 4) && (latchstates[0] && latchstates[1] && latchstates[2] && latchstates[3]) ) ) {

                // latchcount counts openings across all latches; num_s of 4 or more lifts the cap.
                // With num_s 3, three latches open and latch 4 stays out of reach.
                if (latchcount < num_s || (num_s >= 4)) {

                    latch_sfx[latchcount].Play();
                    latchcount += 1;
                    Debug.Log(latchcount +", "+num_s);

                    float startmult = 1.5f;
                    if (GlobalVariables.localsettings.acc_reduceflashing) {
                        startmult = 0.25f;
                    }
                    // Shake starts at 1.5 (0.25 with reduced flashing) and decays to 0 over 0.4 s.
                    LeanTween.value(startmult, 0f, 0.4f).setOnUpdate( (float val) =>
                    {
                        shakemult = val;
                    }
                    );

                    

                    latchstates[latchindex] = true;
                    if (!GlobalVariables.localsettings.acc_reduceflashing) {
                        LeanTween.alpha(latchglows[latchindex], 1f, 0.1f).setLoopCount(2).setLoopPingPong();
                    } else {
                        LeanTween.alpha(latchglows[latchindex], 0.2f, 0.2f).setLoopCount(2).setLoopPingPong();
                    }
                        // Moves the particle burst onto the latch just opened.
                        particleobj.transform.localPosition = latches[latchindex].transform.localPosition;
                    latchps.Clear();
                    latchps2.Clear();

                    if (!GlobalVariables.localsettings.acc_reduceflashing) {
                        latchps.Play();
                        latchps2.Play();
                    }
                    
                    latchbuttons[latchindex].SetActive(false);
                    latches[latchindex].SetActive(false);

                    if (latchindex == 4) {
                        // readytoclose is set directly so the delayed hideLatchCanvas passes its
                        // gate.
                        scenecontroller.unlockHatch();
                        allbtns.SetActive(false);
                        readytoclosetrue();
                        Invoke("hideLatchCanvas", 1.25f);
                    }
                } else {
                    badClick();
                }
                
            } else {
                badClick();
            }
        } else {
            if (latchstates[0] && latchstates[1] && latchstates[2] && latchstates[3] && latchstates[4]) {
                Debug.Log("no.");
            } else {
                badClick();
            }
        }

    }

    private void badClick() {
        latch_sfx[7].Play();

        // A rejected click gets a smaller, shorter shake: 0.5 over 0.15 s.
        LeanTween.value(0.5f, 0f, 0.15f).setOnUpdate( (float val) =>
        {
            shakemult = val;
        }
        );
    }

    void Update() {
        // X offset is sin(phase)×0.1×shakemult, so at most 0.15 just after a good click.
        float sint = Mathf.Sin(latchshake);
        latchshake += Time.deltaTime * 70f;

        latchobj.transform.localPosition = new Vector3(sint*0.1f*shakemult, 0f, latchzpos);

        Vector3 mp = Input.mousePosition;
        // Mouse position is normalised, clamped and centred to -0.5..0.5, giving up to ±6 degrees
        // of tilt.
        float mpy = mp.y/Screen.height;
        float mpx = mp.x/Screen.width;

        if (mpy < 0f) {
            mpy = 0f;
        } else if (mpy > 1f) {
            mpy = 1f;
        }
        if (mpx < 0f) {
            mpx = 0f;
        } else if (mpx > 1f) {
            mpx = 1f;
        }
        mpy -= 0.5f;
        mpx -= 0.5f;

        if (latchobj != null) {
            latchobj.transform.localEulerAngles = new Vector3(mpy*-12f, mpx*12f, 0f);
        }
        
    }
}
