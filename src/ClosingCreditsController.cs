/*
 * Runs the end-of-game sequence. It sets an achievement and saves, then plays a timed list of
 * named steps that drive LeanTween animations, particle emission and sounds, and finally fades out
 * and loads the home scene. Start hides the scene pieces and builds the schedule with addCinEvent,
 * which turns each step's duration into a cumulative start time. Update advances a clock and fires
 * at most one due step per frame by invoking the method whose name is stored, so every step name
 * must match a method in this class. A start time of 999 marks the end of the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ClosingCreditsController : MonoBehaviour
{
    public SaveIconAnimator saveanim;
    /// <summary>
    /// Filled in Start from the AudioSources on sfxobj. The steps below play indexes 0 to 7, so
    /// that object needs at least eight sources in that order.
    /// </summary>
    AudioSource[] sfx = new AudioSource[] {};
    public GameObject sfxobj;
    public GameObject music;

    public TextSlidesController tsc;
    public GameObject trombone_obj;
    public GameObject trombone_obj_init;
    public GameObject credits_obj;
    public GameObject credits_dropshadow_obj;
    public GameObject babs_obj;
    GameObject[] bothbabs = new GameObject[2];
    public GameObject eine_bg;
    public GameObject moz1_obj;
    public GameObject moz2_obj;
    public ParticleSystem moz_parts;
    public CanvasGroup fadeout;
    /// <summary>
    /// Children 0 and 1 of toots_obj are the two toots and children 2 and 3 their lights, so one
    /// index in tootAnim pairs a toot with its light.
    /// </summary>
    GameObject[] bothtoots = new GameObject[2];
    GameObject[] tootlights = new GameObject[2];
    public GameObject toot_rainbow;
    public CanvasGroup youdidit_whiteburst;
    public CanvasGroup youdidit_fullfade;
    public GameObject youdidit_sky;
    public GameObject youdidit_text;
    public ParticleSystem youdiditparts;
    private WavySprite bab1spr;
    private WavySprite bab2spr;
    public ParticleSystem bgparts_obj;
    public ParticleSystem bgparts_init_obj;
    private RectTransform credits_rect;

    public GameObject toots_obj;

    public ParticleSystem traff_particles;

    /// <summary>
    /// While Start builds the schedule, this holds the end time of the last added step. Start then
    /// zeroes it, and Update reuses it as the playback clock.
    /// </summary>
    float cin_currenttime;
    /// <summary>
    /// Used the same two ways: the write position while scheduling, then the index of the next step
    /// to fire.
    /// </summary>
    int cin_index;

    // Start is called before the first frame update
    void Start()
    {
        AchievementSetter.setAchievement("TROMBONE_CHAMP");
        GlobalVariables.localsave.progression_trombone_champ = true;
        saveanim.animateSave();
        SaverLoader.updateSavedGame();

        sfx = sfxobj.GetComponents<AudioSource>();

        // Marks every slot with the 999 end marker, so Update stops at the first slot after the
        // last added step.
        for(int i = 0; i < 100; i++)
        {
            cin_times[i] = 999f;
        }

        if(babs_obj)
        {
            bothbabs[0] = babs_obj.transform.GetChild(0).gameObject;
            bothbabs[1] = babs_obj.transform.GetChild(1).gameObject;

            bab1spr = bothbabs[0].transform.GetComponent<WavySprite>();
            bab2spr = bothbabs[1].transform.GetComponent<WavySprite>();


            babs_obj.SetActive(false);
        }

        if(toots_obj)
        {
            bothtoots[0] = toots_obj.transform.GetChild(0).gameObject;
            bothtoots[1] = toots_obj.transform.GetChild(1).gameObject;
            tootlights[0] = toots_obj.transform.GetChild(2).gameObject;
            tootlights[1] = toots_obj.transform.GetChild(3).gameObject;
            toots_obj.SetActive(false);
        }

        if(moz1_obj && moz2_obj)
        {
            moz1_obj.SetActive(false);
            moz2_obj.SetActive(false);
        }

        if(trombone_obj)
        {
            trombone_obj.SetActive(false);
        }

        if (credits_obj)
        {
            credits_obj.SetActive(false);
        }

        if(credits_dropshadow_obj)
        {
            credits_dropshadow_obj.SetActive(false);
        }

        if (bgparts_obj)
        {
            // Emission modules are struct handles onto their particle system, so setting a rate on
            // this local copy changes the system itself.
            var boem = bgparts_obj.emission;
            boem.rateOverTime = 0.0f;
        }

        // Starts the endless wobble while toots_obj is still hidden, so the toots are already
        // moving when toot1 shows them. The four different periods keep the motions from lining
        // up.
        tootAnim("startwobble");

        // Each step starts once the durations of all earlier steps have run out. For example,
        // youdidit starts at 0, musicIntro at 12, doTextSlide at 12.1 and babs1 at 12.2.
        addCinEvent("youdidit", 12f);
        addCinEvent("musicIntro", 0.1f);
        addCinEvent("doTextSlide", 0.1f);
        addCinEvent("babs1", 0.2f);

        // WAIT is never invoked; it only adds its duration to the clock. Here babs2 starts at 18.4
        // s, 6.2 s after babs1.
        addCinEvent("WAIT", 6f);

        addCinEvent("babs2", 0.2f);

        addCinEvent("WAIT", 1f);
        addCinEvent("doTextSlide", 2f);
        // doMozAnim1 starts at 21.6 s, and doMozAnim2 follows 10.5 s later, cutting off the last
        // second of its 11.5 s tweens.
        addCinEvent("doMozAnim1", 10.5f);
        addCinEvent("doMozAnim2", 2f);
        addCinEvent("doMozAnim3", 2f);

        addCinEvent("doTextSlide", 0.2f);
        // The toots appear at 36.3 s, toot one by one at 47.8 and 50.8 s, and merge at 53.3 s.
        addCinEvent("toot1", 11.5f);
        addCinEvent("toot2", 3f);
        addCinEvent("toot3", 2.5f);
        addCinEvent("toot4", 8f);

        addCinEvent("doTextSlide", 0.2f);
        addCinEvent("WAIT", 16f);
        addCinEvent("doTextSlide", 0.2f);
        addCinEvent("WAIT", 4f);

        addCinEvent("startBGParts", 0.1f);
        addCinEvent("doTextSlide", 0.1f);

        addCinEvent("WAIT", 6.5f);
        addCinEvent("showCreditsBG", 0.2f);
        addCinEvent("doCreditsAnim", 0.2f);

        addCinEvent("WAIT", 12f);
        // The rising trombone fires at 100.8 s, the last of the 27 entries.
        addCinEvent("doTromboneAnim", 0.2f);

        // Rewinds both counters so Update plays back from the first entry with the clock at zero.
        cin_index = 0;
        cin_currenttime = 0;
    }

    void playSfx(int i)
    {
        sfx[i].Play();
    }

        void doTextSlide()
    {
        tsc.advanceStoryFrame();
    }

    /// <summary>
    /// Runs at time 0, and its timings fit the 12 s gap before musicIntro. The white burst clears
    /// between 1 and 6 s, and the text and sky scale until 13 s. The full fade and the particle
    /// rate (50 down to 0) both finish at 12 s.
    /// </summary>
    void youdidit()
    {
        sfx[6].Play();

        LeanTween.alphaCanvas(youdidit_whiteburst, 0.0f, 5.0f).setDelay(1.0f).setEaseInOutQuart();

        LeanTween.scale(youdidit_text, new Vector3(0.9f, 0.9f, 1.0f), 12.0f).setDelay(1.0f).setEaseLinear();
        LeanTween.scale(youdidit_sky, new Vector3(1.1f, 1.1f, 1.0f), 12.0f).setDelay(1.0f).setEaseLinear();

        LeanTween.alphaCanvas(youdidit_fullfade, 0.0f, 2.0f).setDelay(10.0f).setEaseInOutQuart();

        var bbem = youdiditparts.emission;
        LeanTween.value(50.0f, 0.0f, 2.0f).setDelay(10.0f).setOnUpdate((float val) => {
            bbem.rateOverTime = val;
        });
    }

    /// <summary>
    /// A duration is the gap before the next step, not the length of this step. More than 100
    /// entries would run past the arrays.
    /// </summary>
    void addCinEvent(string eventname, float duration)
    {
        cin_events[cin_index] = eventname;
        cin_times[cin_index] = cin_currenttime;
        cin_currenttime += duration;
        cin_index++;
    }

    /// <summary>
    /// Sets the shadow layer to transparent before enabling it, so it fades in over 2 s instead of
    /// appearing at its old alpha.
    /// </summary>
    void showCreditsBG()
    {
        CanvasGroup ccg = credits_dropshadow_obj.GetComponent<CanvasGroup>();
        ccg.alpha = 0.0f;
        credits_dropshadow_obj.SetActive(true);
        LeanTween.alphaCanvas(ccg, 1.0f, 2.0f).setEaseInOutQuad();
    }

    void hideCreditsBG()
    {
        CanvasGroup ccg = credits_dropshadow_obj.GetComponent<CanvasGroup>();
        credits_dropshadow_obj.SetActive(true);
        LeanTween.alphaCanvas(ccg, 0.0f, 3.0f).setEaseInOutQuad();
    }

    /// <summary>
    /// Grows the first layer from almost zero scale while it spins three turns about a diagonal
    /// axis and fades in, all over 11.5 s.
    /// </summary>
    void doMozAnim1()
    {
        moz1_obj.transform.localScale = new Vector3(0.0001f, 0.0001f, 1.0f);
        moz1_obj.SetActive(true);

        LeanTween.alpha(eine_bg, 0.5f, 4.0f);
        LeanTween.rotateZ(eine_bg, -10.0f, 8.0f).setEaseLinear();

        // A zero-length tween sets alpha to 0 at once, so the fade-in starts from invisible.
        LeanTween.alpha(moz1_obj, 0.0f, 0.0f);
        LeanTween.alpha(moz1_obj, 0.9f, 11.5f).setEaseInOutQuart();

        LeanTween.rotateAroundLocal(moz1_obj, new Vector3(1.0f, 1.0f, 1.0f), 1080.0f, 11.5f).setEaseOutQuart();
        LeanTween.scale(moz1_obj, new Vector3(1.0f, 1.0f, 1.0f), 11.5f).setEaseOutQuart();
    }

    void doMozAnim2()
    {
        playSfx(1);
        playSfx(7);

        // Cancelling the tweens left by doMozAnim1 keeps them from fighting the new spin, stretch
        // and fade. moz1_obj is cancelled below for the same reason before it is hidden.
        LeanTween.cancel(eine_bg);
        LeanTween.alpha(eine_bg, 0.0f, 3.25f).setDelay(3.25f).setEaseInOutQuart();
        LeanTween.rotateAround(eine_bg, new Vector3(0.0f, 0.0f, 1.0f), 1500.0f, 6.5f).setEaseInQuint();
        LeanTween.scaleY(eine_bg, 90.0f, 6.5f).setEaseInQuint();

        GameObject whiteburst = moz2_obj.transform.GetChild(3).gameObject;
        whiteburst.SetActive(true);
        LeanTween.scale(whiteburst, new Vector3(1.75f, 1.0f, 1.0f), 1.0f).setEaseOutQuart();
        LeanTween.alpha(whiteburst, 0.0f, 1.0f).setEaseOutQuart();

        LeanTween.cancel(moz1_obj);
        moz1_obj.SetActive(false);
        moz2_obj.SetActive(true);

        var emm = moz_parts.emission;
        emm.rateOverTime = 30;

        // Snaps to a 1.3 horizontal stretch almost at once, then eases back to 1 from 0.02 s on,
        // so the second layer lands with a squash.
        LeanTween.scale(moz2_obj, new Vector3(1.3f, 1.0f, 1.0f), 0.01f);

        LeanTween.scale(moz2_obj, new Vector3(1.0f, 1.0f, 1.0f), 0.25f).setEaseOutQuart().setDelay(0.02f);
    }

    void musicIntro()
    {
        AudioSource[] mas = music.GetComponents<AudioSource>();
        mas[0].Play();
    }

    void doMozAnim3()
    {
        // Stops the particles started by doMozAnim2. Children 0 and 1 then slide apart in opposite
        // directions while tilting and fading over 6 s.
        var emm = moz_parts.emission;
        emm.rateOverTime = 0;

        LeanTween.moveLocalX(moz2_obj.transform.GetChild(0).gameObject, -0.5f, 6.0f).setEaseInQuart();
        LeanTween.moveLocalX(moz2_obj.transform.GetChild(1).gameObject, 0.5f, 6.0f).setEaseInQuart();
        LeanTween.rotateZ(moz2_obj.transform.GetChild(0).gameObject, 10.0f, 6.0f).setEaseInQuart();
        LeanTween.rotateZ(moz2_obj.transform.GetChild(1).gameObject, -10.0f, 6.0f).setEaseInQuart();
        LeanTween.alpha(moz2_obj.transform.GetChild(0).gameObject, 0.0f, 6.0f).setEaseInQuart();
        LeanTween.alpha(moz2_obj.transform.GetChild(1).gameObject, 0.0f, 6.0f).setEaseInQuart();
    }

    void doCreditsAnim()
    {
        // Uses the second music source, where musicIntro uses the first, so music needs at least
        // two AudioSources.
        AudioSource[] mas = music.GetComponents<AudioSource>();
        mas[1].Play();

        showCreditsBG();

        credits_rect = credits_obj.GetComponent<RectTransform>();

        float height = credits_rect.rect.height;

        Debug.Log(height);

        // The roll starts 1080 units below its anchor and scrolls until its anchored y equals its
        // own height, over 35 s after a 0.5 s delay. For example, a roll 3000 units tall moves
        // 4080 units, about 117 per second.
        credits_rect.anchoredPosition3D = new Vector3(0.0f, -1080.0f, 0.0f);

        credits_obj.SetActive(true);

        LeanTween.value(-1080.0f, height, 35.0f).setDelay(0.5f).setOnComplete(donewithcredits).setOnUpdate((float val) => {
            credits_rect.anchoredPosition3D = new Vector3(0.0f, val, 0.0f);
        });
    }

    void donewithcredits()
    {
        // Chained from the end of the scroll: it waits 2 s, then fades the cover in over 4 s, then
        // loads home. That is about 41.5 s after doCreditsAnim.
        LeanTween.alphaCanvas(fadeout, 1.0f, 4.0f).setDelay(2.0f).setEaseInOutQuad().setOnComplete(loadHome);
    }

    void loadHome()
    {
        SceneManager.LoadScene("home");
    }

    void toot1()
    {
        tootAnim("appear");
    }

    void toot2()
    {
        tootAnim("toot1");
    }

    void toot3()
    {
        tootAnim("toot2");
    }

    void toot4()
    {
        tootAnim("merge");
    }

    /// <summary>
    /// Chooses by mode string; a string that matches no branch does nothing.
    /// </summary>
    void tootAnim(string whichanim)
    {
        if(whichanim == "appear")
        {
            var emm = bgparts_init_obj.emission;
            LeanTween.value(100.0f, 0.0f, 5.0f).setOnUpdate((float val) => {
                emm.rateOverTime = val;
            });

            // Near-instant tweens hide the toots before toots_obj is enabled. They then fade in 1
            // s apart to different final alphas.
            LeanTween.alpha(bothtoots[0], 0.0f, 0.001f);
            LeanTween.alpha(bothtoots[1], 0.0f, 0.001f);

            toots_obj.SetActive(true);

            LeanTween.alpha(toot_rainbow, 0.35f, 10.0f);
            LeanTween.rotateAroundLocal(toot_rainbow, new Vector3(0.0f, 0.0f, 1.0f), 360.0f, 10.0f).setEaseLinear().setLoopClamp();


            LeanTween.alpha(bothtoots[0], 0.8f, 13.0f).setDelay(0.5f).setEaseInOutQuart();
            LeanTween.alpha(bothtoots[1], 0.99f, 13.0f).setDelay(1.5f).setEaseInOutQuart();
        }
        else if(whichanim == "startwobble")
        {
            LeanTween.rotateX(bothtoots[0], -0.2f, 0.1f).setEaseInOutQuad().setLoopPingPong();
            LeanTween.rotateX(bothtoots[1], -0.2f, 0.13f).setEaseInOutQuad().setLoopPingPong();
            LeanTween.rotateY(bothtoots[0], -0.2f, 0.16f).setEaseInOutQuad().setLoopPingPong();
            LeanTween.rotateY(bothtoots[1], -0.2f, 0.19f).setEaseInOutQuad().setLoopPingPong();
        }
        else if(whichanim == "merge")
        {
            // Over 7 s the rainbow expands sixfold and fades, while the toots straighten and slide
            // to x = ±0.05. The merge effects below all start at the 7 s mark.
            playSfx(4);

            LeanTween.scale(toot_rainbow, new Vector3(6.0f, 6.0f, 1.0f), 7.0f).setEaseInOutQuad();
            LeanTween.alpha(toot_rainbow, 0.0f, 7.0f).setEaseInOutQuad();

            LeanTween.rotateZ(bothtoots[0], 0.0f, 7.0f).setEaseInOutQuad();
            LeanTween.rotateZ(bothtoots[1], 0.0f, 7.0f).setEaseInOutQuad();

            LeanTween.moveLocalX(bothtoots[0], -0.05f, 7.0f).setEaseInOutQuart();
            LeanTween.moveLocalX(bothtoots[1], 0.05f, 7.0f).setEaseInOutQuart();

            LeanTween.alpha(bothtoots[0], 0.0f, 1.0f).setDelay(7.1f).setEaseInOutQuart();
            LeanTween.alpha(bothtoots[1], 0.0f, 1.0f).setDelay(7.1f).setEaseInOutQuart();

            // The 7 s delay matches the time the toots take to meet.
            Invoke("traffsfx", 7.0f);

            // Child 5 flashes to 0.9 and then fades over 3 s. Child 4 grows to 8x while fading in,
            // then fades out from 24.1 s, which is 77.4 s on the schedule clock.
            LeanTween.alpha(toots_obj.transform.GetChild(5).gameObject, 0.9f, 0.08f).setDelay(7.0f);
            LeanTween.alpha(toots_obj.transform.GetChild(5).gameObject, 0.0f, 3.0f).setEaseInOutQuad().setDelay(7.12f);
            LeanTween.alpha(toots_obj.transform.GetChild(4).gameObject, 1.0f, 3.0f).setEaseInOutQuad().setDelay(7.0f);
            LeanTween.scale(toots_obj.transform.GetChild(4).gameObject, new Vector3(8.0f, 8.0f, 1.0f), 3.0f).setEaseInOutQuad().setDelay(7.0f);
            LeanTween.alpha(toots_obj.transform.GetChild(4).gameObject, 0.0f, 8.0f).setEaseInOutQuad().setDelay(24.1f);

        }
        else if(whichanim == "toot1" || whichanim == "toot2")
        {
            // toot1 uses toot and light 0, and toot2 uses index 1, each with its own sound.
            int i = 0;
            if(whichanim == "toot1")
            {
                playSfx(2);
            }
            else if(whichanim == "toot2")
            {
                playSfx(3);
                i = 1;
            }

            LeanTween.scale(bothtoots[i], new Vector3(0.92f, 1.2f, 1.0f), 0.1f).setEaseOutQuad();
            // Settles to 0.9 starting 0.01 s after the 0.1 s stretch ends.
            LeanTween.scale(bothtoots[i], new Vector3(0.9f, 0.9f, 1.0f), 0.1f).setDelay(0.11f).setEaseInQuad();

            LeanTween.alpha(tootlights[i], 1.0f, 0.2f).setEaseOutQuad();
            LeanTween.alpha(tootlights[i], 0.0f, 2.0f).setDelay(0.21f).setEaseInQuad();
        }
    }

    void traffsfx()
    {
        playSfx(5);

        var tet = traff_particles.emission;
        tet.rateOverTime = 100.0f;
        // Holds the rate at 100 for 12 s, then ramps it to 0 over 10 s.
        LeanTween.value(100.0f, 0.0f, 10.0f).setDelay(12.0f).setOnUpdate((float val) => {
            tet.rateOverTime = val;
        });

    }

    void babs1()
    {
        doBabsMove("movein");
    }

    void babs2()
    {
        doBabsMove("fadeout");
    }

    /// <summary>
    /// Enables babs_obj for every mode string, including ones that match neither branch.
    /// </summary>
    void doBabsMove(string whichmove)
    {
        babs_obj.SetActive(true);

        if(whichmove == "movein")
        {
            LeanTween.scale(trombone_obj_init, new Vector3(1, 1, 1), 1.0f);
            // Moves to local z -2 while spinning three turns over 11 s, so it is still moving when
            // babs2 starts 6.2 s later.
            LeanTween.moveLocalZ(trombone_obj_init, -2.0f, 11.0f).setEaseLinear();
            LeanTween.rotateAroundLocal(trombone_obj_init, new Vector3(0.0f, 0.0f, 1.0f), 1080.0f, 11.0f).setEaseLinear();

            playSfx(0);

            // Starts at 1.65 and settles to 1 over 6 s, while the tint alpha of both sprites rises
            // from 0 to 0.5. The fadeout mode later takes it back to 0.
            babs_obj.transform.localScale = new Vector3(1.65f, 1.65f, 1.0f);
            LeanTween.scale(babs_obj, new Vector3(1.0f, 1.0f, 1.0f), 6.0f).setEaseInOutQuart();
            LeanTween.value(0.0f, 0.5f, 6.0f).setOnUpdate((float val) => {
                Color c = new Color(1.0f, 1.0f, 1.0f, val);
                bab1spr.tint = c;
                bab2spr.tint = c;
            });
        }
        else if(whichmove == "fadeout")
        {
            LeanTween.moveLocalY(babs_obj, -3.0f, 8.0f).setEaseInQuad();
            LeanTween.scale(babs_obj, new Vector3(1.2f, 1.2f, 1.0f), 8.0f).setEaseInQuad();
            LeanTween.value(0.5f, 0.0f, 8.0f).setDelay(0.1f).setOnUpdate((float val) => {
                Color c = new Color(1.0f, 1.0f, 1.0f, val);
                bab1spr.tint = c;
                bab2spr.tint = c;
            });
        }
    }

    void startBGParts()
    {
        // Re-reads the emission module in each callback. The rate climbs from 0 to 200 over 15 s.
        LeanTween.value(0.0f, 200.0f, 15.0f).setDelay(0.1f).setOnUpdate((float val) => {
            var emm = bgparts_obj.emission;
            emm.rateOverTime = val;
        });
    }

    void doTromboneAnim()
    {
        trombone_obj.transform.localPosition = new Vector3(0.0f, -3.75f, 1.0f);
        trombone_obj.SetActive(true);
        LeanTween.moveLocalY(trombone_obj, 3.75f, 20.0f);
        // Rises from y -3.75 to 3.75 over 20 s while turning once every 40 s.
        LeanTween.rotateAroundLocal(trombone_obj, new Vector3(0.0f, 0.0f, 1.0f), 360.0f, 40.0f).setLoopClamp();
    }

    /// <summary>
    /// Field initializers run before Start, so these arrays already exist when Start fills them.
    /// </summary>
    string[] cin_events = new string[100];
    float[] cin_times = new float[100];

    void Update()
    {
        cin_currenttime += Time.deltaTime;

        // Once every step has fired, Update finds the 999 marker and only advances the clock.
        if(cin_times[cin_index] == 999f)
        {
            //don't do anything
        }
        else
        {
            // Fires at most one step per frame, so steps due in the same frame run on consecutive
            // frames.
            if(cin_currenttime > cin_times[cin_index])
            {
                if(cin_events[cin_index] != "WAIT")
                    Invoke(cin_events[cin_index], 0.0f);

                cin_index++;
            }
        }
    }
}
