/*
 * Runs one play session of a trombone rhythm game in Unity, plus a level editor that shares the
 * same scene. Start reads the chosen character, track and trombone from GlobalVariables, spawns a
 * background and a puppet, and lays out 15 pitch lines. It then loads a level file for normal
 * play, starts freeplay, or opens the editor. Each Update scrolls the note and lyric holders by
 * the music clock, samples how closely the pointer follows the active note's eased curve, and
 * turns those samples into score, health and a rating when the note ends. Holding the mouse button
 * or trigger plays two AudioSources chosen from the nearest pitch line and pitch-bends them while
 * a breath meter drains. Levels are lists of five-float note arrays saved with BinaryFormatter as
 * .tmb files under persistentDataPath.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// One MonoBehaviour holds all session state: settings from GlobalVariables, level data lists,
/// editor cursor values, scoring counters and UI references. Start builds the scene once, and
/// Update drives every frame afterward.
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// Start overwrites this from GlobalVariables.chosen_trombone and passes it to whichever puppet
    /// it spawns.
    /// </summary>
    public int textureindex = 3; //which trombone texture to start with
    /// <summary>
    /// 0 to 7 spawn one of eight human puppets from Resources, 8 clones the puppet_mk22 prefab, and
    /// 9 or 10 clone puppet_tromb. Any other value spawns no puppet and leaves every puppet
    /// controller reference null.
    /// </summary>
    public int puppetnum; //which puppet to load?
    /// <summary>
    /// When true, the pointer follows both gamepad sticks and the right trigger plays notes. When
    /// false, the mouse height and the left button do.
    /// </summary>
    public bool controllermode = true;
    private Gyroscope m_Gyro;

    /// <summary>
    /// Index into alltracks, GlobalVariables.data_trackrefs and data_tracktitles. Start overwrites
    /// it from GlobalVariables.chosen_track_index.
    /// </summary>
    public int levelnum;
    /// <summary>
    /// Set when the scene destination is "freeplay": no music track, no level, no score text and no
    /// health bar.
    /// </summary>
    public bool freeplay;

    /// <summary>
    /// Music prefabs indexed by levelnum. Each needs an AudioSource, because Start reads musictrack
    /// from the spawned copy.
    /// </summary>
    public GameObject[] alltracks = new GameObject[2];

    public GameObject editorcanvas; //holds editor ui stuff
    public bool leveleditor;
    private bool playingineditor;
    /// <summary>
    /// Wraps within -12..12, and the pointer y is this times vbounds/12. For example, 4 puts the
    /// pointer at 55.
    /// </summary>
    private int editornoteindex; //where in the range of notes are we editing notelines values?
    /// <summary>
    /// Step size in beats for the timeline, taken from the table in changeEditorTime.
    /// </summary>
    private float editorlength = 0.25f;
    /// <summary>
    /// Measured in beats. The holders sit at zeroxpos minus this times defaultnotelength, so beat 2
    /// at spacing 240 gives x = -420.
    /// </summary>
    private float editorposition; //where on the timeline are we editing notes etc?
    /// <summary>
    /// Measured in seconds, because Update subtracts it from musictrack.time. At 40 BPM and spacing
    /// 240 the track moves 160 px/s, so this shifts notes by 8 px.
    /// </summary>
    private float noteoffset = 0.05f; //move all notes forward by this amount
    public Text editorpostext; //the timeline position text
    public Text editorlengthtext; //the note length text
    public Text editorspacingtext; //the note spacing text
    public Text editortempotext; //the tempo text
    /// <summary>
    /// Index into the duration table in changeEditorTime. Starting at 3 gives quarter-beat steps.
    /// </summary>
    private int lengthindex = 3;
    /// <summary>
    /// H, J and K store the copy range start, copy range end and paste position, all in beats.
    /// </summary>
    private float editorcopySTART;
    private float editorcopyEND;
    private float editorcopyPASTE;

    public int enterindex; //which step are we adding notes (0: start value, 1: end value).
    public float[] startvals = { 0f, 0f }; //note start position x + y
    public float[] endvals = { 0f, 0f }; //note end position x + y


    public InputField levelnamefield;
    /// <summary>
    /// In editor playback, autoplay steers the pointer along each note's curve and plays it.
    /// </summary>
    private bool autoplay;
    public Text autoplaytxt;

    /// <summary>
    /// Set by pauseMenu. Only the puppet control call in Update checks it.
    /// </summary>
    private bool paused;
    /// <summary>
    /// Public flag that blocks a second game over or finish once the curtains are closing.
    /// </summary>
    public bool quitting;
    public bool retrying;
    public GameObject pausecanvas;
    public GameObject curtains;
    private CurtainController curtainc;
    public GameObject pointer;
    public Image pointerimg;
    public int pointercolorindex;
    private bool flipscheme;
    public GameObject topbreath;
    public GameObject bottombreath;
    private float breathscale = 1;
    private RectTransform topbreathr;
    private RectTransform bottombreathr;
    /// <summary>
    /// Breath level from 0 to 1. It fills at 0.2 per second while a note sounds, so 5 seconds of
    /// continuous play empties the breath.
    /// </summary>
    private float breathcounter;
    /// <summary>
    /// Set when breathcounter reaches 1. It blocks new notes until the counter drains back to 0.
    /// </summary>
    private bool outofbreath;
    public GameObject leftbounds;
    public GameObject leftboundsglow;
    private RectTransform pointerrect;
    public AudioRefs audiorefs;
    public SFXRefs sfxrefs;
    public Text songtitle;
    public Text songtitleshadow;

    public GameObject notelinesholder;
    /// <summary>
    /// Used only inside Start, to read the y positions of the first 15 children of notelinesholder.
    /// </summary>
    private GameObject[] notelines = new GameObject[15];
    /// <summary>
    /// Y positions of the 15 pitch lines. Index 0 is the top (vbounds) and index 14 is the bottom
    /// (-vbounds), matching the order in returnYPos and playNote.
    /// </summary>
    private float[] notelinepos = new float[15];
    public GameObject noteparticles;
    private ParticleSystem[] notepartsys = new ParticleSystem[2];
    private RectTransform noteparticlesrect;
    public GameObject beatline;
    /// <summary>
    /// Pixels per beat. The editor keeps it between 20 and 400 in steps of 10, and loading a level
    /// replaces it with the saved spacing.
    /// </summary>
    private int defaultnotelength = 240; //in pixels
    /// <summary>
    /// In play, only this many beat lines exist, and Update recycles them past the right edge.
    /// </summary>
    private int numbeatlines = 6;
    private int beatlineindex;
    /// <summary>
    /// Index of the furthest note that is switched on. In play, buildNotes hides notes beyond it,
    /// and activateNextNote moves it forward one note at a time.
    /// </summary>
    private int beatstoshow = 16;
    /// <summary>
    /// X of the rightmost beat line. A recycled line goes one beat (or 0.75 beat in triple meter)
    /// beyond it.
    /// </summary>
    private float maxbeatlinex;
    private RectTransform[] allbeatlines = new RectTransform[12];
    /// <summary>
    /// Holds 500 beat lines in the editor, one per beat, created by buildEditorGUI and moved by
    /// changeLineSpacing.
    /// </summary>
    private RectTransform[] alleditorbeatlines = new RectTransform[500];
    public GameObject noteholder;
    private RectTransform noteholderr;
    public GameObject lyricsholder;
    private RectTransform lyricsholderr;

    public GameObject singlenote;
    public GameObject singlelyric;
    public GameObject singlebg;
    /// <summary>
    /// Each entry is {start beat, length in beats, start y, y shift, end y}. Editor inserts keep
    /// the list ordered by start beat, and allnotes and allnotevals are indexed in parallel with
    /// it.
    /// </summary>
    private List<float[]> leveldata = new List<float[]>();
    private List<GameObject> alllyrics = new List<GameObject>();
    /// <summary>
    /// lyricdata_pos, lyricdata_txt and alllyrics are indexed in parallel, so a delete must remove
    /// the same index from all three.
    /// </summary>
    private List<float[]> lyricdata_pos = new List<float[]>();
    private List<string> lyricdata_txt = new List<string>();
    private string editorlyrictxt = "";
    private bool enteringlyrics;

    /// <summary>
    /// Each entry is {seconds into the song, event type, beat}. Update fires entries in list order
    /// as the song time passes the first value.
    /// </summary>
    private List<float[]> bgdata = new List<float[]>();
    /// <summary>
    /// Index of the next background event Update is waiting for.
    /// </summary>
    private int bgindex;
    private List<GameObject> bgobjs = new List<GameObject>();
    public GameObject bgholder;
    private BGController bgcontroller;

    /// <summary>
    /// Beats per minute. The editor keeps it at 10 or more, and a loaded level replaces it.
    /// </summary>
    private float tempo = 40f;
    /// <summary>
    /// Music time of the next pulse tick. Ticks come every half beat, or every 0.75 beat when
    /// beatspermeasure is 3.
    /// </summary>
    private float tempotimer;
    /// <summary>
    /// Music time of the next pointer color change, every quarter beat.
    /// </summary>
    private float tempotimerdot;
    private int beatnum = 1;
    private int beatnumdot = 1;
    /// <summary>
    /// Set to 3 for two specific track refs. That changes the beat line spacing to 0.75 beat, the
    /// tick interval, and the dance tempo.
    /// </summary>
    private int beatspermeasure = 4;
    /// <summary>
    /// Counts pulse ticks from 1. When it passes timesig (2) it resets, so the background animates
    /// on every second tick.
    /// </summary>
    private int timesigcount = 1;
    private int timesig = 2;

    private GameObject musicref;
    private AudioSource musictrack;
    /// <summary>
    /// Scroll speed in pixels per second, equal to tempo/60 times defaultnotelength. For example,
    /// 40 BPM at 240 px per beat gives 160 px/s.
    /// </summary>
    private float trackmovemult = (1f);
    /// <summary>
    /// The pointer is drawn half of this to the left of zeroxpos, so its x is 30.
    /// </summary>
    private int dotsize = 60;
    /// <summary>
    /// Subtracted from a note's drawn line length.
    /// </summary>
    private int levelnotesize = 20;
    private List<GameObject> allnotes = new List<GameObject>();
    /// <summary>
    /// Pixel form of each note, parallel to leveldata: {start x, end x, start y, y shift, end y}.
    /// The x values are beats times defaultnotelength, so changing the spacing requires rebuilding
    /// this list.
    /// </summary>
    private List<float[]> allnotevals = new List<float[]>();
    /// <summary>
    /// The current note's fields are copied out of allnotevals by grabNoteRefs so Update can
    /// compare them against the scroll distance.
    /// </summary>
    private int currentnoteindex;
    private float currentnotestart;
    private float currentnoteend;
    private float currentnotestarty;
    private float currentnoteendy;
    private float currentnotepshift;
    private bool noteactive;
    /// <summary>
    /// One accuracy sample per frame while a note is active. The array doubles in size whenever it
    /// fills.
    /// </summary>
    private float[] scoresamples = new float[600];
    private int scoresampleindex;

    /// <summary>
    /// Y of the pitch lines for the two sounding sources, set by playNote and used for the pitch
    /// bend in Update.
    /// </summary>
    private float notestartpos;
    private float note2startpos;
    /// <summary>
    /// -1 when the second source's line is below the nearest line, 1 when it is above, and 0 when
    /// they are the same line.
    /// </summary>
    private int othernotepos;
    private AudioSource currentnotesound;
    private AudioSource othernotesound;

    /// <summary>
    /// Pitch change per pixel of bend distance. Roughly 13 px of adjusted distance lowers the pitch
    /// by about 0.067.
    /// </summary>
    private float pitchamount = 0.0051f;

    private float mousemult =1.35f; //important puppet controller var!
    private float movesmoothing = 35f; //important puppet controller var!
    public GameObject cameraparent;

    //player human vars
    private GameObject puppet_human;
    private HumanPuppetController puppet_humanc;

    public GameObject puppet_mk22;
    private puppetcontroller_mk22 p3dc_r;

    public GameObject puppet_tromb;
    private TrombonePuppetController p3dc_t;

    /// <summary>
    /// Y of the top pitch line. The lines are spaced in steps of vbounds/12 = 13.75 down to
    /// -vbounds.
    /// </summary>
    private float vbounds = 165;
    /// <summary>
    /// Mouse control may push the pointer this far past the outer lines, so its y is clamped to
    /// ±180.
    /// </summary>
    private float outerbuffer = 15;
    /// <summary>
    /// X of the playhead. Notes are scored as they cross it, and the holders are offset from it.
    /// </summary>
    private float zeroxpos = 60;
    /// <summary>
    /// Negative, so the screen height fraction maps inversely. A mouse at 75% of the height gives
    /// (0.25 × 1.35) × -350 ≈ -118.
    /// </summary>
    private float vsensitivity = -350;
    private bool noteplaying;

    //score stuff
    public Button ui_savebtn;
    public Button ui_loadbtn;
    public Text ui_score;
    public Text ui_score_shadow;
    /// <summary>
    /// Count of consecutive notes rated OK or better. Each step adds 25% to a note's points.
    /// </summary>
    private int multiplier;

    /// <summary>
    /// Shown score, which tallyScore moves toward totalscore in steps of 47.
    /// </summary>
    private int currentscore;
    private int totalscore;
    /// <summary>
    /// Range 0 to 100. getScoreAverage changes it, and Update starts a 5-second game-over timer
    /// when it sits at or below 0.01.
    /// </summary>
    public float currenthealth = 100f;
    private float scorecounter;

    public GameObject popuptextobj;
    public GameObject multtextobj;
    public Text popuptext;
    public Text multtext;
    public Text popuptextshadow;
    public Text multtextshadow;
    /// <summary>
    /// Seconds since the last rating popup, or -1 when idle. Update collapses the popups once it
    /// passes 1.5.
    /// </summary>
    float multtexthide;

    public GameObject healthobj;
    public GameObject healthmask;
    public GameObject healthfill;
    /// <summary>
    /// Vertical scroll of the health fill, cycling from -2 up to 3.08.
    /// </summary>
    private float healthposy = -2f;
    /// <summary>
    /// Seconds spent at zero health. Any recovery above 0.01 resets it.
    /// </summary>
    private float healthzerotimer;
    public ChampGUIController champcontroller;
    public FailPopupController failpopup;
    /// <summary>
    /// Counts of ratings by index: 0 Disgusting, 1 MEH, 2 OK, 3 GREAT, 4 PERFECT.
    /// </summary>
    private int[] notescores = new int[5];
    /// <summary>
    /// One {average accuracy, points awarded} pair per scored note, handed to GlobalVariables at
    /// the end.
    /// </summary>
    private List<float[]> allnotescores = new List<float[]>();

    //THIS IS THE AWAKE/START PART
    void Start()
    {
        // Builds the whole scene once, in a fixed order. Curtains and GlobalVariables come first,
        // then background and puppet, pitch line layout, the level or editor, and finally music.
        // curtainc must be cached here, because closeCurtains uses it.
        curtains.SetActive(true);
        curtainc = curtains.GetComponent<CurtainController>();

        if (GlobalVariables.scene_destination == "freeplay")
        {
            freeplay = true;
        }

        puppetnum = GlobalVariables.chosen_character;
        levelnum = GlobalVariables.chosen_track_index;
        textureindex = GlobalVariables.chosen_trombone;

        // Update never reads the gyro afterward.
        m_Gyro = Input.gyro;
        m_Gyro.enabled = true;

        // The music prefab is spawned only outside freeplay. The editor branch at the end of Start
        // reads musicref, so the editor cannot run in freeplay.
        if (!freeplay)
        {
            musicref = Instantiate(alltracks[levelnum], new Vector3(0, 0, 0), Quaternion.identity);
        }

        // Collapsed horizontally, so doScoreText can scale the popups up from zero width.
        popuptextobj.transform.localScale = new Vector3(0f, 1f, 1f);
        multtextobj.transform.localScale = new Vector3(0f, 1f, 1f);
        // Binds the editor's save and load buttons.
        ui_savebtn.onClick.AddListener(tryToSaveLevel);
        ui_loadbtn.onClick.AddListener(loadFromEditor);

        //INSTANTIATE THE PARAMS FOR EACH LEVEL/BG
        string bgRef = "backgrounds/BGCam-";
        if (freeplay)
        {
            songtitle.text = "#TromboneChamp";
            songtitleshadow.text = "#TromboneChamp";
            bgRef = bgRef + "freeplay2";
            ui_score_shadow.text = "";
            ui_score.text = "";
        }
        else
        {
            // The background resource is "backgrounds/BGCam-" plus the track ref. Two track refs
            // also switch to three beats per measure.
            bgRef = bgRef + GlobalVariables.data_trackrefs[levelnum];
            if (GlobalVariables.data_trackrefs[levelnum] == "ballgame" || GlobalVariables.data_trackrefs[levelnum] == "anthem")
            {
                beatspermeasure = 3;
            }
            songtitle.text = GlobalVariables.data_tracktitles[levelnum][0];
            songtitleshadow.text = GlobalVariables.data_tracktitles[levelnum][0];
        }

        // Resources.Load returns null for an unknown ref, so each background path needs a matching
        // prefab.
        GameObject bgIN = Instantiate(Resources.Load(bgRef) as GameObject, new Vector3(0, 0, 0), Quaternion.identity, bgholder.transform);
        bgIN.transform.localPosition = new Vector3(0, 0, 0);
        bgcontroller = bgIN.GetComponent<BGController>();
        bgIN = null;

        // Each branch caches its own controller type. Later calls such as startDance,
        // setPuppetShake and the puppet control in Update use the same puppetnum ranges to pick
        // one.
        if (puppetnum < 8)
        {
            if (puppetnum == 0)
                puppet_human = GameObject.Instantiate(Resources.Load("puppets/puppet-female-1") as GameObject, new Vector3(0, 0, 0), Quaternion.identity, cameraparent.transform);
            else if (puppetnum == 1)
                puppet_human = GameObject.Instantiate(Resources.Load("puppets/puppet-female-2") as GameObject, new Vector3(0, 0, 0), Quaternion.identity, cameraparent.transform);
            else if (puppetnum == 2)
                puppet_human = GameObject.Instantiate(Resources.Load("puppets/puppet-female-3") as GameObject, new Vector3(0, 0, 0), Quaternion.identity, cameraparent.transform);
            else if (puppetnum == 3)
                puppet_human = GameObject.Instantiate(Resources.Load("puppets/puppet-female-4") as GameObject, new Vector3(0, 0, 0), Quaternion.identity, cameraparent.transform);
            else if (puppetnum == 4)
                puppet_human = GameObject.Instantiate(Resources.Load("puppets/puppet-male-1") as GameObject, new Vector3(0, 0, 0), Quaternion.identity, cameraparent.transform);
            else if (puppetnum == 5)
                puppet_human = GameObject.Instantiate(Resources.Load("puppets/puppet-male-2") as GameObject, new Vector3(0, 0, 0), Quaternion.identity, cameraparent.transform);
            else if (puppetnum == 6)
                puppet_human = GameObject.Instantiate(Resources.Load("puppets/puppet-male-3") as GameObject, new Vector3(0, 0, 0), Quaternion.identity, cameraparent.transform);
            else if (puppetnum == 7)
                puppet_human = GameObject.Instantiate(Resources.Load("puppets/puppet-male-4") as GameObject, new Vector3(0, 0, 0), Quaternion.identity, cameraparent.transform);

            // Offset relative to cameraparent. Each puppet kind has its own placement.
            puppet_human.transform.localPosition = new Vector3(.7f, -.38f, 1.3f);
            puppet_humanc = puppet_human.GetComponent<HumanPuppetController>();
            puppet_humanc.setTromboneTex(textureindex);
        }
        else if (puppetnum == 8)
        {
            // Replaces the prefab reference with its clone, so later calls act on the spawned
            // puppet rather than the asset.
            puppet_mk22 = Instantiate(puppet_mk22, new Vector3(0, 0, 0), Quaternion.identity, cameraparent.transform);
            puppet_mk22.transform.localPosition = new Vector3(2.56f, -2.3f, 6f);
            p3dc_r = puppet_mk22.GetComponent<puppetcontroller_mk22>();
            p3dc_r.setTromboneTex(textureindex);
        }
        else if (puppetnum == 9 || puppetnum == 10)
        {
            puppet_tromb = Instantiate(puppet_tromb, new Vector3(0, 0, 0), Quaternion.identity, cameraparent.transform);
            puppet_tromb.transform.localPosition = new Vector3(2.5f, -.25f, 4.5f);
            p3dc_t = puppet_tromb.GetComponent<TrombonePuppetController>();
            p3dc_t.setTromboneTex(textureindex);
        }

        topbreathr = topbreath.GetComponent<RectTransform>();
        bottombreathr = bottombreath.GetComponent<RectTransform>();
        noteholderr = noteholder.GetComponent<RectTransform>();
        lyricsholderr = lyricsholder.GetComponent<RectTransform>();

        // Replaces the two-slot array with however many particle systems the children hold.
        notepartsys = noteparticles.GetComponentsInChildren<ParticleSystem>();
        noteparticlesrect = noteparticles.transform.GetComponent<RectTransform>();
        // Starts almost invisible. Each pulse tick in Update widens it and tweens it back.
        leftboundsglow.transform.localScale = new Vector3(.01f, 1f, 1f);

        // Expects notelinesholder to have at least 15 children, in top-to-bottom pitch order.
        for (int i = 0; i < 15; i++)
        {
            notelines[i] = notelinesholder.transform.GetChild(i).gameObject;
        }
        //set positions for the 15 notelines
        for (int i = 0; i < 8; i++)
        {
            GameObject cline = notelines[i].gameObject;
            // With ydiff = 13.75, the top eight lines sit at 0, 1, 3, 5, 7, 8, 10 and 12 steps
            // below vbounds: 165, 151.25, 123.75, 96.25, 68.75, 55, 27.5 and 0. The gaps are one
            // step for B–C and E–F and two elsewhere, following the note names used by returnYPos
            // and playNote.
            float ydiff = vbounds / 12;
            if (i == 0)
            {
                cline.transform.localPosition = new Vector3(0f, vbounds, 0f);
            }
            else if (i == 1)
            {
                cline.transform.localPosition = new Vector3(0f, vbounds - (ydiff * 1f), 0f);
            }
            else if (i == 2)
            {
                cline.transform.localPosition = new Vector3(0f, vbounds - (ydiff * 3f), 0f);
            }
            else if (i == 3)
            {
                cline.transform.localPosition = new Vector3(0f, vbounds - (ydiff * 5f), 0f);
            }
            else if (i == 4)
            {
                cline.transform.localPosition = new Vector3(0f, vbounds - (ydiff * 7f), 0f);
            }
            else if (i == 5)
            {
                cline.transform.localPosition = new Vector3(0f, vbounds - (ydiff * 8f), 0f);
            }
            else if (i == 6)
            {
                cline.transform.localPosition = new Vector3(0f, vbounds - (ydiff * 10f), 0f);
            }
            else if (i == 7)
            {
                cline.transform.localPosition = new Vector3(0f, vbounds - (ydiff * 12f), 0f);
            }
            cline = null;
        }
        for (int i = 0; i < 7; i++)
        {
            // The lower seven lines mirror the same gaps below zero: -1, -3, -5, -7, -8, -10 and
            // -12 steps, ending at -165.
            GameObject cline2 = notelines[i + 8].gameObject;
            float ydiff2 = vbounds / 12;
            if (i == 0)
            {
                cline2.transform.localPosition = new Vector3(0f, -ydiff2, 0f);
            }
            else if (i == 1)
            {
                cline2.transform.localPosition = new Vector3(0f, ydiff2 * -3, 0f);
            }
            else if (i == 2)
            {
                cline2.transform.localPosition = new Vector3(0f, ydiff2 * -5, 0f);
            }
            else if (i == 3)
            {
                cline2.transform.localPosition = new Vector3(0f, ydiff2 * -7, 0f);
            }
            else if (i == 4)
            {
                cline2.transform.localPosition = new Vector3(0f, ydiff2 * -8, 0f);
            }
            else if (i == 5)
            {
                cline2.transform.localPosition = new Vector3(0f, ydiff2 * -10, 0f);
            }
            else if (i == 6)
            {
                cline2.transform.localPosition = new Vector3(0f, ydiff2 * -12, 0f);
            }
            cline2 = null;
        }
        for (int i = 0; i < 15; i++)
        {
            // From here on, only the cached y positions are used to find the nearest pitch line.
            notelinepos[i] = notelines[i].gameObject.transform.localPosition.y;
            notelines[i] = null;
            Destroy(notelines[i]);
        }

        pointerrect = pointer.GetComponent<RectTransform>();
        // The pointer sits half a dot left of the playhead, at x 30, and starts at y 0.
        pointerrect.anchoredPosition3D = new Vector3(zeroxpos - (dotsize * .5f), 0, 0);
        noteparticlesrect.anchoredPosition3D = new Vector3(zeroxpos, 0, 0);
        leftbounds.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(zeroxpos, 60, 0);

        //////////////////
        if (!leveleditor && !freeplay)
        {
            // Loads the level file named after the track ref and creates the beat lines before the
            // scroll speed is set.
            buildLevel(levelnum);
            // Recomputed after loading, because the file can change tempo and spacing.
            trackmovemult = ((tempo / 60) * defaultnotelength);
            // The resting x is zeroxpos plus noteoffset times the speed. At 160 px/s that is 60 +
            // 8 = 68.
            float xinit = zeroxpos - (noteoffset * -trackmovemult);
            // Slides both holders in from 1000 px to the right over 1.5 seconds as an intro.
            LeanTween.value(xinit + 1000f, xinit, 1.5f).setEaseInOutQuad().setOnUpdate
                   (
                    delegate (float val)
                    {
                        noteholderr.anchoredPosition3D = new Vector3(val, 0, 0);
                        lyricsholderr.anchoredPosition3D = new Vector3(val, 0, 0);
                    }
                   );
        }
        //////////////////  

        if (!leveleditor)
        {
            // Shows the editor panel only when leveleditor is set. buildEditorGUI then creates the
            // 500 editor beat lines and fills in the labels.
            editorcanvas.SetActive(false);
        }
        else if (leveleditor)
        {
            editorcanvas.SetActive(true);
            buildEditorGUI();
        }

        if(freeplay)
        {
            // Freeplay hides both the editor panel and the health bar, leaving just the puppet and
            // pointer.
            editorcanvas.SetActive(false);
            healthobj.SetActive(false);
        }

        // Moved to the end of the sibling list, so the pointer and particles draw above the notes.
        pointer.transform.SetAsLastSibling();
        noteparticles.transform.SetAsLastSibling();

        if (!freeplay && !leveleditor)
        {
            musictrack = musicref.GetComponent<AudioSource>();
            // startSong schedules music and dancing 3 seconds out, giving the intro slide time to
            // finish.
            startSong();
        }
        else if (freeplay)
        {
            // Freeplay has no track, so the puppet dances at a fixed 40 BPM after 1 second.
            tempo = 40f;
            Invoke("startDance", 1f);
        }


        if (leveleditor)
        {
            // In the editor the track is only cached. It plays only when playFromPlayhead starts
            // it.
            musictrack = musicref.GetComponent<AudioSource>();
        }

    }

    ////////////////////////////  
    ////////////////////////////  
    ////////////////////////////  
    private void closeCurtains()
    {
        // Cancels every running LeanTween, including popups and pulses, before closing the
        // curtain. It is used by quitting, retrying, finishing and game over.
        LeanTween.cancelAll();
        curtainc.closeCurtain(true);
    }

    private void loadFromEditor()
    {
        // "EDITOR" tells tryToLoadLevel to take the file name from levelnamefield.
        tryToLoadLevel("EDITOR");
    }

    /// <summary>
    /// Quadratic ease-in-out: t is elapsed time, b the start value, c the total change and d the
    /// duration. For example, with t = 3, d = 9 and b = 0, t becomes 0.667 and the result is
    /// 0.222c. At t = 4.5 it returns exactly c/2.
    /// </summary>
    float easeInOutVal(float t, float b, float c, float d)
    {
        // Rescales t so the first half of the duration maps to 0..1 and the second half to 1..2.
        t /= d / 2;
        if (t < 1) return c / 2 * t * t + b;
        t--;
        return -c / 2 * (t * (t - 2) - 1) + b;
    }

    /// <summary>
    /// Sets the first pulse tick half a beat in. At 40 BPM that is 60/80 = 0.75 s, and in triple
    /// meter it is 0.75 × 1.5 = 1.125 s.
    /// </summary>
    private void startSong()
    {
        if (beatspermeasure != 3)
        {
            tempotimer = (60f / (tempo * 2f));
        }
        else
        {
            tempotimer = ((60f / tempo) * .75f);
        }

        // The dot timer ticks every quarter beat, which is 0.375 s at 40 BPM.
        tempotimerdot = (60f / (tempo * 4f));

        // Music and dancing start together after 3 seconds, so the beat timers line up with the
        // track from time zero.
        Invoke("playsong", 3f);
        Invoke("startDance", 3f);
    }

    private void startDance()
    {
        // In triple meter the bob tempo is about two thirds of the tempo, so 90 BPM bobs at about
        // 60.
        float danceTempo = tempo;
        if (beatspermeasure == 3)
            danceTempo *= 0.6666665f;

        if (puppetnum < 8)
        {
            puppet_humanc.startPuppetBob(danceTempo);
        }
        else if (puppetnum == 8)
        {
            p3dc_r.startPuppetBob(danceTempo);
        }
        else if (puppetnum == 9)
        {
            p3dc_t.startPuppetBob(danceTempo);
        }
        else if (puppetnum == 10)
        {
            p3dc_t.startPuppetBob(danceTempo);
        }
    }

    private void playsong()
    {
        // Only scheduled through Invoke from startSong. The editor starts the track itself.
        musictrack.Play();
    }

    private void buildEditorGUI()
    {
        // Calls each change method with a zero step to fill the labels without changing values,
        // then places the holder at the playhead.
        editorpostext.text = editorposition.ToString();
        changeEditorTime(0);
        changeEditorTempo(0);
        changeLineSpacing(false, 0);
        noteholderr.anchoredPosition3D = new Vector3(zeroxpos, 0, 0);
        // One line per beat. At spacing 240 they run from 240 to 120000, or at 0.75-beat intervals
        // in triple meter.
        for (int i = 0; i < 500; i++)
        {
            GameObject tempbl = Instantiate(beatline, new Vector3(0, 0, 0), Quaternion.identity, noteholder.transform);
            tempbl.name = ("bl" + i).ToString();
            RectTransform tempblr = tempbl.GetComponent<RectTransform>();
            alleditorbeatlines[i] = tempblr;

            if (beatspermeasure == 3)
            {
                tempblr.anchoredPosition3D = new Vector3(((i + 1) * defaultnotelength) * .75f, 0, 0);
            }
            else
            {
                tempblr.anchoredPosition3D = new Vector3((i + 1) * defaultnotelength, 0, 0);
            }

            if (tempblr.anchoredPosition3D.x > maxbeatlinex)
            {
                maxbeatlinex = tempblr.anchoredPosition3D.x;
            }
            tempblr = null;
        }
    }

    private void buildAllLyrics()
    {
        // Destroys and recreates every lyric marker from the data lists. Passing false to
        // enterLyric keeps the lists from growing duplicate entries.
        foreach (GameObject lyric in alllyrics)
        {
            Destroy(lyric);
        }
        alllyrics.Clear();
        for (int i = 0; i < lyricdata_pos.Count; i++)
        {
            enterLyric(lyricdata_pos[i][0], lyricdata_pos[i][1], lyricdata_txt[i], false);
        }
    }

    private void buildNotes()
    {
        // Destroys and recreates every note object from leveldata, and rebuilds allnotevals in the
        // same order, so both stay parallel to leveldata.
        foreach (GameObject note in allnotes)
        {
            Destroy(note);
        }
        allnotes.Clear();
        allnotevals.Clear();
        for (int i = 0; i < leveldata.Count; i++)
        {
            // The sentinel start and length of 9999 ensure the first note is never treated as
            // joined to a previous one.
            float[] prevleveldata = { 9999f, 9999f, 9999f, 9999f, 9999f };
            if (i > 0)
            {
                prevleveldata = leveldata[i - 1];
            }
            float[] celeveldata = leveldata[i];

            GameObject newobj = Instantiate(singlenote, new Vector3(0, 0, 0), Quaternion.identity, noteholder.transform);
            bool sameColor = false;
            // A note is joined to the previous one when it starts exactly where that one ends. For
            // example, a note at 1 lasting 0.25 is joined by a note at 1.25. The comparison is
            // exact float equality.
            if (celeveldata[0] == (prevleveldata[0] + prevleveldata[1]))
            {
                Debug.Log("SAME-O!");
                sameColor = true;
            }

            allnotes.Add(newobj);
            NoteDesigner noteDesign = newobj.GetComponent<NoteDesigner>();
            if (sameColor)
            {
                if (!flipscheme)
                {
                    flipscheme = true;
                }
                else
                {
                    flipscheme = false;
                }
            }
            else
            {
                flipscheme = false;
            }

            noteDesign.setColorScheme(1f, 1f, 1f, .7f, .7f, .7f);

            RectTransform newr = newobj.GetComponent<RectTransform>();
            GameObject circ = newobj.transform.GetChild(0).gameObject;
            // The start circle is switched on only for notes that are not joined to the previous
            // note.
            if (!sameColor)
            {
                circ.SetActive(true);
            }
            GameObject line = newobj.transform.GetChild(1).gameObject;
            RectTransform liner = line.GetComponent<RectTransform>();
            GameObject pshift = newobj.transform.GetChild(2).gameObject;
            LineRenderer[] allpsresized = newobj.GetComponentsInChildren<LineRenderer>();
            // The note sits at start beat times spacing, at its start y. Its line child ends 20 px
            // short of the length. For example, start 1.25, length 0.25 and spacing 240 put the
            // note at x 300 and the line at x 40.
            newr.anchoredPosition3D = new Vector3(celeveldata[0] * defaultnotelength, celeveldata[2], 0);
            liner.anchoredPosition3D = new Vector3((defaultnotelength * celeveldata[1]) - levelnotesize, celeveldata[3], 0);

            // Pixel form used for scoring. The example note spans x 300 to 360.
            float[] tempevals =
            {
                celeveldata[0] * defaultnotelength,
                ((celeveldata[0] * defaultnotelength) + (defaultnotelength * celeveldata[1])),
                celeveldata[2],
                celeveldata[3],
                celeveldata[4]
            };
            allnotevals.Add(tempevals);

            float tempPSX = defaultnotelength * celeveldata[1];
            float tempPSY = celeveldata[3];
            // Each LineRenderer gets points 1 to 9 spread evenly over the note's pixel length,
            // with y eased from 0 to the full shift. A 60 px note gets a point every 6.67 px. Only
            // unjoined notes move point 0 back 3 px.
            foreach (LineRenderer lr in allpsresized)
            {
                if (!sameColor)
                {
                    lr.SetPosition(0, new Vector3(-3f, 0, 0));
                }

                for (int i2 = 1; i2 < 10; i2++)
                {
                    lr.SetPosition(i2, new Vector3((tempPSX / 9) * i2, easeInOutVal(i2, 0, tempPSY, 9), 0f));
                }
            }

            // In play, notes past index beatstoshow start hidden, and activateNextNote reveals
            // them one at a time. The editor shows them all.
            if (i > beatstoshow)
            {
                if (!leveleditor)
                {
                    newobj.SetActive(false);
                }
            }
            line = null;
            liner = null;
            pshift = null;
            allpsresized = null;
            newobj = null;
            newr = null;
            circ = null;
        }
    }

    private void repositionNotes()
    {
        // Moves existing note objects to match a new spacing without recreating them. It relies on
        // allnotes being in the same order and count as leveldata.
        allnotevals.Clear();
        for (int i = 0; i < leveldata.Count; i++)
        {
            float[] cnotedata = leveldata[i];
            GameObject cnote = allnotes[i];
            RectTransform newr = cnote.GetComponent<RectTransform>();
            GameObject line = cnote.transform.GetChild(1).gameObject;
            RectTransform liner = line.GetComponent<RectTransform>();
            newr.anchoredPosition3D = new Vector3(cnotedata[0] * defaultnotelength, cnotedata[2], 0);
            liner.anchoredPosition3D = new Vector3((defaultnotelength * cnotedata[1]) - levelnotesize, cnotedata[3], 0);

            float[] tempevals = {
                cnotedata[0] * defaultnotelength,
                ((cnotedata[0] * defaultnotelength) + (defaultnotelength * cnotedata[1])),
                cnotedata[2],
                cnotedata[3],
                cnotedata[4]};
            allnotevals.Add(tempevals);

            LineRenderer[] allpsresized = cnote.GetComponentsInChildren<LineRenderer>();
            float tempPSX = defaultnotelength * cnotedata[1];
            float tempPSY = cnotedata[3];
            foreach (LineRenderer lr in allpsresized)
            {
                Debug.Log("found one");
                // Unlike buildNotes, this puts point 0 at 0 for every note, joined or not.
                lr.SetPosition(0, new Vector3(0f, 0, 0));

                for (int i2 = 1; i2 < 10; i2++)
                {
                    lr.SetPosition(i2, new Vector3((tempPSX / 9) * i2, easeInOutVal(i2, 0, tempPSY, 9), 0f));
                }
            }

            cnote = null;
            newr = null;
        }
    }

    private void buildLevel(int levelnum)
    {
        // Sets the scroll speed, then loads the file named after the track ref. Start recomputes
        // the speed once the file's tempo and spacing are in place.
        trackmovemult = ((tempo / 60) * defaultnotelength);
        tryToLoadLevel(GlobalVariables.data_trackrefs[levelnum]);

        currentnoteindex = 0;

        // Creates the six recycled beat lines at beats 1 to 6, or 0.75 to 4.5 in triple meter, and
        // records the rightmost x.
        for (int i = 0; i < numbeatlines; i++)
        {
            GameObject tempbl = Instantiate(beatline, new Vector3(0, 0, 0), Quaternion.identity, noteholder.transform);
            RectTransform tempblr = tempbl.GetComponent<RectTransform>();
            allbeatlines[i] = tempblr;

            if (beatspermeasure == 3)
            {
                tempblr.anchoredPosition3D = new Vector3(((i + 1) * defaultnotelength) * .75f, 0, 0);
            }
            else
            {
                tempblr.anchoredPosition3D = new Vector3((i + 1) * defaultnotelength, 0, 0);
            }
            if (tempblr.anchoredPosition3D.x > maxbeatlinex)
            {
                maxbeatlinex = tempblr.anchoredPosition3D.x;
            }
            tempblr = null;
        }
        // Loads note 0's values so Update can detect when it starts.
        grabNoteRefs(0);
    }

    private void getScoreAverage()
    {
        // Averages the frame samples taken during the note just finished. Each sample is 100 minus
        // the pixel distance, or 0 while no sound plays.
        float totaltot = 0f;
        for (int i = 0; i < scoresampleindex; i++)
        {
            totaltot += scoresamples[i];
        }

        totaltot = (totaltot / scoresampleindex);

        // Points = floor(floor(length × 10) × average × (1 + 0.25 × multiplier)). For example,
        // length 0.5, average 90 and multiplier 4 give floor(5 × 90 × 2) = 900. The multiplier is
        // read before doScoreText updates it.
        float roundedtotaltot = Mathf.Floor(Mathf.Floor(leveldata[currentnoteindex][1] * 10) * totaltot * ((multiplier * .25f) + 1));
        // Health moves by a quarter of the distance from 75. An average of 90 gives +3.75, and 50
        // gives -6.25. The result is then clamped to 0..100.
        float healthbonus = (totaltot - 75f) * .25f;
        Debug.Log(totaltot + " / " + roundedtotaltot + " / " + healthbonus);
        currenthealth += healthbonus;
        if (currenthealth > 100)
        {
            currenthealth = 100;
        }
        else if (currenthealth < 0)
        {
            currenthealth = 0;
        }

        // Rating bands: above 95, 85, 75 and 65 give indexes 4 to 1, and anything lower gives 0.
        if (totaltot > 95)
        {
            doScoreText(4);
        }
        else if (totaltot > 85)
        {
            doScoreText(3);
        }
        else if (totaltot > 75)
        {
            doScoreText(2);
        }
        else if (totaltot > 65)
        {
            doScoreText(1);
        }
        else if (totaltot <= 65)
        {
            doScoreText(0);
        }

        totalscore += Mathf.FloorToInt(roundedtotaltot);
        allnotescores.Add(new float[] { totaltot, Mathf.FloorToInt(roundedtotaltot) });

        // The champ counter moves only when the health change is nonzero, so an average of exactly
        // 75 leaves it alone.
        if (healthbonus > 0)
        {
            champcontroller.advanceCounter(1);
        }
        else if (healthbonus < 0)
        {
            champcontroller.advanceCounter(-1);
        }
    }

    private void finishSong()
    {
        // The perfect score assumes 100 accuracy on every note with a combo equal to its index.
        // That matches getScoreAverage on a flawless run, where note i is scored with multiplier
        // i. For example, two half-beat notes give 500 + 625.
        float perfectscore = 0f;
        for (int i = 0; i < leveldata.Count; i++)
        {
            perfectscore += Mathf.Floor(Mathf.Floor(leveldata[i][1] * 10) * 100f * ((i * .25f) + 1));
        }
        GlobalVariables.gameplay_scoretotal = totalscore;
        GlobalVariables.gameplay_scoreperc = totalscore / perfectscore;
        // Passes the rating counts and per-note list by reference for the results screen.
        GlobalVariables.gameplay_notescores = notescores;
        GlobalVariables.gameplay_allnotescores = allnotescores;
        // Closes the curtains, then starts the win popup.
        closeCurtains();
        failpopup.doWinAnimation();
    }

    /// <summary>
    /// Turns a rating index into popup text and updates the combo. Indexes 2 and above (OK or
    /// better) extend it, while MEH and Disgusting reset it to 0.
    /// </summary>
    private void doScoreText(int whichtext)
    {
        string finalstr = "PERFECT!";
        if (whichtext == 3)
        {
            finalstr = "GREAT!";
        }
        else if (whichtext == 2)
        {
            finalstr = "OK!";
        }
        else if (whichtext == 1)
        {
            finalstr = "MEH!";
        }
        else if (whichtext == 0)
        {
            finalstr = "Disgusting!";
        }
        notescores[whichtext]++;

        if (whichtext > 1)
        {
            multiplier++;
            if (multiplier % 5 == 0)
            {
                playGoodSound();
            }
        }
        else
        {
            multiplier = 0;
        }

        popuptext.text = finalstr;
        popuptextshadow.text = finalstr;
        // Restarts the 1.5-second timer in Update that collapses the popups.
        multtexthide = 0;
        if (multiplier > 0)
        {
            multtext.text = (multiplier.ToString() + "x");
            multtextshadow.text = (multiplier.ToString() + "x");
        }
        else
        {
            multtext.text = "";
            multtextshadow.text = "";
        }

        popuptextobj.transform.localScale = new Vector3(0f, 1f, 1f);
        multtextobj.transform.localScale = new Vector3(0f, 1f, 1f);
        // Both popups grow from zero width over 0.1 s. An empty multiplier text still scales, but
        // shows nothing.
        LeanTween.scale(popuptextobj, new Vector3(1f, 1f, 1f), .1f).setEaseOutQuad();
        LeanTween.scale(multtextobj, new Vector3(1f, 1f, 1f), .1f).setEaseOutQuad();
    }

    void hideMultText()
    {
        // Called once by Update when the popup timer passes 1.5 s.
        LeanTween.scale(popuptextobj, new Vector3(0f, 1f, 1f), .05f).setEaseOutQuad();
        LeanTween.scale(multtextobj, new Vector3(0f, 1f, 1f), .05f).setEaseOutQuad();
    }

    private void playGoodSound()
    {
    }

    private void grabNoteRefs(int indexinc)
    {
        // Moves to the next note by indexinc, or stays put with 0. Past the last note, the start
        // and end are set far beyond any reachable scroll distance, so no further note activates.
        currentnoteindex += indexinc;
        if (currentnoteindex > (allnotevals.Count - 1))
        {
            Debug.Log("ALL DONE!!!");
            currentnotestart = 9999999f;
            currentnoteend = 99999999f;
            return;
        }

        // Clears the sample buffer index, so the new note's average uses only its own frames.
        scoresampleindex = 0;

        float[] thesevals = allnotevals[currentnoteindex];
        currentnotestart = thesevals[0];
        currentnoteend = thesevals[1];
        currentnotestarty = thesevals[2];
        // Takes the end y from the fifth field. The shift is end minus start, which matches the
        // stored y shift.
        currentnoteendy = thesevals[4];
        currentnotepshift = currentnoteendy - currentnotestarty;

        Debug.Log("START " + currentnotestart);
    }


    private void tallyScore()
    {
        // Moves the shown score up by 47 per call and clamps it at the total. A 900-point note
        // takes about 20 calls.
        if (currentscore < totalscore)
        {
            currentscore += 47;
        }

        if (currentscore > totalscore)
        {
            currentscore = totalscore;
        }

        ui_score.text = currentscore.ToString();
        ui_score_shadow.text = currentscore.ToString();
    }

    private void moveCursor(int dir)
    {
        // The Down arrow passes 1, which lowers the index and the pointer. Going past either end
        // wraps to the other extreme, so 12 plus one more Up becomes -12.
        editornoteindex -= dir;
        if (editornoteindex > 12)
        {
            editornoteindex = -12;
        }
        else if (editornoteindex < -12)
        {
            editornoteindex = 12;
        }

        float ydiff2 = vbounds / 12;
        pointer.transform.localPosition = new Vector3(zeroxpos - (dotsize * .5f), (ydiff2 * editornoteindex), 0);
    }

    public void toggleEditorAutoplay()
    {
        if (!autoplay)
        {
            // Autoplay is read by the autoplay block and the mouse-control check in Update.
            autoplay = true;
            autoplaytxt.text = "Autoplay ON";
        }
        else
        {
            autoplay = false;
            autoplaytxt.text = "Autoplay OFF";
        }
    }


    private void changeEditorTempo(int dir)
    {
        // Only a lower bound of 10 is applied. A changed tempo affects new playback and new
        // background timings.
        tempo += dir;
        if (tempo < 10)
        {
            tempo = 10;
        }
        editortempotext.text = "tempo: " + tempo.ToString();
    }

    private void changeLineSpacing(bool reposition, int dir)
    {
        // Moves the spacing in steps of 10 px and clamps it to 20..400.
        defaultnotelength += (dir * 10);
        if (defaultnotelength < 20)
        {
            defaultnotelength = 20;
        }
        else if (defaultnotelength > 400)
        {
            defaultnotelength = 400;
        }
        editorspacingtext.text = "spacing: " + defaultnotelength.ToString();

        // When reposition is set, moves all 500 editor beat lines and the notes to the new
        // spacing. It then snaps the timeline to the whole beat currently under the playhead.
        if (reposition)
        {
            for (int i = 0; i < 500; i++)
            {
                RectTransform tempblr = alleditorbeatlines[i];

                if (beatspermeasure == 3)
                {
                    tempblr.anchoredPosition3D = new Vector3(((i + 1) * defaultnotelength) * .75f, 0, 0);
                }
                else
                {
                    tempblr.anchoredPosition3D = new Vector3((i + 1) * defaultnotelength, 0, 0);
                }
                tempblr = null;
            }

            repositionNotes();
            // Converts the holder's x back to beats and floors it. For example, x -660 at spacing
            // 240 gives (-660 - 60) / -240 = 3.
            float newtimelinepos = Mathf.Floor((noteholderr.anchoredPosition3D.x - zeroxpos) / -defaultnotelength);
            editorposition = newtimelinepos;
            LeanTween.moveLocal(noteholder, new Vector3(zeroxpos - (newtimelinepos * defaultnotelength), 0, 0), .15f).setEaseInOutQuad();
        }
    }

    private void changeEditorTime(int dir)
    {
        // Durations in beats, from whole down to a sixteenth. The index wraps at both ends, and
        // increasing it gives shorter steps.
        float[] lengthnumbers = { 1f, .5f, (1 / 3f), .25f, .125f, (1 / 6f), (1 / 12f), (1 / 16f) };
        lengthindex += dir;
        if (lengthindex < 0)
        {
            lengthindex = lengthnumbers.Length - 1;
        }
        else if (lengthindex >= lengthnumbers.Length)
        {
            lengthindex = 0;
        }
        editorlength = lengthnumbers[lengthindex];
        editorlengthtext.text = "dur: " + editorlength.ToString();
    }

    private void moveTimeline(int dir)
    {
        // Steps by the current duration and stops at beat 0. Both holders tween to the same x, so
        // notes and lyrics stay aligned.
        editorposition += (dir * editorlength);
        if (editorposition < 0)
        {
            editorposition = 0;
        }

        LeanTween.moveLocalX(noteholder, zeroxpos - (editorposition * defaultnotelength), .1f).setEaseInOutQuad();
        LeanTween.moveLocalX(lyricsholder, zeroxpos - (editorposition * defaultnotelength), .1f).setEaseInOutQuad();
        editorpostext.text = ("time: " + editorposition.ToString());
    }

    private void tryToDeleteNote()
    {
        // Removes the first note, in start order, whose span includes the current beat, ends
        // included. It removes the same index from all three parallel lists.
        for (int i = 0; i < leveldata.Count; i++)
        {
            float[] tl = leveldata[i];
            if (editorposition >= tl[0] && editorposition <= (tl[0] + tl[1]))
            {
                leveldata.RemoveAt(i);
                Destroy(allnotes[i]);
                allnotes.RemoveAt(i);
                allnotevals.RemoveAt(i);
                return;
            }
        }
    }

    private void tryToDeleteLyric()
    {
        Debug.Log("Looking for lyrics to delete...");
        if ((alllyrics.Count) == 0)
        {
            Debug.Log("- You dumb asshole! there aren't any lyrics to delete!");
        }
        // A lyric is deleted only if its stored beat equals the current beat exactly, so the
        // timeline must be at the same step where the lyric was entered.
        for (int i = 0; i < alllyrics.Count; i++)
        {
            Debug.Log("- Checking lyric #" + i + "...");
            float[] tlp = lyricdata_pos[i];
            if (editorposition == tlp[0])
            {
                Debug.Log("[!] Found a lyric to delete at " + editorposition);
                lyricdata_pos.RemoveAt(i);
                lyricdata_txt.RemoveAt(i);
                Destroy(alllyrics[i]);
                alllyrics.RemoveAt(i);
                return;
            }
        }
    }

    private void tryToDeleteBGThing()
    {
        // Matches on the stored beat (index 2) by exact equality and removes the first match from
        // both parallel lists.
        for (int i = 0; i < bgdata.Count; i++)
        {
            float[] ticonbeat = bgdata[i];
            Debug.Log(editorposition + ", " + ticonbeat[2]);
            if (editorposition == ticonbeat[2])
            {
                bgdata.RemoveAt(i);
                Destroy(bgobjs[i]);
                bgobjs.RemoveAt(i);
                return;
            }
            ticonbeat = null;
        }
    }

    private void buildAllBGNodes()
    {
        // Recreates the marker for every background event at beat times spacing, y 18, labeled
        // with its type number. The markers are parented to lyricsholder, so they scroll with the
        // lyrics.
        foreach (GameObject bgobj in bgobjs)
        {
            Destroy(bgobj);
        }
        bgobjs.Clear();
        for (int i = 0; i < bgdata.Count; i++)
        {
            float[] tbg = bgdata[i];

            int bgtype = (int)tbg[1];
            float newxpos = tbg[2];

            GameObject newbg = Instantiate(singlebg, new Vector3(0, 0, 0), Quaternion.identity, lyricsholder.transform);
            bgobjs.Add(newbg);
            RectTransform incone = newbg.GetComponent<RectTransform>();
            Text newtext = newbg.transform.GetChild(0).GetComponent<Text>();

            newtext.text = bgtype.ToString();
            incone.anchoredPosition3D = new Vector3(newxpos * defaultnotelength, 18, 0);
            newbg = null;
        }
    }

    private void clickBG(int bgbtn)
    {
        // Adds a background event at the current beat. Its trigger time in seconds uses the tempo
        // at the moment of the click, so beat 8 at 120 BPM becomes 4 s.
        float newpos = editorposition;
        Debug.Log("ENTERING BG_ACTION" + bgbtn + " at " + newpos + " beat");
        GameObject newbg = Instantiate(singlebg, new Vector3(0, 0, 0), Quaternion.identity, lyricsholder.transform);
        bgobjs.Add(newbg);
        RectTransform incone = newbg.GetComponent<RectTransform>();
        Text newtext = newbg.transform.GetChild(0).GetComponent<Text>();

        newtext.text = bgbtn.ToString();
        incone.anchoredPosition3D = new Vector3(newpos * defaultnotelength, 18, 0);
        float[] tbg = new float[] { (60f / tempo * newpos), bgbtn, newpos };
        bgdata.Add(tbg);
        Debug.Log("bgdata length = " + bgdata.Count);
        tbg = null;
        newbg = null;
    }


    private void enterLyric(float xpos, float ypos, string word, bool addtoarray)
    {

        Debug.Log("ENTERING " + word + " at " + xpos + " beat, " + ypos + " position");
        // The lyric prefab's child 1 holds the text and child 0 its shadow. Both get the word.
        GameObject newlyric = Instantiate(singlelyric, new Vector3(0, 0, 0), Quaternion.identity, lyricsholder.transform);
        RectTransform lyricr = newlyric.GetComponent<RectTransform>();
        Text incText = newlyric.transform.GetChild(1).GetComponent<Text>();
        Text incTextShadow = newlyric.transform.GetChild(0).GetComponent<Text>();
        incText.text = word;
        incTextShadow.text = word;
        
        // Only the beat sets the marker's position. ypos is stored in the data list but the marker
        // is placed at y 0.
        lyricr.anchoredPosition3D = new Vector3(xpos * defaultnotelength, 0f, 0);
        alllyrics.Add(newlyric);
        if (addtoarray)
        {
            float[] lyricpos = new float[2] { xpos, ypos };
            lyricdata_pos.Add(lyricpos);
            lyricdata_txt.Add(word);
        }
        newlyric = null;
        incText = null;
    }

    private void enterNote()
    {
        // Two presses of N make one note. The first records the start beat and pointer y. The
        // second records the end and builds the note.
        if (enterindex == 0)
        {
            startvals[0] = editorposition;
            startvals[1] = pointerrect.transform.localPosition.y;
            enterindex = 1;
        }
        else
        {
            endvals[0] = editorposition;
            endvals[1] = pointerrect.transform.localPosition.y;

            //don't bother making new note if start is equal or more than end... doesnt make sense
            if (endvals[0] <= startvals[0])
            {
                Debug.Log("note doesn't move forwards");
            }
            else
            {
                // For example, a start at beat 2, y 55 and an end at beat 3, y 27.5 give {2, 1,
                // 55, -27.5, 27.5}.
                float[] fnoteval = { startvals[0], endvals[0] - startvals[0], startvals[1], endvals[1] - startvals[1], endvals[1] };

                bool insertedNote = false;
                // Inserts before the first note with a later start, keeping leveldata ordered. A
                // note sharing a start beat goes after the existing ones.
                for (int i = 0; i < leveldata.Count; i++)
                {
                    if (leveldata[i][0] > startvals[0])
                    {
                        Debug.Log("You inserted a note BEFORE note at index " + i);
                        insertedNote = true;
                        leveldata.Insert(i, fnoteval);
                        break;
                    }
                }
                if (!insertedNote)
                {
                    leveldata.Add(fnoteval);
                }

                Debug.Log("FULL LIST OF STARTING VALUES");
                for (int i = 0; i < leveldata.Count; i++)
                {
                    Debug.Log("-> " + leveldata[i][0]);
                }

                //********create note treated as a POST35 dot***********//
                int noteindex = leveldata.IndexOf(fnoteval);
                GameObject newobj = Instantiate(singlenote, new Vector3(0, 0, 0), Quaternion.identity, noteholder.transform);
                allnotes.Insert(noteindex, newobj);
                RectTransform newr = newobj.GetComponent<RectTransform>();
                GameObject line = newobj.transform.GetChild(1).gameObject;
                RectTransform liner = line.GetComponent<RectTransform>();
                GameObject pshift = newobj.transform.GetChild(2).gameObject;
                LineRenderer[] allpsresized = newobj.GetComponentsInChildren<LineRenderer>();
                newr.anchoredPosition3D = new Vector3(fnoteval[0] * defaultnotelength, fnoteval[2], 0);
                liner.anchoredPosition3D = new Vector3((defaultnotelength * fnoteval[1]) - levelnotesize, fnoteval[3], 0);

                float[] tempevals = {
                    fnoteval[0] * defaultnotelength,
                    ((fnoteval[0] * defaultnotelength) + (defaultnotelength * fnoteval[1])),
                    fnoteval[2],
                    fnoteval[3],
                    fnoteval[4]};
                allnotevals.Insert(noteindex, tempevals);

                float tempPSX = defaultnotelength * fnoteval[1];
                float tempPSY = fnoteval[3];
                // Shapes the slide curve the same way as buildNotes, with point 0 at the note's
                // origin.
                foreach (LineRenderer lr in allpsresized)
                {
                    lr.SetPosition(0, new Vector3(0f, 0, 0));

                    for (int i = 1; i < 10; i++)
                    {

                        lr.SetPosition(i, new Vector3((tempPSX / 9) * i, easeInOutVal(i, 0, tempPSY, 9), 0));
                    }
                }
                pshift = null;
                allpsresized = null;
                newobj = null;
                newr = null;
                enterindex = 0;
            }
        }
    }

    private void pasteNote(float[] notevals)
    {
        // Inserts a copied note at the first index whose start is later, then builds its object
        // and pixel values at the same index. This keeps the three lists parallel.
        float[] fnoteval = notevals;
        int noteindex = leveldata.Count;
        for (int i = 0; i < leveldata.Count; i++)
        {
            if (leveldata[i][0] > fnoteval[0])
            {
                noteindex = i;
                break;
            }
        }
        leveldata.Insert(noteindex, fnoteval);

        //********create note treated as a POST35 dot***********//
        GameObject newobj = Instantiate(singlenote, new Vector3(0, 0, 0), Quaternion.identity, noteholder.transform);
        allnotes.Insert(noteindex, newobj);
        RectTransform newr = newobj.GetComponent<RectTransform>();
        GameObject line = newobj.transform.GetChild(1).gameObject;
        RectTransform liner = line.GetComponent<RectTransform>();
        GameObject pshift = newobj.transform.GetChild(2).gameObject;
        LineRenderer[] allpsresized = newobj.GetComponentsInChildren<LineRenderer>();
        newr.anchoredPosition3D = new Vector3(fnoteval[0] * defaultnotelength, fnoteval[2], 0);
        liner.anchoredPosition3D = new Vector3((defaultnotelength * fnoteval[1]) - levelnotesize, fnoteval[3], 0);

        float[] tempevals = {
                    fnoteval[0] * defaultnotelength,
                    ((fnoteval[0] * defaultnotelength) + (defaultnotelength * fnoteval[1])),
                    fnoteval[2],
                    fnoteval[3],
                    fnoteval[4]};
        allnotevals.Insert(noteindex, tempevals);

        float tempPSX = defaultnotelength * fnoteval[1];
        float tempPSY = fnoteval[3];
        foreach (LineRenderer lr in allpsresized)
        {
            lr.SetPosition(0, new Vector3(0f, 0, 0));

            for (int i = 1; i < 10; i++)
            {
                lr.SetPosition(i, new Vector3((tempPSX / 9) * i, easeInOutVal(i, 0, tempPSY, 9), 0));
            }
        }

        pshift = null;
        allpsresized = null;
        newobj = null;
        newr = null;
        // Also resets a half-entered note, so a pending N start point is discarded.
        enterindex = 0;
    }

    private void playFromPlayhead()
    {
        if (!playingineditor)
        {
            // finalpos is how far the holder has scrolled past the playhead. The search walks
            // backward to find the last note starting at or before it, falling back to note 0.
            float finalpos = Mathf.Abs(noteholderr.anchoredPosition3D.x - zeroxpos);
            bool foundnote = false;
            for (int i = (allnotevals.Count - 1); i > -1; i--)
            {
                Debug.Log("" + finalpos + "," + allnotevals[i][0]);
                if (finalpos >= allnotevals[i][0])
                {
                    Debug.Log("editor starts on note: " + i);
                    currentnoteindex = i;
                    grabNoteRefs(0);
                    foundnote = true;
                    break;
                }
            }
            if (!foundnote)
            {
                Debug.Log("editor starts on note: " + 0);
                currentnoteindex = 0;
                grabNoteRefs(0);
            }

            // Converts the scroll distance into a track time. For example, holder x -900 at 120
            // BPM and spacing 240 (480 px/s) gives 960 / 480 = 2 s.
            trackmovemult = ((tempo / 60) * defaultnotelength);
            float songstarttime = ((noteholderr.anchoredPosition3D.x - zeroxpos) / -trackmovemult);
            musictrack.time = songstarttime;
            musictrack.Play();
            playingineditor = true;
        }
        else if (playingineditor)
        {
            // Stopping snaps the timeline to the whole beat under the playhead, stops and rewinds
            // the track, and tweens the note holder to that beat.
            float newtimelinepos = Mathf.Floor((noteholderr.anchoredPosition3D.x - zeroxpos) / -defaultnotelength);
            editorposition = newtimelinepos;
            editorpostext.text = ("time: " + editorposition.ToString());
            playingineditor = false;
            musictrack.Stop();
            musictrack.time = 0;
            LeanTween.moveLocal(noteholder, new Vector3(zeroxpos - (newtimelinepos * defaultnotelength), 0, 0), .15f).setEaseInOutQuad();
        }
    }

    private SavedLevel CreateSaveGameObject()
    {
        // The save object holds references to the live lists, so it captures whatever they contain
        // at serialization time.
        SavedLevel save = new SavedLevel();
        save.lyricspos = lyricdata_pos;
        save.lyricstxt = lyricdata_txt;
        save.bgdata = bgdata;

        save.savedleveldata = leveldata;
        save.tempo = tempo;
        save.savednotespacing = defaultnotelength;
        return save;
    }

    private void animatePlayerDot()
    {
        // Cycles through four pointer colors, one step per quarter-beat tick from Update.
        pointercolorindex++;
        if (pointercolorindex > 3)
        {
            pointercolorindex = 0;
        }

        if (pointercolorindex == 0)
        {
            pointerimg.color = new Color32(255, 54, 92, 255);
        }
        if (pointercolorindex == 1)
        {
            pointerimg.color = new Color32(35, 194, 201, 255);
        }
        if (pointercolorindex == 2)
        {
            pointerimg.color = new Color32(255, 255, 0, 255);
        }
        if (pointercolorindex == 3)
        {
            pointerimg.color = new Color32(255, 171, 0, 255);
        }
    }

    private void tryToSaveLevel()
    {
        // An empty name is refused. Otherwise the text is used as typed for the file name, and
        // File.Create replaces any existing file with that name.
        if (levelnamefield.text == "")
        {
            Debug.Log("No level name entered");
            return;
        }
        SavedLevel sl = CreateSaveGameObject();
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/" + (levelnamefield.text) + ".tmb");
        Debug.Log(Application.persistentDataPath);
        bf.Serialize(file, sl);
        file.Close();

        Debug.Log("Level Saved at:");
        Debug.Log(Application.persistentDataPath + "/" + (levelnamefield.text) + ".tmb");
    }

    private void tryToLoadLevel(string filename)
    {
        string finalstr;

        // "EDITOR" means the name comes from the text field. Any other value is a track ref naming
        // a file in persistentDataPath.
        if (filename == "EDITOR")
        {
            finalstr = Application.persistentDataPath + "/" + (levelnamefield.text) + ".tmb";
        }
        else
        {
            finalstr = Application.persistentDataPath + "/" + filename + ".tmb";
        }

        Debug.Log(finalstr);
        if (File.Exists(finalstr))
        {
            Debug.Log("found level");
            BinaryFormatter bf = new BinaryFormatter();
            // Gives SaveFileBinder the three types a saved level contains before deserializing.
            bf.Binder = new SaveFileBinder(typeof(SavedLevel), typeof(List<float[]>), typeof(List<string>));
            FileStream file = File.Open(finalstr, FileMode.Open);
            SavedLevel sl = (SavedLevel)bf.Deserialize(file);
            file.Close();
            file = null;
            bgdata.Clear();

            // The loaded lists replace the current ones, and the saved tempo and spacing take
            // effect. Background markers are built only in the editor, since play mode fires
            // events from bgdata directly.
            bgdata = sl.bgdata;
            leveldata.Clear();
            leveldata = sl.savedleveldata;
            lyricdata_pos = sl.lyricspos;
            lyricdata_txt = sl.lyricstxt;
            tempo = sl.tempo;
            defaultnotelength = sl.savednotespacing;

            if (leveleditor)
            {
                buildAllBGNodes();
            }
            buildNotes();
            buildAllLyrics();
            // Re-aligns both holders with editorposition at the loaded spacing.
            moveTimeline(0);
            Debug.Log("Game Loaded");
        }
        else
        {
            // A missing file is only logged. The level lists stay as they were.
            Debug.Log("No file exists at that filename!");
        }
    }

    private void animateBackground()
    {
        // Called every second pulse tick from Update.
        bgcontroller.tickbg();
    }

    //THIS IS THE UPDATE LOOP!!!
    void Update()
    {
        // Runs every frame in all modes: popup timer, health bar, editor input, scrolling,
        // scoring, pointer input, sound and breath, in that order.
        if (multtexthide > -1)
        {
            multtexthide += 1f * Time.deltaTime;
            if (multtexthide > 1.5f)
            {
                multtexthide = -1;
                hideMultText();
            }
        }


        // The fill eases toward -4.48 + health fraction × 3.88 at 4.5 times the remaining gap per
        // second. At 50% health the target is -2.54.
        float hbarwidth = 3.88f;
        float hbarstart = -4.48f;
        float percentHealth = currenthealth / 100;
        float curhx = healthfill.transform.localPosition.x;
        float newhx = ((hbarstart + (percentHealth * hbarwidth)) - curhx) * 4.5f * Time.deltaTime;
        // Scrolls the fill's y upward at 13.5 units per second, wrapping back to -2 past 3.08.
        healthposy += 13.5f * Time.deltaTime;
        if (healthposy > 3.08f)
        {
            healthposy = -2;
        }
        healthfill.transform.localPosition = new Vector3(curhx + newhx, healthposy, 0);

        if (currenthealth <= 0.01f)
        {
            healthzerotimer += Time.deltaTime;
            // Game over needs 5 seconds at zero health while notes remain. quitting ensures it
            // fires only once.
            if (healthzerotimer > 5f && !quitting && currentnoteindex <= (allnotevals.Count - 1))
            {
                Debug.Log("GAME OVER!!!");
                quitting = true;
                closeCurtains();
                failpopup.doFailAnimation();
            }
        }
        else if (healthzerotimer > 0f && currenthealth > 0.01f)
        {
            healthzerotimer = 0f;
        }

        //EDITOR SHIT
        if (leveleditor)
        {
            // Return toggles editor playback, except while a lyric is being typed, when Return
            // commits the lyric instead.
            if ((Input.GetKeyDown(KeyCode.Return)) && !enteringlyrics)
            {
                playFromPlayhead();
            }

            // Editing keys work only when playback is stopped, the name field is unfocused and no
            // lyric is being typed. Ctrl changes the step size, Shift changes tempo or spacing,
            // and the plain arrows move the cursor or timeline.
            if (!playingineditor && !levelnamefield.isFocused && !enteringlyrics)
            {
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                    {
                        changeEditorTime(1);
                    }
                    else if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        changeEditorTempo(-1);
                    }
                    else
                    {
                        moveCursor(1);
                    }
                }
                else if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                    {
                        changeEditorTime(-1);
                    }
                    else if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        changeEditorTempo(1);
                    }
                    else
                    {
                        moveCursor(-1);
                    }
                }
                else if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        changeLineSpacing(true, -1);
                    }
                    else
                    {
                        moveTimeline(-1);
                    }
                }
                else if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        changeLineSpacing(true, 1);
                    }
                    else
                    {
                        moveTimeline(1);
                    }
                }
                else if (Input.GetKeyDown(KeyCode.N))
                {
                    enterNote();
                }
                else if (Input.GetKeyDown(KeyCode.M))
                {
                    // M snaps the timeline to the whole beat under the playhead.
                    float newtimelinepos = Mathf.Floor((noteholderr.anchoredPosition3D.x - zeroxpos) / -defaultnotelength);
                    editorposition = newtimelinepos;
                    LeanTween.moveLocal(noteholder, new Vector3(zeroxpos - (newtimelinepos * defaultnotelength), 0, 0), .15f).setEaseInOutQuad();
                }
                else if (Input.GetKeyDown(KeyCode.X))
                {
                    tryToDeleteNote();
                }
                else if (Input.GetKeyDown(KeyCode.Z))
                {
                    tryToDeleteLyric();
                }
                else if (Input.GetKeyDown(KeyCode.H))
                {
                    // H marks the copy range start and J marks its end, both in beats.
                    editorcopySTART = editorposition;
                }
                else if (Input.GetKeyDown(KeyCode.J))
                {
                    editorcopyEND = editorposition;
                }
                else if (Input.GetKeyDown(KeyCode.K))
                {
                    // K copies every note whose start lies in the inclusive range and shifts it by
                    // the paste beat minus the range start. With range 4–8 and paste 12, a note at
                    // 5 lands at 13. All copies are collected before any paste, so pasted notes
                    // are never copied again.
                    editorcopyPASTE = editorposition;
                    float movediff = editorcopyPASTE - editorcopySTART;
                    List<float[]> tempnotes = new List<float[]>();
                    for (int i = 0; i < leveldata.Count; i++)
                    {
                        float tpos = leveldata[i][0];
                        if (tpos >= editorcopySTART && tpos <= editorcopyEND)
                        {
                            float[] fnoteval = {
                                leveldata[i][0], 
                                leveldata[i][1], 
                                leveldata[i][2], 
                                leveldata[i][3], 
                                leveldata[i][4]};
                            tempnotes.Add(fnoteval);
                        }
                    }
                    Debug.Log(tempnotes.Count + " notes.");
                    for (int i = 0; i < tempnotes.Count; i++)
                    {
                        float[] ttfloat = tempnotes[i];
                        ttfloat[0] += movediff;
                        pasteNote(ttfloat);
                        ttfloat = null;
                    }
                    tempnotes = null;
                }
                else if (Input.GetKeyDown(KeyCode.L))
                {
                    Debug.Log("ENTERING LYRIC!!");
                    // Typing starts on the next frame. Because of the else-if, this frame's keys
                    // are not read as text.
                    enteringlyrics = true;
                }
            }
            else if (!playingineditor && !levelnamefield.isFocused && enteringlyrics)
            {
                string tempstr = "";
                // Checks every KeyCode each frame. Single-character key names, which are the
                // letter keys, are added lowercase unless Shift is held. Space and Quote add a
                // space and an apostrophe.
                foreach (KeyCode kcode in System.Enum.GetValues(typeof(KeyCode)))
                {
                    if (Input.GetKeyDown(kcode))
                    {
                        tempstr = kcode.ToString();
                        if (tempstr == "Backspace")
                        {
                            if (editorlyrictxt.Length != 0)
                            {
                                editorlyrictxt = editorlyrictxt.Substring(0, editorlyrictxt.Length - 1);
                            }
                        }
                        else if (tempstr == "Return")
                        {
                            if (editorlyrictxt == "")
                            {
                                Debug.Log("Press L and type a lyric first");
                            }
                            else
                            {
                                // Commits the lyric at the current beat and pointer y, then clears
                                // the text and ends typing.
                                float intpos = editorposition;
                                float lyricypos = pointerrect.transform.localPosition.y;
                                enterLyric(intpos, lyricypos, editorlyrictxt, true);
                                editorlyrictxt = "";
                                enteringlyrics = false;
                            }
                        }
                        else if (tempstr == "Space" || tempstr == "space")
                        {
                            editorlyrictxt += " ";
                            Debug.Log(editorlyrictxt);
                        }
                        else if (tempstr == "Quote" || tempstr == "quote")
                        {
                            editorlyrictxt += "\'";
                            Debug.Log(editorlyrictxt);
                        }
                        else if (tempstr.Length == 1)
                        {
                            if (!(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
                            {
                                editorlyrictxt += tempstr.ToLower();
                            }
                            else
                            {
                                editorlyrictxt += tempstr;
                            }
                            Debug.Log(editorlyrictxt);
                        }

                    }
                }
            }
        }

        // Runs during normal play and during editor playback, but not in freeplay or a stopped
        // editor.
        if (!leveleditor && !freeplay || playingineditor)
        {

            float songtime = (musictrack.time - noteoffset);

            // When the track passes the next tick time, the next one becomes interval × tick
            // count. This avoids drift from adding intervals frame by frame. Each tick pulses the
            // playhead glow and health mask.
            if (musictrack.time > tempotimer)
            {
                beatnum++;
                timesigcount++;

                if (beatspermeasure != 3)
                {
                    tempotimer = (60f / (tempo * 2f)) * beatnum;
                }
                else
                {
                    tempotimer = ((60f / tempo) * .75f) * beatnum;
                }

                if (timesigcount > timesig)
                {
                    timesigcount = 1;
                    animateBackground();
                }
                leftboundsglow.transform.localScale = new Vector3(2f, 1f, 1f);
                LeanTween.scaleX(leftboundsglow, .001f, .35f).setEaseOutQuart();
                healthmask.transform.localScale = new Vector3(.6f, .6f, 1f);
                LeanTween.scale(healthmask, new Vector3(.75f, .75f, 1f), .15f).setEaseOutQuart();
                if (breathscale == 1)
                {
                    breathscale = .75f;
                }
                else
                {
                    breathscale = 1f;
                }
            }
            // Quarter-beat ticks only change the pointer color.
            if (musictrack.time > tempotimerdot)
            {
                beatnumdot++;
                tempotimerdot = (60f / (tempo * 4f)) * beatnumdot;

                animatePlayerDot();
            }

            // The holder x is zeroxpos minus song time × speed. At 2 s and 160 px/s it is -260.
            noteholderr.anchoredPosition3D = new Vector3(zeroxpos + (songtime * -trackmovemult), 0, 0);
            lyricsholderr.anchoredPosition3D = new Vector3(zeroxpos + (songtime * -trackmovemult), 0, 0);

            //if we are close to the left edge of the screen, we move the beatline, and reset it to the end.
            //when first entering the scene load, we would instantiate the beatline at its chosen location.
            //as we move across the screen, that beatline passes the left edge and then we just move it to the maximum position at the right + defaultnotelength
            if (!leveleditor)
            {
                // When the oldest beat line passes the playhead, it jumps one beat past the
                // rightmost line. The index walks the six lines in order because they were created
                // left to right.
                if ((noteholderr.anchoredPosition3D.x + allbeatlines[beatlineindex].anchoredPosition3D.x) - zeroxpos < 0)
                {
                    if (beatspermeasure != 3)
                    {
                        maxbeatlinex += defaultnotelength;
                    }
                    else
                    {
                        maxbeatlinex += (defaultnotelength * .75f);
                    }

                    allbeatlines[beatlineindex].anchoredPosition3D = new Vector3(maxbeatlinex, 0, 0);
                    beatlineindex++;
                    if (beatlineindex > (numbeatlines - 1))
                    {
                        beatlineindex = 0;
                    }
                }

                // Fires at most one background event per frame, in list order, once song time
                // passes its stored seconds.
                if (bgindex < bgdata.Count)
                {
                    if (songtime > bgdata[bgindex][0])
                    {
                        Debug.Log("WAH!");
                        bgcontroller.bgMove((int)bgdata[bgindex][1]);
                        bgindex++;
                    }
                }
            }
        }//ending shizzle

        if (!freeplay)
        {
            // The shown score catches up in steps of 47 about every 0.01 s, at most once per
            // frame.
            scorecounter += Time.deltaTime;
            if (scorecounter > .01f)
            {
                scorecounter = 0;
                tallyScore();
            }
        }

        //for playing the level
        if (!leveleditor)
        {

            // Scroll distance past the playhead in pixels. While the holder is still right of the
            // playhead it is -1, so no note can start.
            float currentpospos = noteholderr.anchoredPosition3D.x - zeroxpos;
            if (currentpospos > 0)
            {
                currentpospos = -1;
            }
            else
            {
                currentpospos = Mathf.Abs(currentpospos);
            }

            // A note becomes active when the distance passes its start x. When it passes the end
            // x, the next note is revealed, the samples are scored and the next note's values
            // loaded. After the last note, finishSong runs.
            if (currentpospos > currentnotestart && !noteactive)
            {
                noteactive = true;
            }
            else if (currentpospos > currentnoteend && noteactive)
            {
                activateNextNote(currentnoteindex);
                noteactive = false;
                if (!freeplay)
                {
                    getScoreAverage();
                    grabNoteRefs(1); //increment by 1 ofc
                    if (currentnoteindex > (allnotevals.Count - 1) && !quitting)
                    {
                        finishSong();
                    }
                }
            }

            if (noteactive && !freeplay)
            {
                // The first line gives the fraction of the note elapsed. For example, start 300,
                // end 360 and distance 330 give 0.5, so the target y is the start y plus half the
                // shift.
                float currentpshift = (currentnoteend - currentpospos) / (currentnoteend - currentnotestart);
                currentpshift = Mathf.Abs(1 - currentpshift);

                float newYpos = easeInOutVal(currentpshift, 0f, currentnotepshift, 1f);

                float tdiffp = pointerrect.anchoredPosition.y - (currentnotestarty + newYpos);
                // A pointer 10 px off the target scores 90. Past 100 px the sample goes negative,
                // and frames with no sound count 0.
                float scorepercent = 100 - Mathf.Abs(tdiffp);
                //if the player isn't even touching the slider, we wanna just say their percentage=0
                if (!noteplaying)
                {
                    scorepercent = 0;
                }
                if (scoresampleindex == scoresamples.Length)
                {
                    Array.Resize(ref scoresamples, scoresamples.Length * 2);
                }
                scoresamples[scoresampleindex] = scorepercent;
                scoresampleindex++;
            }
        }

        // In editor playback with autoplay, notes start and stop on their own and the pointer
        // follows each curve exactly.
        if (autoplay)
        {
            if (playingineditor)
            {
                float currentpospos = noteholderr.anchoredPosition3D.x - zeroxpos;
                if (currentpospos > 0)
                {
                    currentpospos = -1;
                }
                else
                {
                    currentpospos = Mathf.Abs(currentpospos);
                }

                if (currentpospos > currentnotestart && !noteactive)
                {
                    noteactive = true;
                    noteplaying = true;

                    setPuppetShake(true);
                    playNote();
                    Debug.Log("note " + currentnoteindex + " START");
                }
                else if (currentpospos > currentnoteend && noteactive)
                {
                    noteactive = false;
                    noteplaying = false;
                    setPuppetShake(false);
                    stopNote();
                    Debug.Log("note " + currentnoteindex + " END");
                    grabNoteRefs(1);
                }

                if (noteactive)
                {
                    float currentpshift = (currentnoteend - currentpospos) / (currentnoteend - currentnotestart);
                    currentpshift = Mathf.Abs(1 - currentpshift);

                    float newYpos = easeInOutVal(currentpshift, 0f, currentnotepshift, 1f);
                    pointerrect.anchoredPosition3D = new Vector3(zeroxpos - (dotsize * .5f), currentnotestarty + newYpos, 0);
                }
            }
        }

        if (!leveleditor || playingineditor)
        {
            if (!controllermode && !autoplay)
            {
                // The mouse height fraction is clamped to 0..1, centered, then scaled by 1.35. The
                // puppet gets twice that value.
                float mouseytemp = Input.mousePosition.y / Screen.height;
                if (mouseytemp < 0f)
                {
                    mouseytemp = 0f;
                }
                else if (mouseytemp > 1f)
                {
                    mouseytemp = 1f;
                }
                mouseytemp -= .5f;
                mouseytemp *= mousemult;


                if (!paused)
                {
                    if (puppetnum < 8)
                    {
                        puppet_humanc.doPuppetControl((mouseytemp * 2.0f));
                    }

                    if (puppetnum == 8)
                    {
                        p3dc_r.doPuppetControl((mouseytemp * 2.0f));
                    }
                    else if (puppetnum == 9 || puppetnum == 10)
                    {
                        p3dc_t.doPuppetControl((mouseytemp * 2.0f));
                    }
                }


                // The pointer target is clamped to ±180, and the pointer moves 35 × deltaTime of
                // the remaining gap each frame.
                Vector3 pointerycalc = new Vector3(zeroxpos - (dotsize * .5f), mouseytemp * vsensitivity, 0);
                if (pointerycalc.y > vbounds + outerbuffer)
                {
                    pointerycalc.y = vbounds + outerbuffer;
                }
                else if (pointerycalc.y < -vbounds - outerbuffer)
                {
                    pointerycalc.y = -vbounds - outerbuffer;
                }

                Vector3 currentpos = pointer.transform.localPosition;
                Vector3 movexpos = (pointerycalc - currentpos) * movesmoothing * Time.deltaTime;
                pointer.transform.localPosition = currentpos + movexpos;
            }
            else if (controllermode)
            {
                // Averages the two sticks and scales by -vbounds/2. Both sticks fully up (+1) give
                // -165. The pointer is set directly, without smoothing.
                float yLeft = Input.GetAxis("GamepadLY");
                float yRight = Input.GetAxis("GamepadRY");
                float yaxistemp = (vbounds * (-.5f * (yLeft + yRight)));
                Vector3 pointerycalc = new Vector3(zeroxpos - (dotsize * .5f), yaxistemp, 0);
                pointer.transform.localPosition = pointerycalc;
            }
        }

        if (!controllermode)
        {
            // Clicks in the top 5% of the screen do not start a note. A note can't start while out
            // of breath.
            float cmouse = Input.mousePosition.y / Screen.height;
            if (Input.GetMouseButton(0) && !noteplaying && cmouse < .95f && !outofbreath)
            {
                noteplaying = true;
                setPuppetShake(true);
                playNote();
            }
            else if (!Input.GetMouseButton(0) && noteplaying && !autoplay)
            {
                noteplaying = false;
                setPuppetShake(false);
                stopNote();
            }
        }
        else if (controllermode)
        {
            // The trigger starts a note past half travel. Unlike the mouse path, it does not shake
            // the puppet.
            float rTrigger = Input.GetAxis("GamepadRT");
            if (rTrigger > .5f && !noteplaying && !outofbreath)
            {
                noteplaying = true;

                playNote();
            }
            else if (rTrigger <= .5f && noteplaying)
            {
                noteplaying = false;

                stopNote();
            }
        }


        if (noteplaying)
        {
            // The bend grows slightly faster than linearly with distance: distance × (1 +
            // distance² × 0.0000069).
            float posdist = (notestartpos - pointer.transform.localPosition.y);
            float finalpsdist = Mathf.Pow(posdist, 2) * .0000069f;

            float psdist = (notestartpos - pointer.transform.localPosition.y) * (1 + finalpsdist);
            float psdist2 = (note2startpos - pointer.transform.localPosition.y) * (1 + finalpsdist);

            // The second source becomes audible only once the pointer passes its line, on the side
            // recorded in othernotepos. Otherwise the nearest line's sound plays.
            if (othernotepos == -1)
            {
                if (psdist2 > 0)
                {
                    currentnotesound.volume = 0;
                    othernotesound.volume = 1;
                }
                else
                {
                    currentnotesound.volume = 1;
                    othernotesound.volume = 0;
                }
            }
            else if (othernotepos == 1)
            {
                if (psdist2 < 0)
                {
                    currentnotesound.volume = 0;
                    othernotesound.volume = 1;
                }
                else
                {
                    currentnotesound.volume = 1;
                    othernotesound.volume = 0;
                }
            }

            // Bending downward (positive distance) is softened. For example, 20 px below the line
            // gives 20.055, then (31 - 4.81) × 0.5 ≈ 13.09, and a pitch of about 0.933. Upward
            // distances are left unscaled, so 20 px above gives about 1.102.
            if (psdist > 0)
            {
                psdist = ((notestartpos - pointer.transform.localPosition.y) * 1.55f) - (psdist * .24f);
                psdist *= .5f;

            }
            if (psdist2 > 0)
            {
                psdist2 = ((note2startpos - pointer.transform.localPosition.y) * 1.55f) - (psdist2 * .24f);
                psdist2 *= .5f;

            }

            currentnotesound.pitch = (1 - (psdist * pitchamount));
            othernotesound.pitch = (1 - (psdist2 * pitchamount));

            // Only the nearest line's source is clamped, to 0.5..2.15.
            if (currentnotesound.pitch > 2.15f)
            {
                currentnotesound.pitch = 2.15f;
            }
            else if (currentnotesound.pitch < .5f)
            {
                currentnotesound.pitch = .5f;
            }

        }


        if (noteplaying)
        {
            if (breathcounter < 1f)
            {
                // Holding a note fills the breath in 5 s. Reaching 1 forces the note off and sets
                // outofbreath.
                breathcounter += (Time.deltaTime * .2f);
                if (breathcounter > 1f)
                {
                    breathcounter = 1f;
                    Debug.Log("OUT OF BREATH");
                    outofbreath = true;
                    noteplaying = false;
                    setPuppetShake(false);
                    stopNote();
                }
            }
        }
        else
        {
            if (breathcounter > 0f)
            {
                // Normal recovery drains at 8 per second. After running out it drains at 0.25 per
                // second, so a full meter takes 4 s before outofbreath clears.
                if (!outofbreath)
                {
                    breathcounter -= (Time.deltaTime * 8f);
                }
                else if (outofbreath)
                {
                    breathcounter -= (Time.deltaTime * .25f);
                }

                if (breathcounter < 0f)
                {
                    breathcounter = 0f;
                    if (outofbreath)
                    {
                        outofbreath = false;
                        Debug.Log("breath back");
                    }
                }
            }
        }

        // The breath bars slide left as the meter fills: x = 37 - 72 × breath, so half breath
        // gives x 1. Their y drift is a per-frame step, and each bar wraps at its limit.
        float newbreathx = 37f - (72f * breathcounter);
        float newbreathtopx = topbreathr.anchoredPosition3D.y;
        newbreathtopx -= (breathcounter * 6f);
        if (newbreathtopx < -134.5f)
        {
            newbreathtopx = -80;
        }
        float newbreathbottomx = bottombreathr.anchoredPosition3D.y;
        newbreathbottomx += (breathcounter * 6f);
        if (newbreathbottomx > 11.5f)
        {
            newbreathbottomx = -43;
        }

        topbreathr.anchoredPosition3D = new Vector3(newbreathx, newbreathtopx, 0);
        bottombreathr.anchoredPosition3D = new Vector3(newbreathx, newbreathbottomx, 0);
    }

    private void setPuppetShake(bool shake)
    {
        // For human puppets, also refreshes the face texture so it matches the new shaking state.
        if (puppetnum < 8)
        {
            puppet_humanc.shaking = shake;
            puppet_humanc.applyFaceTex();
        }
        else if (puppetnum == 8)
        {
            p3dc_r.shaking = shake;
        }
        else if (puppetnum == 9 || puppetnum == 10)
        {
            p3dc_t.shaking = shake;
        }
    }

    public void unloadBundles()
    {
        // Frees assets no longer referenced. This is public so other objects can call it.
        Resources.UnloadUnusedAssets();
    }

    public void pauseMenu(int menustate)
    {
        // 1 pauses, 0 resumes, 2 quits and 3 retries. Freeplay has no track, so music is left
        // alone there.
        Debug.Log("doing menu: " + menustate);
        if (menustate == 1)
        {

            if (!freeplay)
            {
                musictrack.Pause();
            }
            paused = true;
            pausecanvas.SetActive(true);
        }
        else if (menustate == 0)
        {
            if (!freeplay)
            {
                musictrack.Play();
            }
            paused = false;
            pausecanvas.SetActive(false);
        }
        else if (menustate == 2)
        {
            quitting = true;
            closeCurtains();
        }
        else if (menustate == 3)
        {
            quitting = true;
            retrying = true;
            closeCurtains();
        }

    }

    private void activateNextNote(int noteindex)
    {
        // Keeps a moving window of visible notes: hides the note before the one just finished and
        // reveals one more ahead.
        if (noteindex > 0)
        {
            allnotes[noteindex - 1].SetActive(false); //deactivate the previous note.. we dont need it for a while.
        }

        if (beatstoshow < (allnotes.Count - 1))
        {
            beatstoshow += 1;
            allnotes[beatstoshow].SetActive(true);
        }
    }

    private void playNote()
    {
        // Finds the pitch line nearest the pointer. Ties keep the lower index.
        float temppos = 9999;
        int closestindex = 0;

        //calculate the closest notepos Y and record that index
        for (int i = 0; i < 15; i++)
        {
            float ctemppos = Mathf.Abs(notelinepos[i] - pointer.transform.localPosition.y);
            if (ctemppos < temppos)
            {
                temppos = ctemppos;
                closestindex = i;
            }
        }

        Debug.Log("closest index: " + closestindex);

        //calculate the index for the 2nd note we will mess with according to
        //the closest index magic number
        int otherindex = closestindex - 7;
        if (closestindex < 7)
        {
            otherindex = closestindex + 7;
        }
        else if (closestindex == 7)
        {
            otherindex = 0;
        }

        Debug.Log("other note index: " + otherindex);

        // Both start as the lowest sound and are replaced by the source matching each index.
        AudioSource as1 = audiorefs.c1;
        AudioSource as2 = audiorefs.c1;

        //set the closest note
        if (closestindex == 0)
        {
            as1 = audiorefs.c3;
        }
        else if (closestindex == 1)
        {
            as1 = audiorefs.b2;
        }
        else if (closestindex == 2)
        {
            as1 = audiorefs.a2;
        }
        else if (closestindex == 3)
        {
            as1 = audiorefs.g2;
        }
        else if (closestindex == 4)
        {
            as1 = audiorefs.f2;
        }
        else if (closestindex == 5)
        {
            as1 = audiorefs.e2;
        }
        else if (closestindex == 6)
        {
            as1 = audiorefs.d2;
        }
        else if (closestindex == 7)
        {
            as1 = audiorefs.c2;
        }
        else if (closestindex == 8)
        {
            as1 = audiorefs.b1;
        }
        else if (closestindex == 9)
        {
            as1 = audiorefs.a1;
        }
        else if (closestindex == 10)
        {
            as1 = audiorefs.g1;
        }
        else if (closestindex == 11)
        {
            as1 = audiorefs.f1;
        }
        else if (closestindex == 12)
        {
            as1 = audiorefs.e1;
        }
        else if (closestindex == 13)
        {
            as1 = audiorefs.d1;
        }
        else if (closestindex == 14)
        {
            as1 = audiorefs.c1;
        }

        if (otherindex == 0)
        {
            as2 = audiorefs.c3;
        }
        else if (otherindex == 1)
        {
            as2 = audiorefs.b2;
        }
        else if (otherindex == 2)
        {
            as2 = audiorefs.a2;
        }
        else if (otherindex == 3)
        {
            as2 = audiorefs.g2;
        }
        else if (otherindex == 4)
        {
            as2 = audiorefs.f2;
        }
        else if (otherindex == 5)
        {
            as2 = audiorefs.e2;
        }
        else if (otherindex == 6)
        {
            as2 = audiorefs.d2;
        }
        else if (otherindex == 7)
        {
            as2 = audiorefs.c2;
        }
        else if (otherindex == 8)
        {
            as2 = audiorefs.b1;
        }
        else if (otherindex == 9)
        {
            as2 = audiorefs.a1;
        }
        else if (otherindex == 10)
        {
            as2 = audiorefs.g1;
        }
        else if (otherindex == 11)
        {
            as2 = audiorefs.f1;
        }
        else if (otherindex == 12)
        {
            as2 = audiorefs.e1;
        }
        else if (otherindex == 13)
        {
            as2 = audiorefs.d1;
        }
        else if (otherindex == 14)
        {
            as2 = audiorefs.c1;
        }

        currentnotesound = as1;
        othernotesound = as2;

        // Both sources start together, but only the nearest one is audible until Update
        // crossfades.
        as1.volume = 1;
        as2.volume = 0;


        // A higher index is lower on screen, so othernotepos -1 means the second line is below the
        // pointer's nearest line.
        if (otherindex > closestindex)
        {
            othernotepos = -1;
        }
        else if (otherindex < closestindex)
        {
            othernotepos = 1;
        }
        else
        {
            othernotepos = 0;
        }

        notestartpos = notelinepos[closestindex];
        note2startpos = notelinepos[otherindex];

        as1.Play();
        as2.Play();
    }

    private void stopNote()
    {
        // Requires playNote to have run, since that is where both sources are assigned.
        currentnotesound.Stop();
        othernotesound.Stop();
    }

    public void clickBG1()
    {
        // UI button hooks. Each adds a background event of its type number at the current beat.
        clickBG(1);
    }
    public void clickBG2()
    {
        clickBG(2);
    }
    public void clickBG3()
    {
        clickBG(3);
    }
    public void clickBG4()
    {
        clickBG(4);
    }
    public void clickBG5()
    {
        clickBG(5);
    }
    public void clickBG6()
    {
        clickBG(6);
    }
    public void clickBG7()
    {
        clickBG(7);
    }
    public void clickBG8()
    {
        clickBG(8);
    }
    public void clickBG9()
    {
        clickBG(9);
    }
    public void clickBG10()
    {
        clickBG(10);
    }
    public void clickBG11()
    {
        clickBG(11);
    }
    public void clickBG12()
    {
        clickBG(12);
    }
    public void clickBGX()
    {
        // Removes the background event at the current beat.
        tryToDeleteBGThing();
    }

    private void addLevelData(string levelname)
    {
        // Appends a fixed note list for one level name. Any other name adds nothing.
        Debug.Log("level " + levelname);

        if (levelname == "coffeemaker") //begin coffeemaker
        {
            aNote(1f, .25f, "C2", "D2");
            aNote(1.25f, .25f, "D2", "C2");
            aNote(1.50f, .25f, "C2", "D2");

            aNote(4f, .25f, "C2", "D2");
            aNote(4.5f, .25f, "E2", "F2");
            aNote(5f, .25f, "G2", "G2");
            aNote(5.5f, .25f, "C3", "C3");

            aNote(6f, .35f, "A2", "A2");
            aNote(6.5f, .35f, "C3", "C3");
            aNote(7f, .50f, "G2", "G2");

            aNote(8f, .25f, "F2", "F2");
            aNote(8.5f, .25f, "F2", "G2");
            aNote(9f, .25f, "E2", "E2");
            aNote(9.5f, .25f, "E2", "E2");

            aNote(10f, .25f, "D2", "D2");
            aNote(10.5f, .25f, "D2", "E2");
            aNote(11f, .5f, "C2", "C2");


            aNote(12f, .25f, "C2", "D2");
            aNote(12.5f, .25f, "E2", "F2");
            aNote(13f, .25f, "G2", "G2");
            aNote(13.5f, .25f, "C3", "C3");

            aNote(14f, .35f, "A2", "A2");
            aNote(14.5f, .35f, "C3", "C3");
            aNote(15f, .5f, "G2", "G2");

            aNote(16f, .35f, "C3", "C3");
        }
    }

    private void aNote(float pos, float duration, string startnote, string endnote)
    {
        // Builds a note in leveldata's five-value layout from note names. For example, aNote(1,
        // .25, "C2", "D2") gives {1, .25, 0, 27.5, 27.5}.
        float temppos1 = returnYPos(startnote);
        float temppos2 = returnYPos(endnote);
        float calcyshift = temppos2 - temppos1;
        float[] songnoteval = new float[5] { pos, duration, temppos1, calcyshift, temppos2 };
        leveldata.Add(songnoteval);
    }

    private float returnYPos(string notename)
    {
        // Matching ignores case. An unknown name keeps index 0 and returns the top line's y.
        notename = notename.ToUpper();
        int yindex = 0;
        if (notename == "C3")
        {
            yindex = 0;
        }
        else if (notename == "B2")
        {
            yindex = 1;
        }
        else if (notename == "A2")
        {
            yindex = 2;
        }
        else if (notename == "G2")
        {
            yindex = 3;
        }
        else if (notename == "F2")
        {
            yindex = 4;
        }
        else if (notename == "E2")
        {
            yindex = 5;
        }
        else if (notename == "D2")
        {
            yindex = 6;
        }
        else if (notename == "C2")
        {
            yindex = 7;
        }
        else if (notename == "B1")
        {
            yindex = 8;
        }
        else if (notename == "A1")
        {
            yindex = 9;
        }
        else if (notename == "G1")
        {
            yindex = 10;
        }
        else if (notename == "F1")
        {
            yindex = 11;
        }
        else if (notename == "E1")
        {
            yindex = 12;
        }
        else if (notename == "D1")
        {
            yindex = 13;
        }
        else if (notename == "C1")
        {
            yindex = 14;
        }
        return notelinepos[yindex];
    }
}
