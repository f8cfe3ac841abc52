/*
 * Drives the track selection screen. Start builds a list of track records from the global title
 * and reference tables, restores the scroll speed, sort mode and selection, and starts the intro
 * tweens. Buttons, the scroll wheel and keys move songindex through advanceSongs, which wraps the
 * index and calls populateSongNames to refresh the detail panel, the seven-button wheel, the
 * stars, the graph and the saved scores. The shared back_clicked flag stops all navigation once
 * Play or Back has started fadeOut, which cancels every tween and then loads the next scene.
 * btntimer, counted down in Update, spaces out repeated next, previous and sort clicks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelSelectController : MonoBehaviour
{
    /// <summary>
    /// False only while the first-time popup is showing; hideFirstTimePop acts only when it is
    /// false, so a second dismissal does nothing.
    /// </summary>
    bool pophidden = true;

    //Variables

    bool back_clicked;

    /// <summary>
    /// Scene name held between fadeOut and the delayed loadScene call.
    /// </summary>
    string nextscene = "";

    /// <summary>
    /// populateSongNames lights the first N of these images, where N is the selected track's
    /// difficulty.
    /// </summary>
    public Image[] diffstars = new Image[10];
    /// <summary>
    /// Index 0 shows the selected track, 1 to 3 the tracks after it and 6 down to 4 the tracks
    /// before it; child 1 of each button is the S marker, child 2 the score text and child 3 the
    /// label.
    /// </summary>
    public GameObject[] btns = new GameObject[7];
    /// <summary>
    /// hoverBtn and unHoverBtn recolor these; indices 7 and 8 have no label in btnlabels, so only
    /// their background changes.
    /// </summary>
    public Image[] btnbgs = new Image[9];
    /// <summary>
    /// Filled by populateScores from save columns 2 to 6 of the selected track.
    /// </summary>
    public Text[] topscores = new Text[5];
    Text[] btnlabels = new Text[7];
    Text[] btnscores = new Text[7];

    /// <summary>
    /// Five random values from 0 to 99 per slot, filled in Start; updateGraph tweens the graph line
    /// from the slot at lastindex to the slot at songindex.
    /// </summary>
    int[][] songgraphs = new int[99][];

    public GameObject bgdots;
    public GameObject bgdots2;
    public GameObject first_time_popupcanvas;
    public Slider gamespeedslider;
    public AudioSource allsfx;
    public AudioSource bgmus;
    public AudioSource hoversfx;
    public AudioClip sfx_click;
    public AudioClip sfx_slideup;
    public AudioClip sfx_slidedown;
    public AudioClip sfx_musend;
    public GameObject bgshape;
    public RectTransform buttonspanel;
    public RectTransform prevbtn;
    public RectTransform nextbtn;
    public GameObject songtitlebar;
    public RectTransform songtitle;
    public RectTransform fullpanel;
    public CanvasGroup flasher;
    public GameObject fader;
    /// <summary>
    /// Debounce time in seconds; the click handlers act only when it is exactly 0, which Update
    /// restores by clamping.
    /// </summary>
    float btntimer;
    public GameObject scenetitle;

    public Text longsongtitle;
    public Text songdesctext;
    public Text songgenre;
    public Text songyear;
    public Text songcomposer;
    public Text songduration;
    public Text songtempo;

    public Button ui_btnnext;
    public Button ui_btnprev;

    public Button ui_testbtn0;
    public Button ui_testbtn1;
    public Button ui_testbtn2;
    public Button ui_testbtn3;
    public Button ui_testbtn4;
    public Button ui_testbtn5;
    public Button ui_testbtn6;

    public GameObject btnspanel;
    public RectTransform btnspanelr;
    public RectTransform pointerarrow;

    public Image playhover;
    public Button playbtn;
    public GameObject playbtnobj;

    /// <summary>
    /// Suppresses the periodic flashPlay pulse while the pointer is over Play.
    /// </summary>
    bool playhovering;

    public Image playflash;

    public Image backhover;
    public Button backbutton;
    public LineRenderer graphline;

    /// <summary>
    /// Selection before the latest advanceSongs step, used as the graph's starting shape.
    /// </summary>
    int lastindex = 0;
    int songindex = 0;
    /// <summary>
    /// Built in Start and reordered in place by sortTracks; songindex indexes this list, while each
    /// record's trackindex keeps its row in the global tables.
    /// </summary>
    List<SingleTrackData> alltrackslist = new List<SingleTrackData>();

    public GameObject sortdrop;
    public GameObject sortbutton;
    public Text sortlabel;


    // Start is called before the first frame update
    void Start()
    {

        sortdrop.SetActive(false);

        // Sorting stays hidden until at least one track has been played.
        if(GlobalVariables.localsave.tracks_played == 0)
        {
            sortbutton.SetActive(false);
        }

        // Each title row holds long name, short name, year, artist, genre and description, then
        // difficulty, length in seconds and tempo as integer strings; int.Parse throws if those
        // are not integers.
        for (int i = 0; i < GlobalVariables.data_tracktitles.Length; i++)
        {

            SingleTrackData n = new SingleTrackData();

            string[] target = GlobalVariables.data_tracktitles[i];

            n.trackname_long = target[0];
            n.trackname_short = target[1];
            n.year = target[2];
            n.artist = target[3];
            n.genre = target[4];
            n.desc = target[5];
            n.difficulty = int.Parse(target[6]);
            n.length = int.Parse(target[7]);
            n.tempo = int.Parse(target[8]);
            n.trackindex = i;

            n.trackref = GlobalVariables.data_trackrefs[i];

            // Without the progression flag the track with reference einefinal is left out, so the
            // list is one entry shorter than the tables.
            if(GlobalVariables.localsave.progression_trombone_champ == true)
            {
                alltrackslist.Add(n);
            } else
            {
                if(n.trackref != "einefinal")
                {
                    alltrackslist.Add(n);
                }
            }

            n = null;
        }

        gamespeedslider.value = GlobalVariables.gamescrollspeed;

        songindex = GlobalVariables.levelselect_index;

        Debug.Log("first time in this menu?: " + GlobalVariables.localsave.first_time_in_tracklist.ToString());

        // On the first visit the selection starts at 0 and the welcome popup bounces in from
        // almost zero scale; hideFirstTimePop clears the flag again and saves.
        if (GlobalVariables.localsave.first_time_in_tracklist == true)
        {
            songindex = 0;
            GlobalVariables.localsave.first_time_in_tracklist = false;
            first_time_popupcanvas.SetActive(true);

            pophidden = false;

            first_time_popupcanvas.transform.localScale = new Vector3(0.001f, 0.001f, 1);
            LeanTween.scale(first_time_popupcanvas, new Vector3(1f, 1f, 1), 0.75f).setDelay(0.08f).setEaseOutBounce();
        }
        else if (GlobalVariables.localsave.first_time_in_tracklist == false)
        {
            first_time_popupcanvas.SetActive(false);
        }


        // The fader starts out covering the screen and collapses vertically over 0.5s; hideFader
        // deactivates it 0.01s after that tween ends.
        fader.SetActive(true);
        fader.transform.localScale = new Vector3(9, 9, 1);
        LeanTween.scaleY(fader, 0.0001f, 0.5f).setEaseInOutQuart();

        Invoke("hideFader", 0.51f);

        LeanTween.scale(scenetitle, new Vector3(1.23f, 1.14f, 1), 0.75f).setEaseInBounce().setLoopPingPong();
        LeanTween.rotateZ(bgshape, 65f, 4f).setEaseInOutQuart().setLoopPingPong();
        LeanTween.moveLocal(bgdots, new Vector3(-74.6f, 94.47f, 0), 1.0f).setLoopClamp();
        LeanTween.moveLocal(bgdots2, new Vector3(252.5f, 95f, 0), 0.25f).setLoopClamp();

        // The buttons panel slides in from x 425 while the previous and next buttons ease 32 units
        // vertically into place.
        buttonspanel.anchoredPosition3D = new Vector3(425, 0, 0);
        LeanTween.value(425, 0f, 0.5f).setEaseOutQuart().setOnUpdate((float val)=>
        {
            buttonspanel.anchoredPosition3D = new Vector3(val, 0, 0);
        });

        nextbtn.anchoredPosition3D = new Vector3(-209, -245, 0);
        LeanTween.value(-245, -213, 1.5f).setEaseOutQuart().setOnUpdate((float val) =>
        {
            nextbtn.anchoredPosition3D = new Vector3(-209, val, 0);
        });

        prevbtn.anchoredPosition3D = new Vector3(-93, 245, 0);
        LeanTween.value(245, 213, 1.5f).setEaseOutQuart().setOnUpdate((float val) =>
        {
            prevbtn.anchoredPosition3D = new Vector3(-93, val, 0);
        });

        // flashPlay pulses the Play button every 1.15s, starting after 1s.
        InvokeRepeating("flashPlay", 1f, 1.15f);

        // songgraphs has 99 slots, so this loop needs at most 99 track references.
        for (int i = 0; i < GlobalVariables.data_trackrefs.Length; i++)
        {
            songgraphs[i] = new int[5]{ Mathf.FloorToInt(Random.value * 100f), Mathf.FloorToInt(Random.value * 100f), Mathf.FloorToInt(Random.value * 100f), Mathf.FloorToInt(Random.value * 100f), Mathf.FloorToInt(Random.value * 100f) };
        }

        // Caches each wheel button's label and score text and hides its S marker until
        // populateSongNames sets it.
        for (int i = 0; i < 7; i++)
        {
            btnlabels[i] = btns[i].gameObject.transform.GetChild(3).gameObject.GetComponent<Text>();
            btnscores[i] = btns[i].gameObject.transform.GetChild(2).gameObject.GetComponent<Text>();
            //sprites
            btns[i].gameObject.transform.GetChild(1).gameObject.SetActive(false);
        }

        ui_testbtn0.onClick.AddListener(clickSongBtn0);
        ui_testbtn1.onClick.AddListener(clickSongBtn1);
        ui_testbtn2.onClick.AddListener(clickSongBtn2);
        ui_testbtn3.onClick.AddListener(clickSongBtn3);
        ui_testbtn4.onClick.AddListener(clickSongBtn4);
        ui_testbtn5.onClick.AddListener(clickSongBtn5);
        ui_testbtn6.onClick.AddListener(clickSongBtn6);

        ui_btnnext.onClick.AddListener(clickNext);
        ui_btnprev.onClick.AddListener(clickPrev);

        playbtn.onClick.AddListener(clickPlay);
        backbutton.onClick.AddListener(clickBack);

        // With anim false, the sort is silent and songindex comes from
        // GlobalVariables.levelselect_index rather than being reset; this call fills the screen
        // for the first time.
        sortTracks(GlobalVariables.sortmode, false);
    }

    void tryToLoadScores()
    {
    }

    /// <summary>
    /// Saves, clears the first-visit flag and shrinks the popup over 0.4s, deactivating it in
    /// hidePop when the tween completes.
    /// </summary>
    public void hideFirstTimePop()
    {
        if (pophidden == false)
        {
            SaverLoader.updateSavedGame();
            pophidden = true;
            GlobalVariables.localsave.first_time_in_tracklist = false;
            LeanTween.scale(first_time_popupcanvas, new Vector3(0.001f, 0.001f, 1), 0.4f).setOnComplete(hidePop).setEaseInQuart();
            doSfx(sfx_slidedown);
        }
    }

    /// <summary>
    /// Copies the slider value into the global scroll speed on every change.
    /// </summary>
    public void changeSpeedSlider()
    {
        GlobalVariables.gamescrollspeed = gamespeedslider.value;
        Debug.Log(gamespeedslider.value);
    }

    void hidePop()
    {
        first_time_popupcanvas.SetActive(false);
    }

    void hideFader()
    {
        fader.SetActive(false);
    }

    /// <summary>
    /// Sets a 0.065s debounce, so a burst of scroll or key events inside that window advances only
    /// one step.
    /// </summary>
    void clickNext()
    {
        if (btntimer == 0)
        {
            btntimer = 0.065f;
            advanceSongs(1);
        }

    }
    void clickPrev()
    {
        if (btntimer == 0)
        {
            btntimer = 0.065f;
            advanceSongs(-1);
        }
    }

    /// <summary>
    /// Cancels any running flasher tween before fading it from 0.22 to 0 over 0.15s, unless reduced
    /// flashing is on.
    /// </summary>
    void veryQuickFlash()
    {
        if (!GlobalVariables.localsettings.acc_reduceflashing)
        {
            flasher.alpha = 0.22f;
            LeanTween.cancel(flasher.gameObject);
            LeanTween.alphaCanvas(flasher, 0.0f, 0.15f).setEaseOutQuad();
        }
    }

    /// <summary>
    /// Stores the target scene and grows the fader over the screen in 0.25s, then cancels every
    /// tween 0.05s before loadScene fires; with load_delay 0.65 that is at 0.60s and 0.65s.
    /// </summary>
    void fadeOut(string scene_name, float load_delay)
    {
        nextscene = scene_name;

        veryQuickFlash();

        fader.SetActive(true);
        fader.transform.localScale = new Vector3(9, 0.001f, 1);
        LeanTween.scaleY(fader, 9f, 0.25f).setEaseInQuart();

        Invoke("killTweens", load_delay - 0.05f);
        Invoke("loadScene", load_delay);
    }

    void killTweens()
    {
        LeanTween.cancelAll();
    }
    void loadScene()
    {
        LeanTween.cancelAll();
        SceneManager.LoadScene(nextscene);
    }

    /// <summary>
    /// Takes |dir| single steps with wraparound, so dir 3 from the last index lands on 2 (0, 1, 2);
    /// dir 0 takes no step but still plays the sound, animates and refreshes.
    /// </summary>
    void advanceSongs(int dir)
    {
        // Any navigation closes the sort dropdown first.
        closeSortDropdown();

        if (!back_clicked)
        {
            doSfx(sfx_click);
            lastindex = songindex;

            int inc = 1;
            if (dir > 0)
            {
                inc = 1;
            }
            else
            {
                inc = -1;
            }

            // Offsets the buttons panel by 60 units in y and 24 in x, with the sign set by
            // direction, and eases it back in 0.08s.
            if (!GlobalVariables.localsettings.acc_reduceflashing)
            {
                float lil_bump = 0f;
                if (dir < 0)
                {
                    lil_bump = 60;
                } else
                {
                    lil_bump = -60;
                }

                float xmult = 0.4f;
                btnspanelr.anchoredPosition3D = new Vector3(lil_bump * xmult, lil_bump, 0);
                LeanTween.value(lil_bump, 0, 0.08f).setEaseOutQuart().setOnUpdate((float val) =>
                {
                    btnspanelr.anchoredPosition3D = new Vector3(val * xmult, val, 0);
                });
            }

            LeanTween.value(-60, -30, 0.15f).setEaseOutQuart().setOnUpdate((float val) =>
            {
                pointerarrow.anchoredPosition3D = new Vector3(val, 0, 0);
            });


            // The highest index comes from the global title count, minus one more when einefinal
            // was left out in Start; it equals alltrackslist.Count - 1 only when exactly one track
            // has that reference.
            int maxlength = GlobalVariables.data_tracktitles.Length - 1;
            if (GlobalVariables.localsave.progression_trombone_champ == false)
            {
                maxlength -= 1;
            }

            for (int counter = 0; counter < Mathf.Abs(dir); counter++)
            {
                songindex = songindex + inc;
                if (songindex > maxlength)
                {
                    songindex = 0;
                }
                else if (songindex < 0)
                {
                    songindex = maxlength;
                }
            }
            // Before any track has been played, the selection is pinned to the first entry.
            if(GlobalVariables.localsave.tracks_played == 0)
            {
                songindex = 0;
                lastindex = 0;
            }

            populateSongNames();

            Debug.Log(lastindex.ToString() + "," + songindex.ToString());
        }

    }

    /// <summary>
    /// back_clicked makes Play and Back one-shot; the list position and the track's table index and
    /// reference are published globally, then the screen fades to the tutorial on a first play or
    /// to the loader otherwise.
    /// </summary>
    void clickPlay()
    {
        if (!back_clicked)
        {
            back_clicked = true;
            bgmus.Stop();
            doSfx(sfx_musend);

            GlobalVariables.chosen_track_index = alltrackslist[songindex].trackindex;
            GlobalVariables.levelselect_index = songindex;
            GlobalVariables.chosen_track = alltrackslist[songindex].trackref;

            if(GlobalVariables.localsave.tracks_played < 1)
            {
              fadeOut("tutorial", 0.65f);
            } else
            {
              fadeOut("loader", 0.65f);
            }

        }
    }

    /// <summary>
    /// Keeps the current list position in GlobalVariables.levelselect_index so the next visit
    /// reopens on it, then fades to the character select scene.
    /// </summary>
    void clickBack()
    {
        if (!back_clicked)
        {
            GlobalVariables.levelselect_index = songindex;
            back_clicked = true;
            bgmus.Stop();
            doSfx(sfx_slidedown);
            fadeOut("charselect", 0.35f);
        }
    }


    /// <summary>
    /// All one-shot effects share one AudioSource, so a new clip cuts off the one still playing.
    /// </summary>
    void doSfx(AudioClip aud)
    {
        allsfx.clip = aud;
        allsfx.Play();
    }

    /// <summary>
    /// Toggles the dropdown behind a 0.25s debounce.
    /// </summary>
    public void clickSortDrop()
    {

        if (btntimer == 0)
        {
            btntimer = 0.25f;
            if (sortdrop.activeSelf == false)
            {
                openSortDropdown();
            }
            else
            {
                doSfx(sfx_click);
                closeSortDropdown();
            }
        }
    }

    public void clickSortDefault()
    {
        sortTracks("default", true);
    }

    public void clickSortDiff()
    {
        sortTracks("difficulty", true);
    }

    public void clickSortAlpha()
    {
        sortTracks("alpha", true);
    }

    public void clickSortLength()
    {
        sortTracks("length", true);
    }

    /// <summary>
    /// Sorts alltrackslist in place, so songindex then points at a different track; with anim the
    /// selection resets to the first entry. An unknown criterion leaves the order as it is but
    /// still updates the label and the index.
    /// </summary>
    void sortTracks(string sortcriteria, bool anim)
    {
        GlobalVariables.sortmode = sortcriteria;
        sortlabel.text = "Sort: " + sortcriteria;

        if (anim)
        {
            doSfx(sfx_click);
            closeSortDropdown();

            btnspanel.transform.localScale = new Vector3(0.001f, 1, 1);
            LeanTween.scaleX(btnspanel, 1f, 0.2f).setEaseOutQuart();
        }

        if (sortcriteria == "default")
        {
            alltrackslist.Sort((t1, t2) => t1.trackindex.CompareTo(t2.trackindex));
        } else if (sortcriteria == "difficulty")
        {
            alltrackslist.Sort((t1, t2) => t1.difficulty.CompareTo(t2.difficulty));
        }
        else if (sortcriteria == "alpha")
        {
            // string.CompareTo compares by the current culture's rules.
            alltrackslist.Sort((t1, t2) => t1.trackname_short.CompareTo(t2.trackname_short));
        }
        else if (sortcriteria == "length")
        {
            alltrackslist.Sort((t1, t2) => t1.length.CompareTo(t2.length));
        }

        if (anim)
        {
            songindex = 0;
        } else
        {
            songindex = GlobalVariables.levelselect_index;
        }
        populateSongNames();
    }

    /// <summary>
    /// Cancels any pending close tween so its completion callback cannot deactivate the dropdown
    /// after it reopens.
    /// </summary>
    void openSortDropdown()
    {
        LeanTween.cancel(sortdrop);

        doSfx(sfx_slideup);
        sortdrop.transform.localScale = new Vector3(1f, 0.01f, 1f);
        sortdrop.SetActive(true);
        LeanTween.scaleY(sortdrop, 1f, 0.25f).setEaseOutBounce();
    }

    /// <summary>
    /// Does nothing when the dropdown is already inactive; deactivation waits for the 0.1s shrink
    /// to finish.
    /// </summary>
    void closeSortDropdown()
    {
        if (sortdrop.activeSelf == true)
        {
            LeanTween.cancel(sortdrop);
            LeanTween.scaleY(sortdrop, 0.001f, 0.1f).setEaseInQuart().setOnComplete(deacSortDrop);
        }
    }

    void deacSortDrop()
    {
        sortdrop.SetActive(false);
    }


    /// <summary>
    /// Ticks the debounce down and clamps it to exactly 0, then maps scroll deltas beyond ±0.75 and
    /// the Escape, arrow and Enter keys onto the click handlers; the keys form an else chain, so at
    /// most one key acts per frame.
    /// </summary>
    void Update()
    {

        if (btntimer > 0)
        {
            btntimer -= Time.deltaTime;
            if (btntimer < 0)
            {
                btntimer = 0;
            }
        }

        // Scrolling with positive y moves to the next track.
        if (Input.mouseScrollDelta.y > 0.75f)
        {
            clickNext();
        }
        else if (Input.mouseScrollDelta.y < -0.75f)
        {
            clickPrev();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            clickBack();
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.RightArrow))
        {
            clickNext();
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.LeftArrow))
        {
            clickPrev();
        }
        else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            clickPlay();
        }

    }

    /// <summary>
    /// Fills the detail panel, stars and wheel from alltrackslist[songindex], then updates the
    /// graph and scores and replays the title bar animation.
    /// </summary>
    void populateSongNames()
    {
        veryQuickFlash();

        int counter = songindex;

        longsongtitle.text = alltrackslist[songindex].trackname_long;
        songdesctext.text = alltrackslist[songindex].desc;
        songcomposer.text = alltrackslist[songindex].artist;
        songyear.text = alltrackslist[songindex].year;
        songgenre.text = alltrackslist[songindex].genre;
        songtempo.text = alltrackslist[songindex].tempo.ToString() + "<size=14>bpm</size>";

        // Length is in seconds: 185 gives fmin 3 and isecs 5, padded to "3:05".
        int lilsecs = alltrackslist[songindex].length;
        float fmin = Mathf.Floor(lilsecs / 60f);
        int isecs = lilsecs - (((int)fmin) * 60);
        string trailing_zero = isecs.ToString();
        if (isecs < 10)
        {
            trailing_zero = "0" + trailing_zero;
        }
        songduration.text = fmin.ToString() + ":" + trailing_zero;


        // Every star is first dimmed to half-transparent black, so a lower difficulty than the
        // previous track leaves the extra stars dark.
        int stars = alltrackslist[songindex].difficulty;
        foreach (Image img in diffstars)
        {
            img.color = new Color(0f, 0f, 0f, 0.5f);
        }

        // Lit stars pop in from a flat scale, each starting 0.01s after the one before.
        for (int num = 0; num < stars; num++)
        {
            diffstars[num].color = new Color(1f, 1f, 1f, 1f);
            diffstars[num].transform.localScale = new Vector3(0.5f, 0.0001f, 1f);
            LeanTween.scale(diffstars[num].gameObject, new Vector3(1f, 1f, 1f), 0.1f).setDelay(num * 0.01f).setEaseOutQuart();
        }

        //easier to have these written out

        btnlabels[0].text = alltrackslist[counter].trackname_short;
        btnscores[0].text = pullLetterScore(alltrackslist[counter].trackref);
        btns[0].gameObject.transform.GetChild(1).gameObject.SetActive(checkForS(alltrackslist[counter].trackref));

        // Buttons 1 to 3 show the following tracks: with songindex 5 they get 6, 7 and 8.
        for (int i = 1; i < 4; i++)
        {
            counter = incrementIndexCounter(counter, 1);
            btnlabels[i].text = alltrackslist[counter].trackname_short;
            Debug.Log(btnlabels[i].text);
            btnscores[i].text = pullLetterScore(alltrackslist[counter].trackref);
            btns[i].gameObject.transform.GetChild(1).gameObject.SetActive(checkForS(alltrackslist[counter].trackref));
        }

        // Restarts from the selection and walks backwards, so button 6 is the previous track and
        // button 4 the third before it: 4, 3 and 2 in the same example.
        counter = songindex;
        for (int i = 6; i > 3; i--)
        {
            counter = incrementIndexCounter(counter, -1);
            btnlabels[i].text = alltrackslist[counter].trackname_short;
            btnscores[i].text = pullLetterScore(alltrackslist[counter].trackref);
            btns[i].gameObject.transform.GetChild(1).gameObject.SetActive(checkForS(alltrackslist[counter].trackref));
        }

        updateGraph();
        populateScores();


        songtitlebar.transform.localScale = new Vector3(1f, 0.01f, 1f);
        LeanTween.scaleY(songtitlebar, 1f, 0.2f).setEaseOutQuart();
        songtitle.anchoredPosition3D = new Vector3(-360, -92, 0);
        LeanTween.value(-360, 25, 0.1f).setEaseOutQuart().setOnUpdate((float val) =>
        {
            songtitle.anchoredPosition3D = new Vector3(val, -92, 0);
        });
    }

    /// <summary>
    /// True when column 1 of the save row is "S". The first of up to 100 rows whose column 0 equals
    /// tag is used, and row 0 when none matches.
    /// </summary>
    bool checkForS(string tag)
    {
        int index_on_save = 0;

        for (int i = 0; i < 100; i++)
        {
            if (GlobalVariables.localsave.data_trackscores[i][0] == tag)
            {
                index_on_save = i;
                break;
            }
        }

        if (GlobalVariables.localsave.data_trackscores[index_on_save][1] == "S")
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns column 1 of the matching save row, using the same search and row-0 fallback as
    /// checkForS.
    /// </summary>
    string pullLetterScore(string tag)
    {
        int index_on_save = 0;

        for (int i = 0; i < 100; i++)
        {
            if (GlobalVariables.localsave.data_trackscores[i][0] == tag)
            {
                index_on_save = i;
                break;
            }
        }

        return GlobalVariables.localsave.data_trackscores[index_on_save][1];
    }

    /// <summary>
    /// Finds the selected track's save row the same way as pullLetterScore, then fills the five
    /// top-score slots from columns 2 to 6.
    /// </summary>
    void populateScores()
    {
        int index_on_save = 0;

        for (int i = 0; i < 100; i++)
        {
            if (GlobalVariables.localsave.data_trackscores[i][0] == alltrackslist[songindex].trackref)
            {
                Debug.Log("FOUND the song!");
                index_on_save = i;
                break;
            }
        }

        List<string> populator = new List<string>();

        for (int i = 2; i < 7; i++)
        {
            // Each column is an integer string. Positive values get group separators through "n0"
            // (12345 shows as 12,345 in an English culture), and zero or below shows a dash.
            if (int.Parse(GlobalVariables.localsave.data_trackscores[index_on_save][i]) > 0)
            {
                populator.Add(int.Parse(GlobalVariables.localsave.data_trackscores[index_on_save][i]).ToString("n0"));
            }
            else
            {
                populator.Add("-");
            }
        }

        for (int n = 0; n < 5; n++)
        {
            topscores[n].text = populator[n];
        }

        populator = null;
    }

    /// <summary>
    /// Starts one 0.25s tween per vertex of the five-point line, from the lastindex values to the
    /// songindex values.
    /// </summary>
    void updateGraph()
    {

        int[] curr = songgraphs[lastindex];
        int[] next = songgraphs[songindex];

        LeanTween.value(curr[0], next[0], 0.25f).setEaseOutQuint().setOnUpdate((float val) =>
        {
            graphline.SetPosition(0, getGraphVector(0, val));
        });

        LeanTween.value(curr[1], next[1], 0.25f).setEaseOutQuint().setOnUpdate((float val) =>
        {
            graphline.SetPosition(1, getGraphVector(1, val));
        });

        LeanTween.value(curr[2], next[2], 0.25f).setEaseOutQuint().setOnUpdate((float val) =>
        {
            graphline.SetPosition(2, getGraphVector(2, val));
        });

        LeanTween.value(curr[3], next[3], 0.25f).setEaseOutQuint().setOnUpdate((float val) =>
        {
            graphline.SetPosition(3, getGraphVector(3, val));
        });

        LeanTween.value(curr[4], next[4], 0.25f).setEaseOutQuint().setOnUpdate((float val) =>
        {
            graphline.SetPosition(4, getGraphVector(4, val));
        });

    }

    /// <summary>
    /// Scales a fixed direction for each vertex by pointval percent: vertex 1 at 50 gives (0, 32,
    /// 0). Any whichpoint outside 0 to 4 returns the origin.
    /// </summary>
    Vector3 getGraphVector(int whichpoint, float pointval)
    {
        Vector3 populator = new Vector3(0, 0, 0);

        int magnitude_x = 0;
        int magnitude_y = 0;

        if (whichpoint == 0)
        {
            magnitude_x = -60;
            magnitude_y = 20;
        }
        else if (whichpoint == 1)
        {
            magnitude_x = 0;
            magnitude_y = 64;
        }
        else if (whichpoint == 2)
        {
            magnitude_x = 61;
            magnitude_y = 20;
        }
        else if (whichpoint == 3)
        {
            magnitude_x = 38;
            magnitude_y = -50;
        }
        else if (whichpoint == 4)
        {
            magnitude_x = -38;
            magnitude_y = -50;
        }

        populator = new Vector3(magnitude_x * (pointval * 0.01f), magnitude_y * (pointval * 0.01f), 0);

        return populator;
    }

    /// <summary>
    /// Takes one step with wraparound over alltrackslist; before any track has been played it
    /// returns 0, so every wheel button shows the first track.
    /// </summary>
    int incrementIndexCounter(int indexcounter, int addnum)
    {
        if(GlobalVariables.localsave.tracks_played == 0)
        {
            return 0;
        }

        int maxlength = alltrackslist.Count - 1;

        indexcounter = indexcounter + addnum;
        if (indexcounter > maxlength)
        {
            indexcounter = 0;
        }
        else if (indexcounter < 0)
        {
            indexcounter = maxlength;
        }

        return indexcounter;
    }

    void clickSongBtn0()
    {
        clickTestButton(0);
    }
    void clickSongBtn1()
    {
        clickTestButton(1);
    }
    void clickSongBtn2()
    {
        clickTestButton(2);
    }
    void clickSongBtn3()
    {
        clickTestButton(3);
    }
    void clickSongBtn4()
    {
        clickTestButton(4);
    }
    void clickSongBtn5()
    {
        clickTestButton(5);
    }
    void clickSongBtn6()
    {
        clickTestButton(6);
    }

    /// <summary>
    /// Maps wheel buttons to relative moves that match the layout in populateSongNames: 1 to 3 move
    /// forward by that many and 4 to 6 back by 3, 2 and 1. Button 0 is the current track, and these
    /// moves skip the btntimer check.
    /// </summary>
    void clickTestButton(int btnnum)
    {
        if (btnnum == 1)
        {
            advanceSongs(1);
        }
        else if (btnnum == 2)
        {
            advanceSongs(2);
        }
        else if (btnnum == 3)
        {
            advanceSongs(3);
        }
        else if (btnnum == 4)
        {
            advanceSongs(-3);
        }
        else if (btnnum == 5)
        {
            advanceSongs(-2);
        }
        else if (btnnum == 6)
        {
            advanceSongs(-1);
        }
    }

    /// <summary>
    /// Only indices below 7 have a label to tint; btnbgs covers indices up to 8.
    /// </summary>
    public void hoverBtn(int btnnum)
    {
        btnbgs[btnnum].color = new Color(1f, 1f, 1f, 1f);
        hoversfx.Play();

        if(btnnum < 7)
        {
            btnlabels[btnnum].color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
    }

    public void unHoverBtn(int btnnum)
    {
        btnbgs[btnnum].color = new Color32(255, 54, 92, 255);

        if(btnnum < 7)
        {
            btnlabels[btnnum].color = new Color32(50, 50, 50, 255);
        }
    }

    /// <summary>
    /// Fades the hover overlay in over 0.08s and stops flashPlay pulses until unHoverPlay.
    /// </summary>
    public void hoverPlay()
    {
        hoversfx.Play();
        playhovering = true;

        LeanTween.value(0f, 1f, 0.08f).setEaseOutQuart().setOnUpdate((float val) =>
        {
            playhover.color = new Color(1f, 1f, 1f, val);
        });
    }

    public void unHoverPlay()
    {
        playhovering = false;

        LeanTween.value(1f, 0f, 0.08f).setEaseOutQuart().setOnUpdate((float val) =>
        {
            playhover.color = new Color(1f, 1f, 1f, val);
        });
    }
    /// <summary>
    /// Stretches the back button vertically from 0.75 to 0.85 and fades in its overlay;
    /// hoverOutBack reverses both.
    /// </summary>
    public void hoverBack()
    {
        hoversfx.Play();

        LeanTween.scale(backbutton.gameObject, new Vector3(0.75f, 0.85f, 1f), 0.1f).setEaseOutQuart();

        LeanTween.value(0f, 1f, 0.08f).setEaseOutQuart().setOnUpdate((float val) =>
        {
            backhover.color = new Color(1f, 1f, 1f, val);
        });
    }

    public void hoverOutBack()
    {
        LeanTween.scale(backbutton.gameObject, new Vector3(0.75f, 0.75f, 1f), 0.1f).setEaseOutQuart();


        LeanTween.value(1f, 0f, 0.08f).setEaseOutQuart().setOnUpdate((float val) =>
        {
            backhover.color = new Color(1f, 1f, 1f, val);
        });
    }


    /// <summary>
    /// Squashes Play back from 1.1 to 1 in height and fades the flash overlay from 0.65 to 0,
    /// skipped while the pointer is over Play.
    /// </summary>
    void flashPlay()
    {
        if (playhovering == false)
        {
            playbtnobj.transform.localScale = new Vector3(1f, 1.1f, 1f);
            LeanTween.scaleY(playbtnobj, 1f, 0.25f).setEaseInOutQuad();
            //jump it up a bit

            LeanTween.value(0.65f, 0f, 0.25f).setEaseInOutQuad().setOnUpdate((float val) =>
            {
                playflash.color = new Color(1f, 1f, 1f, val);
            });

        }
    }
}
