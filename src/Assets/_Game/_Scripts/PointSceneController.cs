using UnityEngine;

#if (UNITY_STANDALONE || UNITY_EDITOR)
using Steamworks;
#endif

using UnityEngine.SceneManagement;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PointSceneController : MonoBehaviour
{
    public SaveIconAnimator saveanimation;
    private bool clickedleave;

    private float clicktimer;

    //popup
    public ConfettiMaker confettic;
    public GameObject sfxholder;
    private AudioSource[] sfx = new AudioSource[10];

    //score
    private float scorepercentage = 0.82f;
    private int totalscore = 200000;
    private string letterscore = "";
    private int[] skills = new int[] { 4, 5, 3, 4 };

    public CanvasGroup screenflashc;
    public GameObject screenfade;
    public ParticleSystem screenflashp;

    public GameObject fullpanel;

    public CanvasGroup btn_cont_flash;
    public CanvasGroup btn_cont_hover;
    public CanvasGroup btn_cont_canvas;
    public GameObject btn_cont_obj;
    public RectTransform btn_cont_rect;


    public CanvasGroup btn_graph_canvasgroup;
    public GameObject btn_graph_obj;

    public GameObject btn_retry_obj;
    public CanvasGroup btn_retry_canvas;
    public CanvasGroup btn_retry_hover;

    public GameObject bigscoreobj;
    public GameObject bigscoreshd;

    public GameObject yellowwave;
    public GameObject orangewave;

    public GameObject tootsobj;
    public CanvasGroup tootscanvas;
    public Text tootstext;

    public Text scorecountertext;

    public GameObject giantscorediamond;
    private int scoreindex = -1;
    public RectTransform giantscoretextr;
    public Text giantscoretext;
    public Text giantscoretextshad;


    private float arrowxshift = 1f;
    private float trackdotspacing = 89.5f;
    private float trackypos = 99f;
    private float trackxpos = 179f;
    private float trackdotsize = 20f;
    private float trackbarheight = 6f;
    private float trackarrowyoffset;

    private float trackfullwidth;


    public GameObject trackobj;
    public GameObject arrowobj;

    private RectTransform track_barempty;
    private RectTransform track_barfill;
    private RectTransform track_dot0;
    private RectTransform track_dot1;
    private RectTransform track_dot2;
    private RectTransform track_dot3;
    private RectTransform track_dot4;
    private RectTransform track_dot5;
    private RectTransform track_arrow;

    private Image track_dot0img;
    private Image track_dot1img;
    private Image track_dot2img;
    private Image track_dot3img;
    private Image track_dot4img;
    private Image track_dot5img;
    private Image[] track_dotimages = new Image[6];

    private Text track_dot0txt;
    private Text track_dot1txt;
    private Text track_dot2txt;
    private Text track_dot3txt;
    private Text track_dot4txt;
    private Text track_dot5txt;
    private Text[] track_dottxts = new Text[6];

    private ParticleSystem track_p0;
    private ParticleSystem track_p1;
    private ParticleSystem track_p2;
    private ParticleSystem track_p3;
    private ParticleSystem track_p4;
    private ParticleSystem track_p5;
    private ParticleSystem[] track_ps = new ParticleSystem[6];

    public Text txt_trackname;
    public Text txt_prevhigh;

    public Text txt_nasties;
    public Text txt_mehs;
    public Text txt_okays;
    public Text txt_nices;
    public Text txt_perfectos;

    public GameObject wallbreak;

    public GameObject scorepopup;
    public GameObject scorepopupcamera;

    // Start is called before the first frame update
    void Start()
    {


        wallbreak.SetActive(false);

        //FIRST LOG FOR COMPARING SCORE

        for(int b = 0; b < GlobalVariables.gameplay_allnotescores.Count; b++)
        {
            Debug.Log(GlobalVariables.gameplay_allnotescores[b][0] + " / " + GlobalVariables.gameplay_allnotescores[b][1]);
        }

        totalscore = GlobalVariables.gameplay_scoretotal;
        scorepercentage = GlobalVariables.gameplay_scoreperc;

        //updating data
        GlobalVariables.localsave.tracks_played++;

        if (scorepercentage >= 1)
        {
            letterscore = "S";
        }
        else if (scorepercentage >= 0.8f)
        {
            letterscore = "A";
        }
        else if (scorepercentage >= 0.6f)
        {
            letterscore = "B";
        }
        else if (scorepercentage >= 0.4f)
        {
            letterscore = "C";
        }
        else if (scorepercentage >= 0.2f)
        {
            letterscore = "D";
        }
        else
        {
            letterscore = "F";
        }

        if (totalscore == 0)
        {
            totalscore = 0;
        }
        if (scorepercentage == 0)
        {
            scorepercentage = 0.01f;
        }


        fullpanel.transform.localScale = new Vector3(1.75f, 1.75f, 1f);
        LeanTween.scale(fullpanel, new Vector3(1f, 1f, 1f), 0.4f).setEaseOutBounce();

        sfx = sfxholder.GetComponents<AudioSource>();

        sfx[6].Play();

        if (!GlobalVariables.localsettings.acc_reduceflashing)
        {
            screenflashc.alpha = 0.75f;
            LeanTween.alphaCanvas(screenflashc, 0f, 0.35f).setEaseInOutQuart();
        }


        btn_cont_obj.SetActive(false);
        btn_retry_obj.SetActive(false);

        btn_graph_obj.SetActive(false);

        if (!GlobalVariables.localsettings.acc_reduceflashing)
        {
            screenfade.SetActive(false);
        }
        else
        {
            screenfade.transform.localScale = new Vector3(1.2f, 2.25f, 1f);
            LeanTween.scaleX(screenfade, 0.0001f, 1f).setEaseInOutQuart().setOnComplete(deacfade);
        }

        tootscanvas.alpha = 0f;

        //start setting stuff


        txt_trackname.text = GlobalVariables.data_tracktitles[GlobalVariables.chosen_track_index][0];

        txt_prevhigh.text = SaverLoader.grabHighestScore(GlobalVariables.data_trackrefs[GlobalVariables.chosen_track_index]).ToString("n0");

        giantscoretext.text = "";
        giantscoretextshad.text = "";

        startAnims();

        track_barempty = trackobj.transform.GetChild(0).gameObject.GetComponent<RectTransform>();
        track_barfill = trackobj.transform.GetChild(1).gameObject.GetComponent<RectTransform>();
        track_arrow = trackobj.transform.GetChild(2).gameObject.GetComponent<RectTransform>();

        track_dot0 = trackobj.transform.GetChild(3).gameObject.GetComponent<RectTransform>();
        track_dot1 = trackobj.transform.GetChild(4).gameObject.GetComponent<RectTransform>();
        track_dot2 = trackobj.transform.GetChild(5).gameObject.GetComponent<RectTransform>();
        track_dot3 = trackobj.transform.GetChild(6).gameObject.GetComponent<RectTransform>();
        track_dot4 = trackobj.transform.GetChild(7).gameObject.GetComponent<RectTransform>();
        track_dot5 = trackobj.transform.GetChild(8).gameObject.GetComponent<RectTransform>();

        track_dot0img = trackobj.transform.GetChild(3).gameObject.GetComponent<Image>();
        track_dot1img = trackobj.transform.GetChild(4).gameObject.GetComponent<Image>();
        track_dot2img = trackobj.transform.GetChild(5).gameObject.GetComponent<Image>();
        track_dot3img = trackobj.transform.GetChild(6).gameObject.GetComponent<Image>();
        track_dot4img = trackobj.transform.GetChild(7).gameObject.GetComponent<Image>();
        track_dot5img = trackobj.transform.GetChild(8).gameObject.GetComponent<Image>();

        track_dotimages[0] = track_dot0img;
        track_dotimages[1] = track_dot1img;
        track_dotimages[2] = track_dot2img;
        track_dotimages[3] = track_dot3img;
        track_dotimages[4] = track_dot4img;
        track_dotimages[5] = track_dot5img;

        track_dot0txt = track_dot0.transform.GetChild(0).gameObject.GetComponent<Text>();
        track_dot1txt = track_dot1.transform.GetChild(0).gameObject.GetComponent<Text>();
        track_dot2txt = track_dot2.transform.GetChild(0).gameObject.GetComponent<Text>();
        track_dot3txt = track_dot3.transform.GetChild(0).gameObject.GetComponent<Text>();
        track_dot4txt = track_dot4.transform.GetChild(0).gameObject.GetComponent<Text>();
        track_dot5txt = track_dot5.transform.GetChild(0).gameObject.GetComponent<Text>();

        track_dottxts[0] = track_dot0txt;
        track_dottxts[1] = track_dot1txt;
        track_dottxts[2] = track_dot2txt;
        track_dottxts[3] = track_dot3txt;
        track_dottxts[4] = track_dot4txt;
        track_dottxts[5] = track_dot5txt;

        track_p0 = track_dot0.transform.GetChild(1).gameObject.GetComponent<ParticleSystem>();
        track_p1 = track_dot1.transform.GetChild(1).gameObject.GetComponent<ParticleSystem>();
        track_p2 = track_dot2.transform.GetChild(1).gameObject.GetComponent<ParticleSystem>();
        track_p3 = track_dot3.transform.GetChild(1).gameObject.GetComponent<ParticleSystem>();
        track_p4 = track_dot4.transform.GetChild(1).gameObject.GetComponent<ParticleSystem>();
        track_p5 = track_dot5.transform.GetChild(1).gameObject.GetComponent<ParticleSystem>();

        track_ps[0] = track_p0;
        track_ps[1] = track_p1;
        track_ps[2] = track_p2;
        track_ps[3] = track_p3;
        track_ps[4] = track_p4;
        track_ps[5] = track_p5;

        giantscoretext.text = "";

        setTrackPositions();



        //countups!!

        Invoke("startCountUp", 1f);

        Invoke("updateSave", 4f);

        Invoke("checkScoreCheevos", 4.1f);


        //set graph positions

        scorepopup.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 1480, 1100);
        scorepopup.transform.localEulerAngles = new Vector3(0f, 0f, 5f);
        scorepopupcamera.SetActive(false);

    }

    void deacfade()
    {
        screenfade.SetActive(false);
    }


    #region Graph Popup

    public void closeGraphPopup()
    {
        if (clicktimer == 0)
        {
            sfx[6].Play();
            clicktimer = 0.5f;

            LeanTween.rotateZ(scorepopup, 5, 0.25f).setEaseInQuart();
            LeanTween.moveLocalY(scorepopup, 1480, 0.25f).setEaseInQuart().setOnComplete(turnoffscorecam);
        }
    }

    void turnoffscorecam()
    {
        scorepopupcamera.SetActive(false);
    }

    public void openGraphPopup()
    {
        if (clicktimer == 0)
        {
            sfx[6].Play();
            scorepopupcamera.SetActive(true);
            clicktimer = 0.5f;

            LeanTween.rotateZ(scorepopup, 0f, 0.45f).setEaseOutQuart().setDelay(0.1f);
            LeanTween.moveLocalY(scorepopup, 0f, 0.45f).setEaseOutQuart();
        }
    }

    #endregion

    // Update is called once per frame
    void Update()
    {
        if (clicktimer > 0)
        {
            clicktimer -= Time.deltaTime;
            if (clicktimer < 0)
            {
                clicktimer = 0;
            }
        }
    }

    void updateSave()
    {
        SaverLoader.checkForUpdatedScore(GlobalVariables.data_trackrefs[GlobalVariables.chosen_track_index], totalscore, letterscore);
        GlobalVariables.localsave.currency_toots += getTootsNum();
        Debug.Log("new toots: " + GlobalVariables.localsave.currency_toots);
        SaverLoader.updateSavedGame();
        saveanimation.animateSave();
    }

    void checkScoreCheevos()
    {

        //check for platinum
        int numfinished = 0;
        for(int a = 0; a < 100; a++)
        {
            if(int.Parse(GlobalVariables.localsave.data_trackscores[a][2]) > 0)
            {
                numfinished++;
            }
        }
        if(numfinished == 20)
        {
            AchievementSetter.setAchievement("PLAY_ALL_SONGS");
        }


        //check for S rank numbers
        if(letterscore == "S" || letterscore == "SS")
        {
            int numsranks = 0;
            for(int b = 0; b < 100; b++)
            {
                if(GlobalVariables.localsave.data_trackscores[b][1] == "S" || GlobalVariables.localsave.data_trackscores[b][1] == "SS")
                {
                    numsranks++;
                }
            }
            if (numsranks == 1)
            {
                AchievementSetter.setAchievement("S_RANK_01");
            }
            else if (numsranks == 5)
            {
                AchievementSetter.setAchievement("S_RANK_05");
            }
            else if (numsranks == 10)
            {
                AchievementSetter.setAchievement("S_RANK_10");
            }
            else if (numsranks == 15)
            {
                AchievementSetter.setAchievement("S_RANK_15");
            }
            else if (numsranks == 20)
            {
                AchievementSetter.setAchievement("S_RANK_20");
            }

        }

        //check for 0 score
        if(totalscore == 0)
        {
            AchievementSetter.setAchievement("LOW_SCORE");
        }


    }

    public void hoverCont()
    {
        btn_cont_hover.alpha = 0f;
        LeanTween.alphaCanvas(btn_cont_hover, 1f, 0.2f).setEaseOutQuart();
    }
    public void unHoverCont()
    {
        btn_cont_hover.alpha = 1f;
        LeanTween.alphaCanvas(btn_cont_hover, 0f, 0.2f).setEaseOutQuart();
    }
    public void hoverRetry()
    {
        btn_retry_hover.alpha = 0f;
        LeanTween.alphaCanvas(btn_retry_hover, 1f, 0.2f).setEaseOutQuart();
    }
    public void unHoverRetry()
    {
        btn_retry_hover.alpha = 1f;
        LeanTween.alphaCanvas(btn_retry_hover, 0f, 0.2f).setEaseOutQuart();
    }
    public void clickCont()
    {
        if (!clickedleave)
        {
            Debug.Log("CLICKED CONTINUE");
            clickedleave = true;
            screenfade.transform.localScale = new Vector3(0.0001f, 2.25f, 1f);
            screenfade.gameObject.SetActive(true);
            LeanTween.scaleX(screenfade, 1.2f, 0.5f).setEaseInQuad();
            sfx[9].Play();
            Invoke("loadNewScene", 0.65f);
        }
    }
    public void clickRetry()
    {
        if (!clickedleave)
        {
            Debug.Log("CLICKED RETRY");
            clickedleave = true;
            screenfade.transform.localScale = new Vector3(0.0001f, 2.25f, 1f);
            screenfade.gameObject.SetActive(true);
            LeanTween.scaleX(screenfade, 1.2f, 0.5f).setEaseInQuad();
             sfx[9].Play();
            Invoke("reloadLevel", 0.65f);
        }
    }

    void loadNewScene()
    {
        LeanTween.cancelAll();
        SceneManager.LoadScene("levelselect");
    }

    void reloadLevel()
    {
        LeanTween.cancelAll();
        SceneManager.LoadScene("gameplay");
    }

    void startAnims()
    {
        InvokeRepeating("flashContButton", 1f, 1.25f);

        LeanTween.moveLocal(bigscoreshd, new Vector3(68f, -138f, 0f), 0.5f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocal(bigscoreobj, new Vector3(-228f, -334f, 0f), 2.5f).setEaseLinear().setLoopClamp();

        LeanTween.moveLocal(yellowwave, new Vector3(-133, -28, 0), 0.5f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocal(orangewave, new Vector3(-73, -28, 0), 0.35f).setEaseLinear().setLoopClamp();

    }

    void flashContButton()
    {
        btn_cont_flash.alpha = 0.6f;
        LeanTween.alphaCanvas(btn_cont_flash, 0f, 0.6f).setEaseOutQuart();
    }


    #region Track Stuff


    void setTrackPositions()
    {

        trackfullwidth = trackdotspacing * 5f;

        float ab = trackdotsize * 0.5f;

        track_barempty.anchoredPosition3D = new Vector3(trackxpos, (-trackypos) + trackbarheight * 0.5f, 0f);
        track_barfill.anchoredPosition3D = new Vector3(trackxpos, (-trackypos) + trackbarheight * 0.5f, 0f);

        track_barempty.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, trackfullwidth);
        track_barfill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0f);

        track_dot0.anchoredPosition3D = new Vector3(trackxpos - ab, (-trackypos) + ab, 0f);
        track_dot1.anchoredPosition3D = new Vector3(trackxpos - ab + trackdotspacing * 1f, (-trackypos) + ab, 0f);
        track_dot2.anchoredPosition3D = new Vector3(trackxpos - ab + trackdotspacing * 2f, (-trackypos) + ab, 0f);
        track_dot3.anchoredPosition3D = new Vector3(trackxpos - ab + trackdotspacing * 3f, (-trackypos) + ab, 0f);
        track_dot4.anchoredPosition3D = new Vector3(trackxpos - ab + trackdotspacing * 4f, (-trackypos) + ab, 0f);
        track_dot5.anchoredPosition3D = new Vector3(trackxpos - ab + trackdotspacing * 5f, (-trackypos) + ab, 0f);

        track_arrow.anchoredPosition3D = new Vector3(trackxpos - arrowxshift, (-trackypos) + trackarrowyoffset, 0f);

        arrowobj.transform.localScale = new Vector3(0.001f, 1f, 1f);
        LeanTween.scaleX(arrowobj, 1f, 0.5f).setEaseInOutQuart();
    }

    void doCoins()
    {
        sfx[6].Play();
        sfx[8].Play();
        LeanTween.rotateZ(fullpanel, 3f, 0.04f).setDelay(0.2f);
        LeanTween.rotateZ(fullpanel, 0f, 0.04f).setDelay(0.25f);

        tootstext.text = "EARNED " + getTootsNum().ToString() + " TOOTS";

        tootsobj.transform.localScale = new Vector3(2f, 2f, 2f);
        LeanTween.scale(tootsobj, new Vector3(1f, 1f, 1f), 0.5f).setEaseOutBounce();

        LeanTween.alphaCanvas(tootscanvas, 1f, 0.25f);

        Invoke("showContinue", 0.75f);
    }

    int getTootsNum()
    {
        float k = scorepercentage * 375;
        int t = int.Parse(GlobalVariables.data_tracktitles[GlobalVariables.chosen_track_index][6]);
        int l = int.Parse(GlobalVariables.data_tracktitles[GlobalVariables.chosen_track_index][7]);
        float diffmult = 1f;
        float lenmult = 1f;
        if(t > 4)
        {
            diffmult = diffmult + t * 0.04f;
        }
        if(l > 90)
        {
            lenmult = lenmult + (l - 90) * 0.007f;
        }
        Debug.Log("Would have returned " + k + " toots. Length mult = " + lenmult + " and diff mult = " + diffmult);
        k = k * diffmult;
        k = k * lenmult;
        Debug.Log("Getting " + k + " toots.");
        return Mathf.FloorToInt(k);
    }

    void showContinue()
    {
        btn_cont_canvas.alpha = 0f;
        btn_retry_canvas.alpha = 0f;

        btn_graph_canvasgroup.alpha = 0f;


        btn_cont_obj.SetActive(true);

        btn_retry_obj.SetActive(true);


        btn_graph_obj.SetActive(true);

        sfx[7].Play();

        LeanTween.rotateZ(fullpanel, 3f, 0.04f).setDelay(0.2f);
        LeanTween.rotateZ(fullpanel, 0f, 0.04f).setDelay(0.25f);

        btn_cont_obj.transform.localScale = new Vector3(2f, 2f, 2f);
        LeanTween.scale(btn_cont_obj, new Vector3(1f, 1f, 1f), 0.5f).setEaseOutBounce();

        LeanTween.alphaCanvas(btn_cont_canvas, 1f, 0.25f);


        LeanTween.alphaCanvas(btn_retry_canvas, 1f, 0.25f).setDelay(0.4f);

        btn_retry_obj.transform.localScale = new Vector3(2f, 2f, 2f);
        LeanTween.scale(btn_retry_obj, new Vector3(1f, 1f, 1f), 0.5f).setEaseOutBounce().setDelay(0.4f);

        LeanTween.alphaCanvas(btn_graph_canvasgroup, 1f, 0.25f).setDelay(0.6f);

        btn_graph_obj.transform.localScale = new Vector3(2f, 2f, 2f);
        LeanTween.scale(btn_graph_obj, new Vector3(1f, 1f, 1f), 0.5f).setDelay(0.6f).setEaseOutBounce();
    }

    void screenFlash()
    {
        if (!GlobalVariables.localsettings.acc_reduceflashing)
        {
            fullpanel.transform.localEulerAngles = new Vector3(0f, 0f, 2.5f);
            LeanTween.rotateZ(fullpanel, 0f, 0.25f);

            screenflashp.Play();
            screenflashc.alpha = 1f;
            LeanTween.alphaCanvas(screenflashc, 0f, 0.25f).setEaseInQuart();
        }
    }

    void doneWithCountUp()
    {
        if (!GlobalVariables.localsettings.acc_reduceflashing)
        {
            LeanTween.cancel(screenflashc.gameObject);
            screenflashc.alpha = 1f;
            LeanTween.alphaCanvas(screenflashc, 0f, 1f).setEaseInQuint();
        }

        if (scoreindex > 3)
        {
            confettic.startConfetti();
        }
        if (scorepercentage >= 0.4f)
        {
            sfx[5].Play();
        }
        else
        {
            sfx[11].Play();
        }
        sfx[10].Play();

        //sfx
        sfx[6].Play();
    }

    void startCountUp()
    {

        float countlength = 3f;
        Invoke("screenFlash", countlength);
        Invoke("doneWithCountUp", countlength);
        Invoke("doCoins", countlength + 1);
        LeanTween.value(0f, totalscore, countlength).setEaseLinear().setOnUpdate(val =>
        {
            scorecountertext.text = Mathf.FloorToInt(val).ToString("n0");
        });

        LeanTween.value(0f, GlobalVariables.gameplay_notescores[0], countlength).setEaseLinear().setOnUpdate(val =>
        {
            txt_nasties.text = Mathf.FloorToInt(val).ToString("n0");
        });
        LeanTween.value(0f, GlobalVariables.gameplay_notescores[1], countlength).setEaseLinear().setOnUpdate(val =>
        {
            txt_mehs.text = Mathf.FloorToInt(val).ToString("n0");
        });
        LeanTween.value(0f, GlobalVariables.gameplay_notescores[2], countlength).setEaseLinear().setOnUpdate(val =>
        {
            txt_okays.text = Mathf.FloorToInt(val).ToString("n0");
        });
        LeanTween.value(0f, GlobalVariables.gameplay_notescores[3], countlength).setEaseLinear().setOnUpdate(val =>
        {
            txt_nices.text = Mathf.FloorToInt(val).ToString("n0");
        });
        LeanTween.value(0f, GlobalVariables.gameplay_notescores[4], countlength).setEaseLinear().setOnUpdate(val =>
        {
            txt_perfectos.text = Mathf.FloorToInt(val).ToString("n0");
        });

        LeanTween.value(0f, scorepercentage, countlength).setEaseLinear().setOnUpdate(val =>
        {
            if (val > 0 && scoreindex == -1)
            {
                sfx[10].Play();

                Debug.Log("F");
                scoreindex++;
                popScoreAnim(scoreindex);
            }
            else if (val >= 0.2f && scoreindex == 0)
            {
                sfx[0].Play();

                Debug.Log("D");
                scoreindex++;
                popScoreAnim(scoreindex);
            }
            else if (val >= 0.4f && scoreindex == 1)
            {
                sfx[1].Play();

                Debug.Log("C");
                scoreindex++;
                popScoreAnim(scoreindex);
            }
            else if (val >= 0.6f && scoreindex == 2)
            {
                sfx[2].Play();

                Debug.Log("B");
                scoreindex++;
                popScoreAnim(scoreindex);
            }
            else if (val >= 0.8f && scoreindex == 3)
            {
                sfx[3].Play();

                Debug.Log("A");

                scoreindex++;
                popScoreAnim(scoreindex);
            }
            else if (val >= 1f && scoreindex == 4)
            {
                sfx[4].Play();

                Debug.Log("S");
                scoreindex++;
                popScoreAnim(scoreindex);
            }
            else if (val >= 1.35f && scoreindex == 5)
            {
                scoreindex++;
                sfx[12].Play();
                if (!GlobalVariables.localsettings.acc_reduceflashing)
                {
                    fullpanel.transform.localEulerAngles = new Vector3(0f, 0f, -5.5f);
                    LeanTween.rotateZ(fullpanel, 0f, 0.1f);
                }

                arrowobj.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                LeanTween.scale(arrowobj, new Vector3(1f, 1f, 1f), 0.2f).setEaseOutQuart();

                wallbreak.transform.localScale = new Vector3(0.21f, 0.001f, 1f);
                wallbreak.SetActive(true);
                LeanTween.scaleY(wallbreak, 0.22f, 0.17f).setEaseOutBounce();
            }


            track_barfill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, trackfullwidth * val);

            track_arrow.anchoredPosition3D = new Vector3(trackxpos - arrowxshift + trackfullwidth * val, (-trackypos) + trackarrowyoffset, 0f);

        });

    }

    void popScoreAnim(int scoreindex)
    {
        if (!GlobalVariables.localsettings.acc_reduceflashing)
        {
            fullpanel.transform.localEulerAngles = new Vector3(0f, 0f, 1.5f);
            LeanTween.rotateZ(fullpanel, 0f, 0.1f);
        }

        arrowobj.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        LeanTween.scale(arrowobj, new Vector3(1f, 1f, 1f), 0.2f).setEaseOutQuart();

        giantscorediamond.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        LeanTween.scale(giantscorediamond, new Vector3(1f, 1f, 1f), 0.1f).setEaseInOutQuart();

        if (scoreindex == 0)
        {
            giantscoretextr.anchoredPosition3D = new Vector3(-170f, 136f, 0f);
            giantscoretext.text = "F";
            giantscoretextshad.text = "F";
        }
        else if (scoreindex == 1)
        {
            giantscoretextr.anchoredPosition3D = new Vector3(-170f, 136f, 0f);

            giantscoretext.text = "D";
            giantscoretextshad.text = "D";
        }
        else if (scoreindex == 2)
        {
            giantscoretextr.anchoredPosition3D = new Vector3(-174f, 136f, 0f);

            giantscoretext.text = "C";
            giantscoretextshad.text = "C";
        }
        else if (scoreindex == 3)
        {
            giantscoretextr.anchoredPosition3D = new Vector3(-170f, 138f, 0f);
            giantscoretext.text = "B";
            giantscoretextshad.text = "B";
        }
        else if (scoreindex == 4)
        {
            giantscoretextr.anchoredPosition3D = new Vector3(-170f, 141f, 0f);
            giantscoretext.text = "A";
            giantscoretextshad.text = "A";
        }
        else if (scoreindex == 5 || scoreindex == 6)
        {
            giantscoretextr.anchoredPosition3D = new Vector3(-170f, 137f, 0f);
            giantscoretext.text = "S";
            giantscoretextshad.text = "S";
        }

        if (!GlobalVariables.localsettings.acc_reduceflashing)
        {
            screenflashc.alpha = 0.5f;
            LeanTween.alphaCanvas(screenflashc, 0f, 0.15f).setEaseOutQuart();
        }

        track_dotimages[scoreindex].color = new Color32(255, 255, 0, 255);
        track_dottxts[scoreindex].color = new Color32(255, 255, 255, 255);

        track_ps[scoreindex].Play();

    }

    #endregion


}
