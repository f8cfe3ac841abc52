/*
 * Drives a Unity home screen with eight main menu tiles, full-screen panels for how-to-play,
 * credits, settings and quit, and settings popups for graphics, controls, audio buffer, latency
 * and accessibility. Start copies GlobalVariables.localsettings and localsave into the UI widgets.
 * The popup save handlers and tryToSaveSettings write widget values back, and tryToSaveSettings
 * then hands them to SaverLoader. Most UI handlers share one click cooldown, waitforclick, which
 * Update counts down to exactly zero. Animation runs through LeanTween tweens and Invoke callbacks
 * that deactivate panels once they have slid away, and scene changes go through fadeAndLoadScene,
 * which fades to black before loading a scene picked by a small index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Steamworks;
using UnityEngine.Audio;

public class HomeController : MonoBehaviour
{
    /// <summary>
    /// Read only by playSfx, which sends index 2 to sfxhoverobj instead, so element 2 is never
    /// played from this array.
    /// </summary>
    public AudioClip[] allsfx = new AudioClip[3];
    /// <summary>
    /// btncontainers, alltexcontainers, allbtnoutlines, alldotc and paneltxts are parallel arrays
    /// indexed by menu button 0–7. Start fills the private ones from the children or components of
    /// the public ones.
    /// </summary>
    public GameObject[] btncontainers = new GameObject[8];
    public GameObject[] alltexcontainers = new GameObject[8];
    private GameObject[] allbtnoutlines = new GameObject[8];
    private CanvasGroup[] alldotc = new CanvasGroup[8];
    private GameObject[] paneltxts = new GameObject[8];
    public GameObject bgsphere;
    public GameObject champsticker;
    private Image champstickerimg;
    public GameObject playtest_stamp;
    public AudioSource sfxobj;
    public AudioSource musobj;
    public AudioSource mushowto;
    public AudioSource sfxhoverobj;
    public CanvasGroup screenfade;
    public CanvasGroup screenflash;
    // screenshake test
    public GameObject fullcanvas;
    private RectTransform fullcanvasr;
    public GameObject canvasyesno;
    /// <summary>
    /// Seconds left to confirm a graphics change. Zero means no countdown is running.
    /// </summary>
    private float countdowntimer;
    public Text countdowntext;
    public GameObject firsttime_obj;
    /// <summary>
    /// Hover descriptions, one per menu button index. Each must stay aligned with the width at the
    /// same index in buttonstringlengths.
    /// </summary>
    private string[] buttonstrings = { "play the trombone along with a collection of amazing songs!", "Collect all 50 tromboner cards!", "Scared? No shame in being a coward and quitting the fun game!",
    "Freely practice playing the trombone without backing tracks!", "Explore the forgotten chamber that houses the treble clef tootvessel!", "See some names!", "It's just some settings!", "Learn how the game works in excruciating detail!"};
    /// <summary>
    /// Scroll width of each description in canvas units. setDescText turns it into desctxtlimit, so
    /// a longer string needs a larger number here or it wraps back to the start before it has fully
    /// scrolled past.
    /// </summary>
    private int[] buttonstringlengths = { 1860, 1000, 2060, 1900, 2200, 550, 760, 1650};
    public GameObject allpaneltxt;
    public GameObject desctextobj;
    private RectTransform desctextrect;
    /// <summary>
    /// Negative x limit. Update snaps the description back to 530 once it passes this value.
    /// </summary>
    private int desctxtlimit;
    /// <summary>
    /// True while a menu button is hovered. Update only scrolls the description while this is set.
    /// </summary>
    private bool descscrolling;
    private Text desctext;
    public CanvasGroup desctextcanvas;

    public GameObject trombonewheel;
    public GameObject text_tromb;
    public GameObject text_champ;

    public GameObject fullcreditspanel;

    public GameObject allcredits;
    public GameObject creditwave;
    public GameObject creditdots;
    public GameObject creditdots2;
    public AudioMixer mastervol;




    public GameObject fullsettingspanel;
    public GameObject settingswave;
    public GameObject settingsdots;
    public GameObject settingsdots2;

    //settings stuff
    public GameObject graphicspanel;
    public Text cur_res;
    public Text cur_fs;
    public Text cur_vsync;
    public Text cur_latency;
    public Text cur_acc_settings;
    /// <summary>
    /// Start loads this from the saved latency adjustment. It is handed to the latency popup, and
    /// tryToSaveSettings copies it back into localsettings.latencyadjust.
    /// </summary>
    public int homescreen_latency;

    public GameObject controlspanel;
    public GameObject setting_tog_abs;
    public GameObject setting_tog_rel;
    public GameObject setting_tog_calibrate;
    public Text label_sens;
    public Text label_smooth;
    public Text cur_controltext1;
    public Text cur_controltext2;
    public Text cur_controltext3;

    public Text label_buffer;


    public GameObject bufferpanel;

    public GameObject controltest_camera;
    public GameObject controltest_panel;
    public TestControlScript controltest_script;
    /// <summary>
    /// The panel most recently passed to openPopupPanel. killOpenPopup deactivates this object when
    /// a close fade completes.
    /// </summary>
    private GameObject currentpopup;
    public GameObject latencypanel;
    private LatencyController latencyc;
    public GameObject popup_accessibility;

    // how to play stuff
    private int howto_currentpage; // 0 = focus on b1, 1 = focus on b2, etc
    public GameObject howtoplaypanel;
    public GameObject howtowave;
    public GameObject howtodots1;
    public GameObject howtodots2;
    public RectTransform arrowrect;
    public GameObject[] howtobuttons = new GameObject[0];
    public GameObject howtocontent;
    /// <summary>
    /// Cached by activateHowToPage the first time it is needed.
    /// </summary>
    private RectTransform howtocontentr;
    /// <summary>
    /// Y at which setPagePos parks the content after swapping pages. It is set before the outgoing
    /// tween starts so the completion callback reads the correct side.
    /// </summary>
    private float pageyval;

    //quit stuff
    public GameObject fullquitpanel;

    //resolution settings
    public GameObject[] credits_pages = new GameObject[0];

    public Text confirm_setting_headline;
    public Dropdown set_drp_fullscreenmode;
    public Dropdown set_drp_resolution;
    /// <summary>
    /// The last confirmed graphics settings, or the loaded ones. cancelResChange restores the
    /// widgets to these after a rejected or timed-out change.
    /// </summary>
    private int last_chosen_resolution;
    private int last_chosen_screenmode;
    private bool last_chosen_vsync;
    public Toggle set_tog_vsync;
    public Slider set_sld_volume;
    public Dropdown set_drp_baboon_qty;
    public Dropdown set_drp_baboon_pref;
    public Dropdown set_drp_mousecontrol;
    public Slider set_sld_mousespeed;
    public Slider set_sld_mousesmooth;
    public Slider set_sld_buffer;
    
    public Toggle set_tog_accessb_jumpscare;
    public Toggle set_tog_accessb_flashing;
    public Toggle set_tog_accessb_songbgs;
    public Toggle set_tog_accessb_chestclicks;
    public Toggle set_tog_accessb_hatches;
    public SaveIconAnimator saveanim;

    /// <summary>
    /// Index into credits_pages of the page shown in the extended credits view.
    /// </summary>
    private int credits_page;

    public GameObject credits_prev_button;
    public GameObject credits_next_button;
    public CanvasGroup ext_credits_cg;
    public GameObject ext_credits_go;


    public CanvasScaler maincanscale;

    // Use this for initialization
    void Start()
    {
        // adjust canvas to ratio
        if (GlobalVariables.screenratio == "1610")
        {
            // matchWidthOrHeight 0 scales the canvas by screen width and 1 scales it by height.
            // Width is used only when screenratio equals "1610".
            maincanscale.matchWidthOrHeight = 0;
        } else
        {
            maincanscale.matchWidthOrHeight = 1;
        }

        // have to do this otherwise can scroll even when panel is off on load
        graphicspanel.SetActive(false);

        // Cache the latency controller before deactivating its panel. openLatencyPanel later
        // writes avg_latency through this reference.
        latencyc = latencypanel.transform.GetComponent<LatencyController>();
        latencypanel.SetActive(false);

        // show or hide champ sticker
        if (!GlobalVariables.localsave.progression_trombone_champ)
        {
            champsticker.SetActive(false);
            // A null image tells Update to skip the sticker colour cycling.
            champstickerimg = null;
        } else
        {
            champsticker.SetActive(true);
            champstickerimg = champsticker.transform.GetComponent<Image>();
        }

        // playtest stamp
        if (!GlobalVariables.playtest_mode)
        {
            playtest_stamp.SetActive(false);
        } 

        //close how to play, credits etc!
        howtoplaypanel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(1920, 0, 0);
        // Each full panel starts one screen width (1920) to the right and inactive. The panel
        // functions slide it to x=0 and back.
        howtoplaypanel.SetActive(false);

        fullcreditspanel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(1920, 0, 0);
        fullcreditspanel.SetActive(false);

        fullsettingspanel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(1920, 0, 0);
        fullsettingspanel.SetActive(false);

        fullquitpanel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(1920, 0, 0);
        fullquitpanel.SetActive(false);

        if (canvasyesno.activeInHierarchy)
        {
            canvasyesno.SetActive(false);
        }
        // set settings menu!
        Debug.Log("INITIALIZE SETTINGS MENU!!");
        // The settings panel was deactivated above, before these widget values are assigned.
        // changeGraphicSetting checks that the panel is active, so it does nothing if these
        // assignments raise change events.
        set_tog_vsync.isOn = GlobalVariables.localsettings.vsync;
        set_sld_volume.value = GlobalVariables.localsettings.maxvolume;

        set_drp_baboon_qty.value = GlobalVariables.localsettings.baboonqty;
        set_drp_baboon_pref.value = GlobalVariables.localsettings.baboonpref;
        set_drp_fullscreenmode.value = GlobalVariables.localsettings.fullscreenmode;
        // Record the loaded values as the state to revert to if a later graphics change is
        // cancelled.
        last_chosen_screenmode = GlobalVariables.localsettings.fullscreenmode;
        last_chosen_vsync = GlobalVariables.localsettings.vsync;
        homescreen_latency = GlobalVariables.localsettings.latencyadjust;

        // The jumpscare toggle is inverted: on means jumpscare is false. closeAccessibilityPanel
        // and tryToSaveSettings invert it the same way on the way back.
        set_tog_accessb_jumpscare.isOn = !GlobalVariables.localsettings.jumpscare;
        set_tog_accessb_flashing.isOn = GlobalVariables.localsettings.acc_reduceflashing;
        set_tog_accessb_songbgs.isOn = GlobalVariables.localsettings.acc_disablesongbgs;
        set_tog_accessb_chestclicks.isOn = GlobalVariables.localsettings.acc_reducechestclicks;
        set_tog_accessb_hatches.isOn = GlobalVariables.localsettings.acc_unlockhatches;

        // Loads the buffer slider and label without playing the hover sound.
        setBufferValues();

        // Applies the saved mouse mode, calibration, control mode, sensitivity and smoothing to
        // the controls popup.
        setControlPanelSettings();


        //populate dropdown menu options for resolution
        set_drp_resolution.ClearOptions();
        // Build one label per entry of the parallel all_res_w and all_res_h arrays, so widths 1920
        // and heights 1080 become "1920 x 1080". The dropdown index is therefore the same index
        // used into both arrays everywhere else.
        System.Collections.Generic.List<string> dropListt = new System.Collections.Generic.List<string>();
        dropListt.Clear();

        for (int i = 0; i < GlobalVariables.all_res_w.Length; i++)
        {
            dropListt.Add(GlobalVariables.all_res_w[i].ToString() + " x " + GlobalVariables.all_res_h[i].ToString());
        }
        set_drp_resolution.AddOptions(dropListt);
        dropListt = null; // forget this arbitrary list

        //and set the dropdowns
        for (int i = 0; i < GlobalVariables.all_res_w.Length; i++)
        {
            // Select the first entry whose width and height both equal the saved resolution. If
            // none match, this loop sets neither the dropdown value nor last_chosen_resolution.
            if (GlobalVariables.all_res_w[i] == GlobalVariables.localsettings.res_w && GlobalVariables.all_res_h[i] == GlobalVariables.localsettings.res_h)
            {
                Debug.Log("found a matching res! index: " + i);
                set_drp_resolution.value = i;
                last_chosen_resolution = i;

                break;
            }

        }

        // Must run after the resolution dropdown is filled and selected, because setSettingsText
        // indexes all_res_w and all_res_h by the dropdown value.
        setSettingsText();

        //hide description
        desctextcanvas.alpha = 0.1f;

        fullcanvasr = fullcanvas.GetComponent<RectTransform>();


        // set up the button highlighting
        desctext = desctextobj.GetComponent<Text>();
        desctextrect = desctextobj.GetComponent<RectTransform>();

        // Fill the per-button arrays, skipping null tiles and any index beyond allpaneltxt's child
        // count. Outlines start at 0.5 and texts at 0.8, the same resting scales hoverbtn returns
        // them to on hover-out.
        for (int i = 0; i < 8; i++)
        {
            if (alltexcontainers[i])
            {
                alldotc[i] = alltexcontainers[i].GetComponent<CanvasGroup>();
                alldotc[i].alpha = 0;
            }

            if (btncontainers[i])
            {
                // The outline is the first child of each tile.
                allbtnoutlines[i] = btncontainers[i].transform.GetChild(0).gameObject;
                allbtnoutlines[i].transform.localScale = new Vector3(.5f, .5f, 1);
            }

            if (allpaneltxt.transform.childCount > i)
            {
                
                paneltxts[i] = allpaneltxt.transform.GetChild(i).gameObject;
                allpaneltxt.transform.GetChild(i).gameObject.transform.localScale = new Vector3(.8f, .8f, .8f);
            }
        }

        // pulse the trombone button wheel
        LeanTween.scale(trombonewheel, new Vector3(.86f, .86f, 1), .5f).setLoopPingPong().setEaseInOutQuad();

        // do the background button icon wavy effect

        LeanTween.moveLocal(alltexcontainers[0], new Vector3(98, -227, 0), 2.5f).setEaseLinear().setLoopClamp();
        // Each container slides linearly to a fixed local offset over 2.5 s. setLoopClamp restarts
        // it from its start position every cycle.
        LeanTween.moveLocal(alltexcontainers[1], new Vector3(53, 122, 0), 2.5f).setEaseLinear().setLoopClamp();

        LeanTween.moveLocal(alltexcontainers[3], new Vector3(0, 110, 0), 2.5f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocal(alltexcontainers[4], new Vector3(0, 110, 0), 2.5f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocal(alltexcontainers[5], new Vector3(0, 110, 0), 2.5f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocal(alltexcontainers[6], new Vector3(0, 110, 0), 2.5f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocal(alltexcontainers[7], new Vector3(0, 110, 0), 2.5f).setEaseLinear().setLoopClamp();

        // Fade in from black over 0.5 s.
        screenfade.alpha = 1;
        LeanTween.alphaCanvas(screenfade, 0, .5f).setEaseInOutQuart();

        // The logo animation, one screen flash and the looping panel backgrounds all start on
        // load.
        doMainMenuLogoAnim();
        quickFlash(1);
        doCreditsAnim();
        //DO FIRST TIME HERE
        if (GlobalVariables.localsave.first_time_in_homescreen)
        {
            // Shown until hideFirstTimePopUp clears the flag and saves.
            firstTimePopUpShow();
        }
        else
        {
            firsttime_obj.SetActive(false);
        }

        // Reset both paged views to their first page. With anim false, activateExtendedCreditsPage
        // also hides every other credits page.
        activateHowToPage(0, false);
        activateExtendedCreditsPage(0, false);
        // The extended credits view and its parent start hidden. clickOpenExtendedCreditsPage
        // reactivates both.
        ext_credits_go.SetActive(false);
        ext_credits_go.transform.parent.gameObject.SetActive(false);
    }


    //CONTROL PANEL FUNCTIONS
    public void toggleAbs()
    {
        // Absolute and relative modes are exclusive, and choosing absolute also clears
        // calibration. The label is refreshed because its suffix depends on the active mode.
        toggleOn(setting_tog_abs, true);
        toggleOn(setting_tog_rel, false);
        toggleOn(setting_tog_calibrate, false);
        playSfx(4);
        setSensLabel();
    }
    /// <summary>
    /// Leaves calibration untouched, unlike toggleAbs.
    /// </summary>
    public void toggleRel()
    {
        toggleOn(setting_tog_abs, false);
        toggleOn(setting_tog_rel, true);
        playSfx(4);
        setSensLabel();
    }
    public void toggleCalibrate()
    {
        // Flips calibration by reading its checkmark's current state, then forces relative mode.
        // Turning calibration on from here therefore always leaves relative mode selected.
        toggleOn(setting_tog_calibrate, !setting_tog_calibrate.transform.GetChild(2).gameObject.activeSelf);
        toggleOn(setting_tog_abs, false);
        toggleOn(setting_tog_rel, true);
        playSfx(4);
        setSensLabel();
    }
    /// <summary>
    /// Child 2 of each toggle panel is its checkmark, and its activeSelf is the state that
    /// startControlTest, setSensLabel and saveCloseControlsPanel read back. Off dims the panel to
    /// 35% alpha. On cancels running tweens, snaps the panel to 1.02 scale and 3 degrees, and eases
    /// it back over 0.1 s.
    /// </summary>
    public void toggleOn(GameObject togpanel, bool onoff)
    {
        if (!onoff)
        {
            togpanel.transform.GetChild(2).gameObject.SetActive(false);
            togpanel.transform.GetComponent<Image>().color = new Color(1, 1, 1, .35f);
        } else if (onoff)
        {
            
            LeanTween.cancel(togpanel);
            togpanel.transform.localScale = new Vector3(1.02f, 1.02f, 1);
            togpanel.transform.localEulerAngles = new Vector3(0, 0, 3);
            LeanTween.scale(togpanel, new Vector3(1, 1, 1), .1f).setEaseOutQuart();
            LeanTween.rotateLocal(togpanel, new Vector3(0, 0, 0), .1f).setEaseOutQuart();
            

            togpanel.transform.GetChild(2).gameObject.SetActive(true);
            togpanel.transform.GetComponent<Image>().color = new Color(1, 1, .9f, 1);
        }
    }
    public void closeControlTest()
    {
    }

    /// <summary>
    /// Crossfades to the how-to music and copies the popup's unsaved control choices into the test
    /// script, so settings can be tried before saving. It then shows the test camera and unfolds
    /// the test panel from 0.001 to full width over 0.3 s.
    /// </summary>
    public void startControlTest()
    {
        playSfx(1);

        fadeHowToMus(true);

        // Mode 0 when the absolute checkmark is showing, otherwise 1. saveCloseControlsPanel uses
        // the same mapping.
        if (setting_tog_abs.transform.GetChild(2).gameObject.activeSelf)
            controltest_script.mouse_movementmode = 0;
        else
            controltest_script.mouse_movementmode = 1;

        controltest_script.mousecontrolmode = set_drp_mousecontrol.value;
        controltest_script.sensitivity = set_sld_mousespeed.value;
        controltest_script.mouse_smoothing = set_sld_mousesmooth.value;

        controltest_camera.SetActive(true);
        controltest_panel.transform.localScale = new Vector3(.001f, 1, 1);
        LeanTween.scaleX(controltest_panel, 1, .3f).setEaseOutQuart();

        controltest_script.startControlTest();
    }

    /// <summary>
    /// Reverses startControlTest by restoring the main music and hiding the test camera. Update
    /// also calls this on Escape or Return while that camera is active.
    /// </summary>
    public void endControlTest()
    {
        fadeHowToMus(false);
        playSfx(0);
        controltest_script.endControlTest();
        controltest_camera.SetActive(false);
    }

    /// <summary>
    /// Checks the shared cooldown, then sets it to 0.15 s. The view is reset to page 0 before
    /// showing, then scales from 1.2 to 1 while its CanvasGroup fades in over 0.15 s.
    /// </summary>
    public void clickOpenExtendedCreditsPage()
    {
        if (waitforclick > 0)
            return;

        waitforclick = .15f;

        fadeHowToMus(true);

        activateExtendedCreditsPage(0, false);

        playSfx(1);
        ext_credits_cg.alpha = 0;
        ext_credits_go.SetActive(true);
        ext_credits_go.transform.parent.gameObject.SetActive(true);
        ext_credits_go.transform.localScale = new Vector3(1.2f, 1.2f, 1);
        LeanTween.scale(ext_credits_go, new Vector3(1, 1, 1), .15f).setEaseOutQuart();
        LeanTween.alphaCanvas(ext_credits_cg, 1, .15f).setEaseOutQuart();
    }

    /// <summary>
    /// Copies saved control settings into the popup. A movement mode other than 0 or 1 leaves both
    /// mode toggles as they were.
    /// </summary>
    private void setControlPanelSettings()
    {
        if (GlobalVariables.localsettings.mouse_movementmode == 0)
        {
            toggleOn(setting_tog_abs, true);
            toggleOn(setting_tog_rel, false);
        } else if (GlobalVariables.localsettings.mouse_movementmode == 1)
        {
            toggleOn(setting_tog_abs, false);
            toggleOn(setting_tog_rel, true);
        }

        toggleOn(setting_tog_calibrate, GlobalVariables.localsettings.calibrationscreen);

        set_drp_mousecontrol.value = GlobalVariables.localsettings.mousecontrolmode;
        set_sld_mousespeed.value = GlobalVariables.localsettings.sensitivity;
        set_sld_mousesmooth.value = GlobalVariables.localsettings.mouse_smoothing;

        setSensLabel();
        setSmoothLabel();
    }

    // EXTENDED CREDITS PAGE
    private void activateExtendedCreditsPage(int dir, bool anim)
    {
        // Without animation, dir is ignored and the view resets to page 0 with every other page
        // hidden. With animation, dir of +1 or -1 moves one page: the new page starts 200 units to
        // that side (x=200 for next) and slides to x=0 in 0.2 s, while the old page is simply
        // hidden.
        if (!anim)
        {
            credits_page = 0;
            for (int i = 0; i < credits_pages.Length; i++)
            {
                credits_pages[i].SetActive(false);
            }
            credits_pages[credits_page].SetActive(true);
            credits_pages[credits_page].transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -75, 0);
        } else
        {
            // Sets the cooldown itself, so next and prev clicks within 0.15 s fail their own
            // waitforclick check.
            waitforclick = 0.15f;
            playSfx(4);
            credits_pages[credits_page].SetActive(false);
            credits_page += dir;
            credits_pages[credits_page].gameObject.SetActive(true);
            credits_pages[credits_page].transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(200 * dir, -75, 0);
            LeanTween.moveLocalX(credits_pages[credits_page], 0, .2f).setEaseOutQuart();
        }

        // The prev and next buttons are hidden on the first and last page. This is what keeps
        // credits_page inside the array for the ±1 steps above.
        if (credits_page == 0)
        {
            credits_prev_button.SetActive(false);
        } else
        {
            credits_prev_button.SetActive(true);
        }

        if (credits_page == credits_pages.Length - 1)
        {
            credits_next_button.SetActive(false);
        } else
        {
            credits_next_button.SetActive(true);
        }


    }

    /// <summary>
    /// Fades out over 0.15 s and hides both objects in disableExtCanvas when the fade completes.
    /// The 0.2 s cooldown outlasts that fade.
    /// </summary>
    public void clickCloseExtendedCreditsPage()
    {
        if (waitforclick > 0)
            return;

        fadeHowToMus(false);

        playSfx(0);

        waitforclick = .2f;

        LeanTween.scale(ext_credits_go, new Vector3(.9f, .9f, 1), .15f).setEaseOutQuart();
        LeanTween.alphaCanvas(ext_credits_cg, 0, .15f).setEaseOutQuart().setOnComplete(disableExtCanvas);
        
    }

    private void disableExtCanvas()
    {
        ext_credits_go.SetActive(false);
        ext_credits_go.transform.parent.gameObject.SetActive(false);
    }

    public void clickCreditsNext()
    {
        if (waitforclick > 0)
            return;

        activateExtendedCreditsPage(1, true);
    }
    public void clickCreditsPrev()
    {
        if (waitforclick > 0)
            return;

        activateExtendedCreditsPage(-1, true);
    }

    /// <summary>
    /// Rebuilds the settings panel summary. Resolution, screen mode and vsync come from the
    /// widgets, while latency, accessibility and control lines come from localsettings, so new
    /// values must be written there before this call to appear.
    /// </summary>
    private void setSettingsText()
    {
        cur_res.text = (GlobalVariables.all_res_w[set_drp_resolution.value] + " x " + GlobalVariables.all_res_h[set_drp_resolution.value]).ToString();

        // A mode outside 0–3 leaves cur_fs with its previous text.
        if (set_drp_fullscreenmode.value == 0) // fullscreen window
            cur_fs.text = "Fullscreen Window";
        else if (set_drp_fullscreenmode.value == 1) // exclusive
            cur_fs.text = "Exclusive Fullscreen";
        else if (set_drp_fullscreenmode.value == 2) // maximized
            cur_fs.text = "Maximized Window";
        else if (set_drp_fullscreenmode.value == 3) // window
            cur_fs.text = "Windowed";


        if (set_tog_vsync.isOn)
            cur_vsync.text = "vsync: on";
        else
            cur_vsync.text = "vsync: off";

        cur_latency.text = "timing adjust: " + Mathf.Floor(GlobalVariables.localsettings.latencyadjust) + "ms";

        // Counts enabled accessibility options, 0 to 5, with jumpscare counted when it is off. For
        // example, jumpscare off plus reduced flashing gives 2 and the plural "settings active".
        int active_acc = 0;

        if (!GlobalVariables.localsettings.jumpscare)
            active_acc++;
        if (GlobalVariables.localsettings.acc_reduceflashing)
            active_acc++;
        if (GlobalVariables.localsettings.acc_reducechestclicks)
            active_acc++;
        if (GlobalVariables.localsettings.acc_disablesongbgs)
            active_acc++;
        if (GlobalVariables.localsettings.acc_unlockhatches)
            active_acc++;

        if (active_acc == 1)
            cur_acc_settings.text = (active_acc) + " setting active";
        else
            cur_acc_settings.text = (active_acc) + " settings active";

        // Control mode 0, or any value outside 1–3, keeps the default text.
        string c1toptext = "default (up/down inverted)";
        if (GlobalVariables.localsettings.mousecontrolmode == 1)
            c1toptext = "up/down (not inverted)";
        else if (GlobalVariables.localsettings.mousecontrolmode == 2)
            c1toptext = "left to right";
        else if (GlobalVariables.localsettings.mousecontrolmode == 3)
            c1toptext = "right to left";


        cur_controltext1.text = c1toptext;

        // Absolute mode (0) shows sensitivity as a multiplier with an x suffix, so 1.5 becomes
        // "1.50x". Relative mode shows the bare number.
        if (GlobalVariables.localsettings.mouse_movementmode == 0)
            cur_controltext2.text = "sensitivity: " + GlobalVariables.localsettings.sensitivity.ToString("0.00") + "x";
        else
            cur_controltext2.text = "sensitivity: " + GlobalVariables.localsettings.sensitivity.ToString("0.00");

        // Smoothing is shown at one tenth of the stored value, so 5 shows as 0.50. setSmoothLabel
        // uses the same scale.
        cur_controltext3.text = "smoothing: " + (GlobalVariables.localsettings.mouse_smoothing * .1f).ToString("0.00");
    }

    /// <summary>
    /// Opening reloads the popup from localsettings, which discards unsaved changes left by
    /// closeControlsPanel.
    /// </summary>
    public void openControlsPanel()
    {
        openPopupPanel(controlspanel);
        setControlPanelSettings();
    }

    public void setSensLabel()
    {
        if (setting_tog_abs.transform.GetChild(2).gameObject.activeSelf)
            label_sens.text = "mouse sensitivity: " + set_sld_mousespeed.value.ToString("0.00") + "x";
        else
            label_sens.text = "mouse sensitivity: " + set_sld_mousespeed.value.ToString("0.00");
    }

    public void setSmoothLabel()
    {
        label_smooth.text = "smoothing: " + (set_sld_mousesmooth.value * .1f).ToString("0.00");
    }

    public void setBufferLabelWithSound()
    {
        setBufferLabel(true);
    }

    /// <summary>
    /// Slider value v maps to a buffer size of v*64+64, so 0 gives 64 and 3 gives 256.
    /// </summary>
    private void setBufferLabel(bool dosfx)
    {
        label_buffer.text = "buffer size: " + (set_sld_buffer.value * 64 + 64);
        if (dosfx)
            sfxhoverobj.Play();
    }

    /// <summary>
    /// Inverse of the label mapping: 256 / 64 - 1 = 3.
    /// </summary>
    private void setBufferValues()
    {
        set_sld_buffer.value = GlobalVariables.localsettings.aud_buffersize / 64 - 1;
        setBufferLabel(false);
    }

    /// <summary>
    /// Stores the chosen size in localsettings and passes it to SaverLoader.setAudioBuffer. It then
    /// stops and replays both music sources, which restarts them from the beginning, before closing
    /// the popup.
    /// </summary>
    public void applyBufferValues()
    {
        Debug.Log("SETTING BUFFER TO " + (set_sld_buffer.value * 64 + 64));
        GlobalVariables.localsettings.aud_buffersize = (int)(set_sld_buffer.value * 64 + 64);
        SaverLoader.setAudioBuffer(GlobalVariables.localsettings.aud_buffersize);

        musobj.Stop();
        musobj.Play();
        mushowto.Stop();
        mushowto.Play();

        closeBufferPanel();
    }

    public void openBufferPanel()
    {
        setBufferValues();
        openPopupPanel(bufferpanel);
    }
    public void closeBufferPanel()
    {
        closePopupPanel(bufferpanel);
    }

    /// <summary>
    /// Writes the popup's values into localsettings, reading calibration from its checkmark child.
    /// closeControlsPanel closes without this write. Within this class, the values are persisted by
    /// tryToSaveSettings when the settings panel is hidden.
    /// </summary>
    public void saveCloseControlsPanel()
    {
        if (setting_tog_abs.transform.GetChild(2).gameObject.activeSelf)
            GlobalVariables.localsettings.mouse_movementmode = 0;
        else
            GlobalVariables.localsettings.mouse_movementmode = 1;

        GlobalVariables.localsettings.mousecontrolmode = set_drp_mousecontrol.value;
        GlobalVariables.localsettings.sensitivity = set_sld_mousespeed.value;
        GlobalVariables.localsettings.mouse_smoothing = set_sld_mousesmooth.value;
        GlobalVariables.localsettings.calibrationscreen = setting_tog_calibrate.transform.GetChild(2).gameObject.activeSelf;

        setSettingsText();
        closePopupPanel(controlspanel);
    }

    public void closeControlsPanel()
    {
        closePopupPanel(controlspanel);
    }

    public void openGraphicsPanel()
    {
        openPopupPanel(graphicspanel);
    }

    public void closeGraphicsPanel()
    {
        closePopupPanel(graphicspanel);
    }

    public void openAccessibilityPanel()
    {
        openPopupPanel(popup_accessibility);
    }

    /// <summary>
    /// Applies the toggles to localsettings before closing, then refreshes the summary count. The
    /// jumpscare toggle is inverted as in Start.
    /// </summary>
    public void closeAccessibilityPanel()
    {
        GlobalVariables.localsettings.jumpscare = !set_tog_accessb_jumpscare.isOn;
        GlobalVariables.localsettings.acc_reduceflashing = set_tog_accessb_flashing.isOn;
        GlobalVariables.localsettings.acc_disablesongbgs = set_tog_accessb_songbgs.isOn;
        GlobalVariables.localsettings.acc_reducechestclicks = set_tog_accessb_chestclicks.isOn;
        GlobalVariables.localsettings.acc_unlockhatches = set_tog_accessb_hatches.isOn;

        closePopupPanel(popup_accessibility);
        setSettingsText();
    }

    /// <summary>
    /// Records pan as currentpopup, then fades its CanvasGroup from 0 to 1 in 0.1 s while scaling
    /// it from 0.85 to 1 over 0.2 s. With reduced flashing the panel starts at full scale, so only
    /// the fade plays. pan must have a CanvasGroup.
    /// </summary>
    private void openPopupPanel(GameObject pan)
    {
        playSfx(1);
        currentpopup = pan;
        pan.transform.GetComponent<CanvasGroup>().alpha = 0;
        pan.SetActive(true);
        if (!GlobalVariables.localsettings.acc_reduceflashing)
            pan.transform.localScale = new Vector3(0.85f, 0.85f, 1);
        else
            pan.transform.localScale = new Vector3(1, 1, 1);

        LeanTween.scale(pan, new Vector3(1, 1, 1), .2f).setEaseOutQuint();
        LeanTween.alphaCanvas(pan.transform.GetComponent<CanvasGroup>(), 1, .1f);

    }

    /// <summary>
    /// Cancels tweens on pan first so an unfinished scale-up cannot fight the shrink. With reduced
    /// flashing only the 0.1 s fade runs. Deactivation happens in killOpenPopup, which acts on
    /// currentpopup.
    /// </summary>
    private void closePopupPanel(GameObject pan)
    {
        playSfx(0);
        LeanTween.cancel(pan);
        pan.transform.GetComponent<CanvasGroup>().alpha = 1;
        if (!GlobalVariables.localsettings.acc_reduceflashing)
            LeanTween.scale(pan, new Vector3(.9f, .9f, 1), .08f).setEaseOutQuint();
        LeanTween.alphaCanvas(pan.transform.GetComponent<CanvasGroup>(), 0, .1f).setOnComplete(killOpenPopup);
    }

    private void killOpenPopup()
    {
        currentpopup.SetActive(false);
    }

    /// <summary>
    /// Seeds the popup with homescreen_latency and fades the main music from 1 to 0 over 0.2 s
    /// while the popup is open. closeLatencyPanel fades it back.
    /// </summary>
    public void openLatencyPanel()
    {
        latencyc.avg_latency = homescreen_latency;


        LeanTween.value(1, 0, .2f).setEaseLinear().setOnUpdate((float val) =>
        {
            musobj.volume = val;
            });
        openPopupPanel(latencypanel);
    }

    /// <summary>
    /// Receives the measured latency, writes it to localsettings.latencyadjust and closes the
    /// popup, which restores the music volume.
    /// </summary>
    public void applyLatency(int newlatency)
    {
        playSfx(5);
        GlobalVariables.localsettings.latencyadjust = newlatency;
        setSettingsText();
        closeLatencyPanel();
    }

    public void closeLatencyPanel()
    {
        LeanTween.value(0, 1, .2f).setEaseLinear().setOnUpdate((float val) => {
            musobj.volume = val;
        });
        closePopupPanel(latencypanel);
    }

    private void turnofflatencypanel()
    {
        latencypanel.SetActive(false);
    }

    /// <summary>
    /// The popup's first child grows from near zero to full size with a bounce over 0.3 s.
    /// </summary>
    private void firstTimePopUpShow()
    {
        GameObject firstpopobj = firsttime_obj.transform.GetChild(0).gameObject;
        firsttime_obj.SetActive(true);
        firstpopobj.transform.localScale = new Vector3(.0001f, .0001f, 1);
        LeanTween.scale(firstpopobj, new Vector3(1, 1, 1), .3f).setEaseOutBounce();
    }
    /// <summary>
    /// Slider value v sets the mixer parameter "mastervol" to (v-1)*60: 1 gives 0, 0.5 gives -30
    /// and 0 gives -60.
    /// </summary>
    public void changeVol()
    {
        mastervol.SetFloat("mastervol", (set_sld_volume.value-1) * 60);
    }

    /// <summary>
    /// Clears the first-time flag and saves the game at once. It then shrinks the popup and
    /// deactivates it when the tween completes.
    /// </summary>
    public void hideFirstTimePopUp()
    {
        GlobalVariables.localsave.first_time_in_homescreen = false;
        playSfx(1);
        SaverLoader.updateSavedGame();

        LeanTween.scale(firsttime_obj.transform.GetChild(0).gameObject, new Vector3(.001f, .001f, 1), .3f).setEaseInQuad().setOnComplete(firstTimeSetActiveFalse);
    }

    private void firstTimeSetActiveFalse()
    {
        firsttime_obj.SetActive(false);
    }

    /// <summary>
    /// Applies the dropdowns and the vsync toggle at once through SaverLoader.applySettings, then
    /// shows the keep-or-revert dialog and starts its 8 s countdown. It acts only while the
    /// settings panel is active in the hierarchy. screenratio is checked again after applying, as
    /// in Start.
    /// </summary>
    public void changeGraphicSetting()
    {
        if (fullsettingspanel.activeInHierarchy)
        {
            // actually change res etc
            SaverLoader.applySettings(GlobalVariables.all_res_w[set_drp_resolution.value], GlobalVariables.all_res_h[set_drp_resolution.value], set_drp_fullscreenmode.value, set_tog_vsync.isOn);

            canvasyesno.SetActive(true);

            // adjust canvas to ratio
            if (GlobalVariables.screenratio == "1610")
            {
                maincanscale.matchWidthOrHeight = 0;
            }
            else
            {
                maincanscale.matchWidthOrHeight = 1;
            }

            startCountdown();
        }
    }

    /// <summary>
    /// Update counts this down and calls cancelResChange when it reaches zero.
    /// </summary>
    private void startCountdown()
    {
        playSfx(2);
        countdowntimer = 8;
    }

    /// <summary>
    /// Restores the widgets to the last confirmed values and re-applies them, then stops the
    /// countdown and hides the dialog. Update also reaches this on timeout.
    /// </summary>
    public void cancelResChange()
    {
        playSfx(0);
        set_drp_resolution.value = last_chosen_resolution;
        set_drp_fullscreenmode.value = last_chosen_screenmode;
        set_tog_vsync.isOn = last_chosen_vsync;

        Debug.Log("reverting to last res: " + GlobalVariables.all_res_w[last_chosen_resolution] + "x" + GlobalVariables.all_res_h[last_chosen_resolution]);
        SaverLoader.applySettings(GlobalVariables.all_res_w[set_drp_resolution.value], GlobalVariables.all_res_h[set_drp_resolution.value], set_drp_fullscreenmode.value, set_tog_vsync.isOn);


        Debug.Log("resolution countdown CANCELED!");
        countdowntimer = 0;
        canvasyesno.SetActive(false);
        
    }
    /// <summary>
    /// Makes the current widget values the new revert point and refreshes the summary. Nothing is
    /// written to localsettings here; tryToSaveSettings does that.
    /// </summary>
    public void confirmResChange()
    {
        playSfx(1);
        last_chosen_resolution = set_drp_resolution.value;
        last_chosen_screenmode = set_drp_fullscreenmode.value;
        last_chosen_vsync = set_tog_vsync.isOn; // I know the last one's redundant but why not

        Debug.Log("resolution countdown CONFIRMED!");
        countdowntimer = 0;
        canvasyesno.SetActive(false);
        setSettingsText();
    }

    /// <summary>
    /// Keeps vsync off unless the screen mode is 1, which setSettingsText labels exclusive
    /// fullscreen.
    /// </summary>
    public void checkfullscreenvsync()
    {
        if (set_drp_fullscreenmode.value != 1)
        {
            if (set_tog_vsync.isOn)
                set_tog_vsync.isOn = false;
        }
    }

    /// <summary>
    /// Turning vsync on forces screen mode 1, the counterpart of checkfullscreenvsync. The toggle's
    /// second child shows the on/off text.
    /// </summary>
    public void changeboolvsync()
    {
        playSfx(2);
        string str = "on";
        if (!set_tog_vsync.isOn)
        {
            str = "off";
        } else
        {
            set_drp_fullscreenmode.value = 1;
        }

        set_tog_vsync.gameObject.transform.GetChild(1).GetComponent<Text>().text = str;
    }

    public void changebooljumpscare()
    {
        playSfx(2);
    }

    //how to play

    public void clickhtbtn1()
    {
        clickedHowToButton(0);
    }
    public void clickhtbtn2()
    {
        clickedHowToButton(1);
    }
    public void clickhtbtn3()
    {
        clickedHowToButton(2);
    }
    public void clickhtbtn4()
    {
        clickedHowToButton(3);
    }
    public void clickhtbtn5()
    {
        clickedHowToButton(4);
    }
    public void clickhtbtn6()
    {
        clickedHowToButton(5);
    }

    /// <summary>
    /// Ignored during the cooldown or when the page is already shown. The 0.35 s cooldown covers
    /// the whole page swap, which finishes about 0.29 s after it starts.
    /// </summary>
    private void clickedHowToButton(int btnindex)
    {
        if (waitforclick <= 0 && howto_currentpage != btnindex)
        {
            waitforclick = 0.35f;
            activateHowToPage(btnindex, true);
            playSfx(4);
        }
    }

    /// <summary>
    /// Moves the arrow beside the chosen button, highlights that button and swaps the content page
    /// with two tweens. Page 5 also sets an achievement.
    /// </summary>
    private void activateHowToPage(int pagenum, bool makesound)
    {
        if (pagenum == 5)
            AchievementSetter.setAchievement("SCHOLAR");

        // dir is +1 when moving to a later page and -1 when moving to an earlier one. Equal page
        // numbers count as forward.
        int dir = 1;
        if (pagenum < howto_currentpage)
        { // going "backward" - direction is UP so invert it
            dir = -1;
        }
        howto_currentpage = pagenum;


        GameObject btn;

        // Reset every button to white text at 0.75 scale with its highlight CanvasGroup (child 0)
        // hidden, before the chosen button is restyled.
        for (int i = 0; i < howtobuttons.Length; i++)
        {
            GameObject hb2 = howtobuttons[i];
            hb2.transform.GetChild(1).GetComponent<Text>().color = new Color(1, 1, 1);
            LeanTween.scale(hb2.transform.GetChild(1).gameObject, new Vector3(.75f, .75f, .75f), .01f);
            hb2.transform.GetChild(0).GetComponent<CanvasGroup>().alpha = 0;
        }

        btn = howtobuttons[pagenum];
        LeanTween.cancel(btn);
        LeanTween.cancel(arrowrect.gameObject);

        // The arrow eases from its current y to 8 units above the chosen button's y in 0.16 s,
        // with x fixed at 6.
        LeanTween.value(arrowrect.anchoredPosition3D.y, btn.transform.GetComponent<RectTransform>().anchoredPosition3D.y + 8, .16f).setEaseOutQuint().setOnUpdate((float val)=> 
        {
            arrowrect.anchoredPosition3D = new Vector3(6, val, 0);
            });
        // now do a little pop on the text
        btn.transform.GetChild(1).GetComponent<Text>().color = new Color(0, 0, 0);
        

        LeanTween.scale(btn.transform.GetChild(1).gameObject, new Vector3(1, 1, 1), .2f).setEaseOutBounce();

        LeanTween.alphaCanvas(btn.transform.GetChild(0).GetComponent<CanvasGroup>(), 1, .2f).setEaseOutQuart();

        // and swap page

        if (howtocontentr == null)
        {
            howtocontentr = howtocontent.GetComponent<RectTransform>();
        }

        // Forward sends the old page up to 1310 and brings the new one in from -1150; backward
        // swaps the two. For page 1 to 3: content goes -160 to 1310 in 0.12 s, setPagePos swaps
        // pages and parks it at -1150, then after a 0.16 s delay it eases to -160 in 0.13 s. The
        // delay is longer than the first tween, so the swap happens while the content is off
        // screen.
        float start_y = -1150, end_y = 1310;
        if (dir == 1)
        {
            start_y = 1310;
            end_y = -1150;
        }

        pageyval = end_y;
        // move page content down
        LeanTween.value(-160, start_y, .12f).setEaseInQuint().setOnUpdate((float val) =>
        {
            howtocontentr.anchoredPosition = new Vector3(820, val, 0);
        })
        .setOnComplete(setPagePos);

        //move page to new pos
        LeanTween.value(end_y, -160, .13f).setDelay(.16f).setEaseOutQuart().setOnUpdate((float val) =>
        {
            howtocontentr.anchoredPosition = new Vector3(820, val, 0);
        });

    }

    /// <summary>
    /// Shows only the child whose index equals howto_currentpage, so content pages must be ordered
    /// like howtobuttons.
    /// </summary>
    private void setPagePos()
    {
        for (int i = 0; i < howtocontent.transform.childCount; i++)
        {
            howtocontent.transform.GetChild(i).gameObject.SetActive(false);
        }
        howtocontent.transform.GetChild(howto_currentpage).gameObject.SetActive(true);
        howtocontentr.anchoredPosition = new Vector3(820, pageyval, 0);
        
    }

    /// <summary>
    /// Starts endless background loops for the credits, settings and how-to panels. Each of the
    /// first eight children of allcredits sways 5 units right and back, with starts staggered by
    /// 0.3 s per index, so allcredits needs at least eight children.
    /// </summary>
    private void doCreditsAnim()
    {
        LeanTween.moveLocalY(creditwave, 39, 2f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocalY(creditdots, -17, 2f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocalY(creditdots2, 36, 2f).setEaseLinear().setLoopClamp();

        LeanTween.moveLocalY(settingswave, 39, 2f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocalY(settingsdots, -17, 2f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocalY(settingsdots2, 36, 2f).setEaseLinear().setLoopClamp();

        LeanTween.moveLocalY(howtowave, 39, 2f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocalY(howtodots1, 17, 2f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocalY(howtodots2, -36, 2f).setEaseLinear().setLoopClamp();

        for (int i = 0; i < 8; i++)
        {
            GameObject cb = allcredits.transform.GetChild(i).gameObject;
            float crx = cb.GetComponent<RectTransform>().transform.localPosition.x;
            LeanTween.moveLocalX(cb, crx + 5, .75f).setEaseOutBack().setDelay(i * .3f).setLoopPingPong();
        }
    }

    //MAIN FUNCTIONS FROM HERE ON.
    private int loadsceneindex;
    /// <summary>
    /// Shared click cooldown in seconds. Handlers set it and then ignore clicks until Update has
    /// counted it back down to zero.
    /// </summary>
    private float waitforclick;

    public void LoadBaboonSceneTwo()
    {
        fadeAndLoadScene(0);
    }

    /// <summary>
    /// The canvas shrinks over 0.5 s while the fade to black starts at 0.25 s and ends at 0.70 s.
    /// loadscene is invoked at 0.71 s, after the screen is black. Invoke finds loadscene by name,
    /// so renaming that method breaks the load.
    /// </summary>
    private void fadeAndLoadScene(int scenenum)
    {
        LeanTween.scale(fullcanvas, new Vector3(.001f, .001f, 1), .5f).setEaseInQuart();
        loadsceneindex = scenenum;
        screenfade.alpha = 0;
        LeanTween.alphaCanvas(screenfade, 1, .45f).setDelay(.25f);
        Invoke("loadscene", .71f);
    }

    /// <summary>
    /// Cancels every tween, including the endless loops started in Start, before leaving the scene.
    /// Indices 0, 3, 4 and 6 map to named scenes and set scene_destination or tootscene for the
    /// next scene; any other index is loaded as a build index.
    /// </summary>
    private void loadscene()
    {
        LeanTween.cancelAll();
        if (loadsceneindex == 0)
        {

            GlobalVariables.scene_destination = "levelselect";
            SceneManager.LoadScene("charselect");
        } else if (loadsceneindex == 3)
        {
            GlobalVariables.tootscene = "treble";
            SceneManager.LoadScene("tootvessel");
        } else if (loadsceneindex == 4)
        {

            GlobalVariables.scene_destination = "freeplay";
            SceneManager.LoadScene("charselect");
        }
        else if (loadsceneindex == 6)
        {
            SceneManager.LoadScene("cards");
        }
        else
            SceneManager.LoadScene(loadsceneindex);
    }

    /// <summary>
    /// Both branches end at the same positions and scales. Reduced flashing only changes the start,
    /// from large and off screen to flattened at the centre. startTextAnim is invoked after the 1 s
    /// intro to begin the idle pulse.
    /// </summary>
    private void doMainMenuLogoAnim()
    {
        if (!GlobalVariables.localsettings.acc_reduceflashing)
        {
            text_tromb.transform.localScale = new Vector3(3, 1, 1);
            text_champ.transform.localScale = new Vector3(3, 1, 1);
            text_tromb.transform.localPosition = new Vector3(0, 800, 0);
            text_champ.transform.localPosition = new Vector3(0, -800, 0);
            LeanTween.moveLocalY(text_tromb, 57, 1f).setEaseInOutQuart();
            LeanTween.moveLocalY(text_champ, -39.3f, 1f).setEaseInOutQuart();

            LeanTween.scale(text_champ, new Vector3(.3f, .3f, 1), 1f).setEaseOutBounce();
            LeanTween.scale(text_tromb, new Vector3(.19f, .19f, 1), 1f).setEaseOutBounce();
        } else
        {
            text_tromb.transform.localScale = new Vector3(1, .01f, 1);
            text_champ.transform.localScale = new Vector3(1, .01f, 1);
            text_tromb.transform.localPosition = new Vector3(0, 0, 0);
            text_champ.transform.localPosition = new Vector3(0, 0, 0);
            LeanTween.moveLocalY(text_tromb, 57, 1f).setEaseInOutQuart();
            LeanTween.moveLocalY(text_champ, -39.3f, 1f).setEaseInOutQuart();

            LeanTween.scale(text_champ, new Vector3(.3f, .3f, 1), 1f).setEaseOutBounce();
            LeanTween.scale(text_tromb, new Vector3(.19f, .19f, 1), 1f).setEaseOutBounce();
        }

        Invoke("startTextAnim", 1f);
    }

    private void startTextAnim()
    {
        // Ping-pong pulses just above the scales the intro ends at. The 0.5 s delay offsets the
        // two words by half a cycle.
        LeanTween.scale(text_tromb, new Vector3(.21f, .21f, 1), 1).setLoopPingPong().setEaseInOutQuart();
        LeanTween.scale(text_champ, new Vector3(.32f, .32f, 1), 1).setDelay(.5f).setLoopPingPong().setEaseInOutQuart();
    }

    // Update is called once per frame
    void Update()
    {

        // Clamps to exactly 0 because the menu and panel click handlers test waitforclick == 0,
        // not <= 0.
        if (waitforclick > 0)
        {
            waitforclick -= Time.deltaTime;
            if (waitforclick < 0)
                waitforclick = 0;
        }

        // Shows whole seconds left, so 7.98 shows 7. At zero the graphics change is reverted as if
        // it had been cancelled.
        if (countdowntimer > 0)
        {
            countdowntimer -= Time.deltaTime;
            countdowntext.text = Mathf.FloorToInt(countdowntimer).ToString();
            if (countdowntimer <= 0)
            {
                countdowntimer = 0;
                cancelResChange();
            }
        }

        // Spins the background sphere at 0.5 degrees per second.
        bgsphere.transform.Rotate(new Vector3(0, .5f * Time.deltaTime, 0));

        // Turns the wheel so that its up axis points from the wheel toward the cursor's world
        // position.
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        trombonewheel.transform.rotation = Quaternion.LookRotation(Vector3.forward, pos - trombonewheel.transform.position);

        if (champstickerimg != null)
        {
            // The hue follows the z component of the wheel's rotation quaternion, which lies
            // between -1 and 1. For example, z = 0 gives hue 0.55.
            champstickerimg.color = Color.HSVToRGB((trombonewheel.transform.rotation.z + 1f) * 0.55f, 0.5f, 1f);
        }

        // Scrolls the description left at 400 units per second and wraps it to 530 once it passes
        // desctxtlimit. For the first string the limit is -1820, so one pass takes (530 + 1820) /
        // 400, about 5.9 s.
        if (descscrolling)
        {
            float dx = desctextrect.anchoredPosition3D.x;
            dx -= Time.deltaTime * 400;

            if (dx < desctxtlimit)
                dx = 530;

            desctextrect.anchoredPosition3D = new Vector3(dx, -4, 0);
        }

        // Escape or Return does something here only while the control test camera is showing.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Return))
        {
            if (controltest_camera.activeSelf) // escape control test panel
            {
                endControlTest();
            }
        }
    }

    //audio mixer stuff
    private void playSfx(int sfxindex)
    {
        // Index 2 is the hover sound and plays from its own source, so it does not cut off a clip
        // on sfxobj. Other indices swap sfxobj's clip and restart it.
        if (sfxindex == 2)
        {
            sfxhoverobj.Play();
        }
        else
        {
            sfxobj.clip = allsfx[sfxindex];
            sfxobj.Play();
        }
    }

    /// <summary>
    /// Crossfades the two music sources over 0.4 s. Opening raises the how-to track to 0.6 while
    /// the main music falls to 0, and closing does the reverse.
    /// </summary>
    private void fadeHowToMus(bool opening)
    {
        if (opening)
        {
            LeanTween.value(0, .6f, .4f).setEaseLinear().setOnUpdate((float val) =>
            {
                mushowto.volume = val;
            });
            LeanTween.value(1, 0, .4f).setEaseLinear().setOnUpdate((float val) =>
            {
                musobj.volume = val;
            });
        } else
        {
            LeanTween.value(.6f, 0, .4f).setEaseLinear().setOnUpdate((float val) =>
            {
                mushowto.volume = val;
            });
            LeanTween.value(0, 1, .4f).setEaseLinear().setOnUpdate((float val) =>
            {
                musobj.volume = val;
            });
        }
    }

    //button highlighting functions
    public void btnhov1()
    {
        // Each btnhovN and btnhovoutN pair forwards to hoverbtn with the zero-based index N-1.
        hoverbtn(0,true);
    }
    public void btnhovout1()
    {
        hoverbtn(0, false);
    }
    public void btnhov2()
    {
        hoverbtn(1, true);
    }
    public void btnhovout2()
    {
        hoverbtn(1, false);
    }
    public void btnhov3()
    {
        hoverbtn(2, true);
    }
    public void btnhovout3()
    {
        hoverbtn(2, false);
    }
    public void btnhov4()
    {
        hoverbtn(3, true);
    }
    public void btnhovout4()
    {
        hoverbtn(3, false);
    }
    public void btnhov5()
    {
        hoverbtn(4, true);
    }
    public void btnhovout5()
    {
        hoverbtn(4, false);
    }
    public void btnhov6()
    {
        hoverbtn(5, true);
    }
    public void btnhovout6()
    {
        hoverbtn(5, false);
    }
    public void btnhov7()
    {
        hoverbtn(6, true);
    }
    public void btnhovout7()
    {
        hoverbtn(6, false);
    }
    public void btnhov8()
    {
        hoverbtn(7, true);
    }
    public void btnhovout8()
    {
        hoverbtn(7, false);
    }

    // button press functions!
    public void btnclick1() // start
    {
        // The scene buttons stop the music, flash and call fadeAndLoadScene. Index 0 leads to the
        // charselect scene with levelselect as the destination.
        if (waitforclick == 0)
        {
            addWaitForClick();
            playSfx(3); // ACTUALLY start sound (bigger press)
            musobj.Stop();
            quickFlash(2);

            fadeAndLoadScene(0);
        }

    }
    /// <summary>
    /// Loads the cards scene through index 6.
    /// </summary>
    public void btnclick2() // CARDS
    {
        if (waitforclick == 0)
        {
            addWaitForClick();
            playSfx(3);
            musobj.Stop();
            quickFlash(2);

            fadeAndLoadScene(6);
        }

    }
    /// <summary>
    /// Opens the quit confirmation panel rather than quitting; quitApp does the quitting.
    /// </summary>
    public void btnclick3() // quit
    {
        if (waitforclick == 0)
        {
            addWaitForClick();
            playSfx(0);
            quickFlash(1);
            quitPanel(true);


        }

    }
    public void btnclick4() // free play 
    {
        if (waitforclick == 0)
        {
            addWaitForClick();
            playSfx(3);
            musobj.Stop();
            quickFlash(1);

            fadeAndLoadScene(4);
        }
    }
    /// <summary>
    /// Index 3 makes loadscene open the tootvessel scene with tootscene set to treble.
    /// </summary>
    public void btnclick5() // tootvessel TREBLE
    {
        if (waitforclick == 0)
        {
            addWaitForClick();
            playSfx(3);
            musobj.Stop();
            quickFlash(2);

            fadeAndLoadScene(3);
        }
    }
    public void btnclick6() // credits
    {
        if (waitforclick == 0)
        {
            addWaitForClick();
            playSfx(1);
            quickFlash(1);
            creditPanel(true);
        }

    }
    public void btnclick7() // settings
    {
        if (waitforclick == 0)
        {
            addWaitForClick();
            playSfx(1);
            quickFlash(1);
            settingPanel(true);
        }
    }
    public void btnclick8() // howtoplay
    {

        if (waitforclick == 0)
        {
            addWaitForClick();
            playSfx(1);
            quickFlash(1);
            howToPlayPanel(true);
        }
    }

    public void hideCredits()
    {
        if (waitforclick == 0)
        {
            addWaitForClick();
            playSfx(0);
            creditPanel(false);
        }

    }
    /// <summary>
    /// Saves all settings widgets before the panel slides away.
    /// </summary>
    public void hideSettings()
    {
        if (waitforclick == 0)
        {
            addWaitForClick();
            tryToSaveSettings();
            playSfx(0);
            settingPanel(false);
        }

    }

    public void hideHowToPlay()
    {
        if (waitforclick == 0)
        {
            addWaitForClick();
            playSfx(0);
            howToPlayPanel(false);
        }

    }
    public void hideQuit()
    {
        if (waitforclick == 0)
        {
            addWaitForClick();
            playSfx(1);
            quitPanel(false);
        }
    }

    /// <summary>
    /// 0.4 s covers the 0.4 s panel slides.
    /// </summary>
    private void addWaitForClick()
    {
        waitforclick = 0.4f;
    }

    /// <summary>
    /// In playtest mode the screen fades over 1 s and loads the playtest scene. Otherwise
    /// SteamAPI.Shutdown runs before Application.Quit.
    /// </summary>
    public void quitApp()
    {
        playSfx(0);

        if (GlobalVariables.playtest_mode)
        {
            musobj.Stop();

            LeanTween.alphaCanvas(screenfade, 1, 1f).setEaseInOutQuart().setOnComplete(loadPlaytestWindow);
        }
        else
        {
            // VERY IMPORTANT!!!
            SteamAPI.Shutdown();

            Application.Quit();
        }
    }

    private void loadPlaytestWindow()
    {
        SceneManager.LoadScene("playtest");
    }

    /// <summary>
    /// Copies every settings widget into localsettings, passes it to
    /// SaverLoader.saveUpdatedSettings, then checks two achievements against the saved values. If
    /// localsettings is null it only logs.
    /// </summary>
    public void tryToSaveSettings()
    {
        if (GlobalVariables.localsettings != null)
        {
            

            // animate save and save settings
            saveanim.animateSave();
            // The resolution is stored as the width and height at the dropdown index, not as the
            // index itself.
            GlobalVariables.localsettings.res_w = GlobalVariables.all_res_w[set_drp_resolution.value];
            GlobalVariables.localsettings.res_h = GlobalVariables.all_res_h[set_drp_resolution.value];
            GlobalVariables.localsettings.fullscreenmode = set_drp_fullscreenmode.value;
            GlobalVariables.localsettings.vsync = set_tog_vsync.isOn;
            GlobalVariables.localsettings.maxvolume = set_sld_volume.value;
            GlobalVariables.localsettings.baboonpref = set_drp_baboon_pref.value;
            GlobalVariables.localsettings.baboonqty = set_drp_baboon_qty.value;
            GlobalVariables.localsettings.latencyadjust = homescreen_latency;


            GlobalVariables.localsettings.jumpscare = !set_tog_accessb_jumpscare.isOn;
            GlobalVariables.localsettings.acc_reduceflashing = set_tog_accessb_flashing.isOn;
            GlobalVariables.localsettings.acc_disablesongbgs = set_tog_accessb_songbgs.isOn;
            GlobalVariables.localsettings.acc_reducechestclicks = set_tog_accessb_chestclicks.isOn;
            GlobalVariables.localsettings.acc_unlockhatches = set_tog_accessb_hatches.isOn;

            SaverLoader.saveUpdatedSettings(GlobalVariables.localsettings);

            // Compares the raw slider value, so the 0.02 threshold is on the slider's scale.
            if (set_sld_volume.value < 0.02f)
            {
                AchievementSetter.setAchievement("VOLUME");
            }
            // secret choose your baboon achievement
            if (GlobalVariables.localsettings.baboonqty == 2 && (GlobalVariables.localsettings.baboonpref == 3))
            {
                AchievementSetter.setAchievement("CHOOSE_BABOON");
            }
        } else
        {
            Debug.Log("for some reason could not load settings, so couldn't save :-(");
        }
    }

    /// <summary>
    /// Showing activates the panel before sliding it in, because an inactive panel would not be
    /// visible while it moves. Hiding slides it to x=1920 and deactivates it at 0.41 s, just after
    /// the 0.4 s slide. quitPanel, settingPanel and howToPlayPanel follow the same pattern.
    /// </summary>
    private void creditPanel(bool show)
    {
        if (show)
        {
            fullcreditspanel.SetActive(true);
            LeanTween.moveLocalX(fullcreditspanel, 0, .4f).setEaseInOutQuint();
        } else
        {
            quickFlash(1);
            LeanTween.moveLocalX(fullcreditspanel, 1920, .4f).setEaseInOutQuint();
            Invoke("setCreditPanelActiveFalse", .41f);
        }
    }

    private void quitPanel(bool show)
    {
        if (show)
        {
            fullquitpanel.SetActive(true);
            LeanTween.moveLocalX(fullquitpanel, 0, .4f).setEaseInOutQuint();
        }
        else
        {
            quickFlash(1);
            LeanTween.moveLocalX(fullquitpanel, 1920, .4f).setEaseInOutQuint();
            Invoke("setQuitPanelActiveFalse", .41f);
        }
    }

    private void settingPanel(bool show)
    {
        if (show)
        {
            fullsettingspanel.SetActive(true);
            LeanTween.moveLocalX(fullsettingspanel, 0, .4f).setEaseInOutQuint();
        }
        else
        {
            quickFlash(1);
            LeanTween.moveLocalX(fullsettingspanel, 1920, .4f).setEaseInOutQuint();
            Invoke("setSettingPanelActiveFalse", .41f);
        }
    }

    /// <summary>
    /// Also crossfades to or from the how-to music.
    /// </summary>
    private void howToPlayPanel(bool show)
    {

        fadeHowToMus(show);

        if (show)
        {
            howtoplaypanel.SetActive(true);
            LeanTween.moveLocalX(howtoplaypanel, 0, .4f).setEaseInOutQuint();
        }
        else
        {

            quickFlash(1);
            LeanTween.moveLocalX(howtoplaypanel, 1920, .4f).setEaseInOutQuint();
            Invoke("setHowToPlayPanelActiveFalse", .41f);
        }
    }

    private void setHowToPlayPanelActiveFalse()
    {
        howtoplaypanel.SetActive(false);
    }

    private void setCreditPanelActiveFalse()
    {
        fullcreditspanel.SetActive(false);
    }
    private void setSettingPanelActiveFalse()
    {
        fullsettingspanel.SetActive(false);
    }
    private void setQuitPanelActiveFalse()
    {
        fullquitpanel.SetActive(false);
    }

    /// <summary>
    /// Jumps the flash overlay to 0.5 alpha, then fades it to 0 in 0.09 s, repeated count times.
    /// Skipped entirely with reduced flashing.
    /// </summary>
    private void quickFlash(int count)
    {
        if (!GlobalVariables.localsettings.acc_reduceflashing)
        {
            LeanTween.alphaCanvas(screenflash, 0.5f, 0);
            LeanTween.alphaCanvas(screenflash, 0, .09f).setEaseInQuint().setLoopClamp().setLoopCount(count);
        }
    }

    /// <summary>
    /// Resets the text to x=530 and fades it in over 0.18 s. The limit is the negative string width
    /// plus 40, so 1860 gives -1820.
    /// </summary>
    private void setDescText(int btnindex)
    {
        desctextcanvas.alpha = 0;
        LeanTween.alphaCanvas(desctextcanvas, 1, .18f);

        descscrolling = true;

        desctext.text = buttonstrings[btnindex];
        desctextrect.anchoredPosition3D = new Vector3(530, -4, 0);
        desctxtlimit = buttonstringlengths[btnindex] * -1 + 40;

    }

    /// <summary>
    /// Stops the scroll and resets the position; the alpha is left as it was.
    /// </summary>
    private void clearDescText()
    {
        descscrolling = false;
        desctextrect.anchoredPosition3D = new Vector3(530, -4, 0);
    }

    /// <summary>
    /// Hover-in grows the outline and tile to 1.01, bounces the label to 1, shows the dotted
    /// highlight, plays the hover sound, nudges the screen and starts the description. Hover-out
    /// returns the outline to 0.5, the tile to 1, the label to 0.8 and the highlight to 0, matching
    /// what Start set.
    /// </summary>
    private void hoverbtn(int btnindex, bool zoom)
    {
        Vector3 normalsize = new Vector3(.5f, .5f, 1);
        Vector3 smallersize = new Vector3(.8f, .8f, .8f);
        Vector3 bigger = new Vector3(1f, 1f, 1f);
        // on hover
        float whitealpha = 0;

        if (zoom)
        {
            playSfx(2);
            doFastScreenShake();
            whitealpha = 1;
            bigger = new Vector3(1.01f, 1.01f, 1.01f);

            smallersize = new Vector3(1f, 1f, 1f);
            LeanTween.scale(allbtnoutlines[btnindex], bigger, 0.2f).setEaseOutBack();

            setDescText(btnindex);
        }
        else
        {
            LeanTween.scale(allbtnoutlines[btnindex], normalsize, .2f).setEaseInQuart();
            clearDescText();
        }
        // scale the tile
        LeanTween.scale(btncontainers[btnindex], bigger, .15f).setEaseInOutQuart();
        // scale the button text
        LeanTween.scale(paneltxts[btnindex], smallersize, .3f).setEaseOutBounce();
        // highlight the button
        LeanTween.alphaCanvas(alldotc[btnindex], whitealpha, .15f);
    }

    /// <summary>
    /// Offsets the whole canvas by (2, 1) and eases it back to the origin in 0.05 s. Skipped with
    /// reduced flashing.
    /// </summary>
    private void doFastScreenShake()
    {
        if (!GlobalVariables.localsettings.acc_reduceflashing)
        {
            fullcanvasr.anchoredPosition3D = new Vector3(2, 1, 0);
            LeanTween.moveLocal(fullcanvas, new Vector3(0, 0, 0), .05f).setEaseInOutQuart();
        }
    }
}
