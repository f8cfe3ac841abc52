/*
 * Runs the scene where the player knocks on a hatch, talks with a baboon and pours a saved
 * currency (toots in the treble room, turds in the bass room) into a vessel to earn chests. Start
 * picks the room from GlobalVariables.tootscene and loads that room's counts, limits and visuals.
 * Enough knocks open the hatch, and popUpBaboon then picks a starting diagindex from save flags.
 * Dialogue is a state machine: playDiag acts on diagindex, dtxt shows a line and stores the next
 * index, and the continue button or a yes/no popup calls playDiag again. While the vessel is
 * offered, holding its button lets Update move currency into it; filling it runs hitDonateLimit,
 * the awakening lines, the chest animation and ChestOpening, and doneWithChestScene then resumes
 * the talk. Balances go back into GlobalVariables.localsave, and are saved, when the player
 * leaves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TootVesselSceneScript : MonoBehaviour
{
    //general
    bool user_can_leave = true;
    public BabbleController tombabble;
    public BabbleController benbabble;
    /// <summary>
    /// Start sets this to tombabble in the treble room or benbabble in the bass room. dtxt asks it
    /// for a number of babbles that scales with each line's length.
    /// </summary>
    BabbleController babbler;
    public SaveIconAnimator saveanim;


    public GameObject backbtn;
    public GameObject fadepanel;

    public ChestOpening chestscript;
    public GameObject chestobj;
    public GameObject fxobj;
    public GameObject bg1;
    public GameObject bg2;

    /// <summary>
    /// Balance of the room's currency while the scene runs. Start overwrites this 500 with
    /// currency_toots or currency_turds, donateToots subtracts from it, and updateTootSave writes
    /// it back.
    /// </summary>
    int numtoots = 500;
    /// <summary>
    /// Amount that fills the vessel once. Start sets 2500 for treble and 750 for bass, and
    /// txt_maxtoots shows it with group separators.
    /// </summary>
    int maxtoots = 1500;

    public CanvasGroup lightning;
    public Sprite turdsprite;

    /// <summary>
    /// Knocks needed to open the hatch. Start rerolls it on every load, so knockHatch never sees
    /// this initial 12.
    /// </summary>
    int knocks_required = 12;


    /// <summary>
    /// Start replaces this with every AudioSource on sfxobj, so an index means the component at
    /// that position on that object. For example, 0 is the knock and 3 the popup click; 4 is what
    /// startMusic starts and closeHatch and returnToHome stop.
    /// </summary>
    AudioSource[] sfx = new AudioSource[13];

    /// <summary>
    /// Filled from fartsfxobj in the bass room only, and donateToots reads it only there, picking
    /// index 0 to 5.
    /// </summary>
    AudioSource[] fartsfx = new AudioSource[6];

    //tootvessel stuffeh
    public Image currency_icon;


    public GameObject tootbarobj;
    public RectTransform barfillrect;
    public Text txt_maxtoots;
    /// <summary>
    /// Amount already in the vessel for the current awakening, loaded per room from the save.
    /// openChestCanvas sets it back to 0 after each chest, and setBarPos draws it.
    /// </summary>
    int tootsdonated;

    public bool hatch_already_opened;

    public bool bass_room;

    /// <summary>
    /// How many rim glows to show. Start and doneWithChestScene read it from the room's saved
    /// awakening count, and lightTootvesselRims caps it at 3.
    /// </summary>
    int rims_lit;

    /// <summary>
    /// Line pools handed to randomPhrase. Each pool is used by exactly one dialogue state in
    /// playDiag.
    /// </summary>
    string[] asking_for_toots = { "''Fill the Vessel with Toots, so that the Treble Clef may awaken!''" };
        string[] congratulate_after_chest = { "Well done, noble Tromboner!", "Ah! A fitting treasure for a stalwart Tromboner." };
        string[] asking_for_turds = { "''Fill the Vessel with Turds, so that the Bass Clef may awaken!''" };
    string[] done_all_awakenings_treble = {"Hark! Sadly, the Tootvessel is exhausted. Thine work is done.",
        "Hark! The Tootvessel is silent. It awakens no more.",
        "Hark! Thine work has been completed. The Tootvessel sleeps.",
        "Hark! The Tootvessel toots no longer. Thou hast performed thy job admirably."};
    //secret.
    string[] finished_treble_hint = {"But, I wonder?... That key... what might it unlock?...",
        "Is that it? Is there truly nothing left to do?...",
        "And yet, it still feels like more awaits thee...",
        "My memories are shrouded in mist... Was there a second one? No, surely not...",
        "''Baboons... baboons... baboons...''",
    "And yet why does it feel like there is still more to do?..."};
    string[] done_all_awakenings_bass = {
        "You are ready to take your place as the Trombone Champ.",
    "Yes... you are ready..."};
    //secret.
    string[] finished_bass_hint = {
        "But, you will need a Power Level of TEN before combatting the forces of Order...",
        "But, you will need to fully ally thyself with Babi in order to emerge victorious.",
        "But, you must find he who preserves the Power of Order...",
        "But, you must wield the Trombone of Legend...",
"But, thou must ''set'' thy heart to align fully with Babi..."};

    string[] postgame_intro_treble = { "Ah! Who are you?...",
        "Ah! What year is this?..",
        "Ah... the smell... it persists...",
        "Ah! Where am I?...",
        "Ah! Who... who awaketh me?..."};

    string[] postgame_body_treble = { "Slumber... I must slumber.",
    "So sleepy... slumber calls me...",
    "I sense that... I am not needed at this time... I slumber.",
    "I slumber... wake me not until Babi's will must once again be done...",
    "I sleep."}
        ;

    string[] postgame_intro_bass = { "Oh.", "Hmm.", "It's you."};
    string[] postgame_body_bass = {"Kindly leave me alone for ten thousand years. Bye!",
        "You accomplished your task. Thanks! Bye!",
    "Your kind will not be needed for another ten thousand years. Bye!",
"Why have you returned? You completed Babi's task. Bye!"};




    //hatch stuffeh
    public GameObject hatchclosed;
    public GameObject hatchnolock;
    public GameObject hatchopen;
    public CanvasGroup hatchcg;

    /// <summary>
    /// clickHatch shows this latch view while the hatch is still locked.
    /// </summary>
    public LatchController lc;
    /// <summary>
    /// Becomes true once unlockHatch runs, either from Start when the save says the latch is open
    /// or through the public method. From then on, clicking the hatch knocks instead of showing the
    /// latch.
    /// </summary>
    bool hatchunlocked = false;
    /// <summary>
    /// True while the hatch is open and the baboon is out. It blocks knocks and the hover fades
    /// until closeHatch clears it.
    /// </summary>
    bool hatchstate = false;
    /// <summary>
    /// Knock counter compared with knocks_required. closeHatch sets it to 4, not 0. With any
    /// requirement of 5 or less, that makes the first knock after a closed conversation open the
    /// hatch again.
    /// </summary>
    int hatchknocks = 0;
    public GameObject bab_obj;
    public GameObject ham_bab_obj;
    public GameObject bab_parent_obj;
    //diag stuffeh
    public CanvasGroup tootvfade;
    public CanvasGroup toottfade;
    public Text popuptxt;
    public Text btn1txt;
    public Text btn2txt;
    /// <summary>
    /// Dialogue states stored by popUpYesNo for the two popup buttons; the click handlers copy one
    /// of them into diagindex.
    /// </summary>
    int btn1i;
    int btn2i;
    public CanvasGroup dialogueGradient;
    public GameObject dialogueBGBlocker;

    public GameObject sfxobj;
    public GameObject fartsfxobj;

    public Text diagsub;
    public CanvasGroup diagsubcanvas;
    public GameObject btn_cont_dialogue;
    public GameObject hampupilgo;
    public GameObject pupilgo;

    public NewBaboonController bpc;

    /// <summary>
    /// Set when the player refuses in the bass room, so the next hatch opening in this scene starts
    /// at 502 instead of 500; state 502 clears it. The field belongs to this component, so a fresh
    /// scene load starts without it.
    /// </summary>
    bool bass_diag_challenge_failed;

    /// <summary>
    /// Current state of the playDiag machine. dtxt stores the next state here as soon as a line
    /// starts. popUpBaboon, babTalkAfterChest, hitDonateLimit and the popup buttons set entry
    /// states.
    /// </summary>
    int diagindex = 14;
    /// <summary>
    /// Text built up word by word by the addWord coroutines; dtxt empties it for each new line.
    /// </summary>
    string fulld = "";
    /// <summary>
    /// Lets only one popup click through per popup; popUpYesNo clears it each time a popup opens.
    /// </summary>
    bool clickedpopupbtn;

    public GameObject popupobj;

    //tootvessel
    public Text toottext;
    public Text clicktoottext;

    /// <summary>
    /// True from tootBtnDown until tootBtnUp, or until Update drops the hold because the vessel is
    /// full or the balance reaches 0.
    /// </summary>
    bool tootbtndown;
    public ParticleSystem noteparticles;
    public GameObject tootvesselgo;
    public RectTransform tootvesselr;
    public ParticleSystem glowparts;
    public ParticleSystem coinparts;
    public ParticleSystem turdparts;

    /// <summary>
    /// Points at coinparts in the treble room and turdparts in the bass room, so the donation and
    /// stop code work in either room without checking which one it is.
    /// </summary>
    ParticleSystem donateparts;
    public ParticleSystem rainbowparts;
    public CanvasGroup rainbowcg;
    public GameObject vessel_treble_clef;
    public GameObject vessel_bass_clef;

    public CanvasGroup rimglow;
    public GameObject tvrim;
    /// <summary>
    /// Seconds between donation ticks. The reset value is also 0.07. At 60 frames per second the
    /// timer passes 0.07 on the fifth frame (5 × 0.0167 ≈ 0.083), so about 12 ticks happen per
    /// second.
    /// </summary>
    float donatelimit = 0.2f;
    float maxdonatelimit = 0.07f;
    /// <summary>
    /// readyDonation turns this on three seconds after showTootStuff; hideTootStuff and
    /// hitDonateLimit turn it off. Update ignores a held button while it is false.
    /// </summary>
    bool readytodonate;

    /// <summary>
    /// Units moved per tick: 50 toots or 5 turds, set in Start. Filling from empty takes 50 ticks
    /// in either room. Update lowers it to the remaining balance when less than one step is left.
    /// </summary>
    int num_to_donate = 50;
    /// <summary>
    /// Grows by 0.9 times the frame time on every donation tick, capped at 1, and sets the glow
    /// emission. resetDonationStuff zeroes it on release.
    /// </summary>
    float totalholdtimer;

    /// <summary>
    /// Seconds since the last tick. tootBtnDown preloads it with the full limit so the first tick
    /// happens on the very next Update.
    /// </summary>
    float donatetimer;
    // Start is called before the first frame update
    void Start()
    {
        //tootmaster tootmaster, the toot has come
        if (GlobalVariables.tootscene == "bass")
        {
            // tootscene chooses the room; any other value leaves bass_room as set on the
            // component.
            bass_room = true;
        } else if (GlobalVariables.tootscene == "treble")
        {
            bass_room = false;
        }
        if (bass_room == false)
        {
            // Treble setup: cyan-tinted glow, coin particles, a fill of 2500 in steps of 50, and
            // balance, fill and awakenings read from the treble save fields.
            bab_obj.SetActive(true);
            ham_bab_obj.SetActive(false);
            var glowparts_fuck = glowparts.main;
            glowparts_fuck.startColor = new Color(0.5f,1f,1f, 0.2f);
            vessel_bass_clef.SetActive(false);
            vessel_treble_clef.SetActive(true);
            donateparts = coinparts;
            maxtoots = 2500;
            num_to_donate = 50;
            numtoots = GlobalVariables.localsave.currency_toots;
            tootsdonated = GlobalVariables.localsave.baboons_treble_tootsdonated;
            babbler = tombabble;
            rims_lit = GlobalVariables.localsave.progression_treble_awakenings;

            Debug.Log("treb awakenings: " + GlobalVariables.localsave.progression_treble_awakenings);
            clicktoottext.text = "click & hold the tootvessel\nto awaken..."; 
        }
        else if (bass_room == true)
        {
            // Bass setup: orange glow, the turd icon and particles, the extra sound sources, a
            // fill of 750 in steps of 5, the bass save fields, and the chest's unlock_location set
            // to "bassbaboon".
            ham_bab_obj.SetActive(true);
            bab_obj.SetActive(false);
            var glowparts_fuck = glowparts.main;
            glowparts_fuck.startColor = new Color(1f, 0.5f, 0f, 0.2f);

            currency_icon.sprite = turdsprite;
            fartsfx = fartsfxobj.GetComponents<AudioSource>();
            vessel_bass_clef.SetActive(true);
            vessel_treble_clef.SetActive(false);
            donateparts = turdparts;
            maxtoots = 750;
            num_to_donate = 5;
            numtoots = GlobalVariables.localsave.currency_turds;
            tootsdonated = GlobalVariables.localsave.baboons_bass_turdsdonated;
            babbler = benbabble;
            chestscript.unlock_location = "bassbaboon";
            rims_lit = GlobalVariables.localsave.progression_bass_awakenings;

            Debug.Log("bass awakenings: " + GlobalVariables.localsave.progression_bass_awakenings);

            clicktoottext.text = "click & hold the turdvessel\nto awaken...";
        }
        // A saved fill at or above the limit becomes maxtoots - 1, so the first Update branch
        // (fill below the limit) still applies. The very next tick then reaches the limit and runs
        // hitDonateLimit.
        if (tootsdonated >= maxtoots)
        {
            tootsdonated = maxtoots - 1;
        }
        // Cover the screen, then squash the panel vertically over 0.5 s after a 0.1 s delay.
        // hideFadePanel runs at 0.61 s, just after the tween ends, and returnToHome does nothing
        // while the panel is active.
        fadepanel.SetActive(true);
        fadepanel.transform.localScale = new Vector3(2, 2, 1);
        LeanTween.scaleY(fadepanel, 0.001f, 0.5f).setDelay(0.1f).setEaseInOutQuart();
        Invoke("hideFadePanel", 0.61f);
        showDialogueGUI(false);
        // Both baboons start at y -14.5, the same height popDownBaboon returns them to.
        bab_obj.transform.localPosition = new Vector3(-9.8f, -14.5f, 0);
        ham_bab_obj.transform.localPosition = new Vector3(-9.8f, -14.5f, 0);
        
        //dialogue config
        if (GlobalVariables.localsave.baboons_tootvessel_seen || GlobalVariables.localsave.baboons_bass_tootvessel_seen)
        {
            // Random.Range with int arguments excludes the maximum, so this gives 1 to 6. On 2 of
            // 6 visits after a vessel has been seen, the baboon's parent takes one of two other
            // poses.
            int weird = Mathf.FloorToInt(Random.Range(1, 7));
            if (weird == 5)
            {
                bab_parent_obj.transform.localPosition = new Vector3(-6.8f, -6.3f, 16);
                bab_parent_obj.transform.localEulerAngles = new Vector3(0f, 0f, -53f);
            } else if (weird == 6)
            {
                bab_parent_obj.transform.localPosition = new Vector3(-15.7f, 10.4f, 16);
                bab_parent_obj.transform.localEulerAngles = new Vector3(0f, 0f, 150f);
            }

            // Returning visitors need 2 or 3 knocks. With jumpscares on, first visits need 7 plus
            // 7..19, which is 14 to 26; otherwise first visits need 3 or 4.
            knocks_required = 1 + Mathf.FloorToInt(Random.Range(1, 3));
        }
        else if (GlobalVariables.jumpscares == true)
        {
            knocks_required = 7 + Mathf.FloorToInt(Random.Range(7, 20));
        }
        else
        {
            knocks_required = 2 + Mathf.FloorToInt(Random.Range(1, 3));
        }
        diagsub.text = "";
        btn_cont_dialogue.SetActive(false);
        


        // Must run before unlockHatch below, which stops sfx[8].
        sfx = sfxobj.GetComponents<AudioSource>();

        if (GlobalVariables.localsave.baboons_latch_unlocked)
        {
            unlockHatch();
        }

        // In the bass room bpc is taken from ham_bab_obj; in the treble room it keeps the
        // reference set on the component.
        if (bass_room == true)
        {
            bpc = ham_bab_obj.GetComponent<NewBaboonController>();
            bg1.SetActive(false);
            bg2.SetActive(true);
        } else
        {
            bg1.SetActive(true);
            bg2.SetActive(false);
        }

        // Park the donation bar and the popup at y -350, with the popup's panel hidden.
        // showTootStuff and popUpYesNo slide them in later.
        tootbarobj.transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -350, 0);
        txt_maxtoots.text = maxtoots.ToString("n0");
        popupobj.transform.GetChild(0).gameObject.SetActive(false);
        LeanTween.moveLocalY(popupobj, -350, 0f);
        toottfade.alpha = 0f;
        tootvfade.alpha = 1f;
        // The two canvas groups start with only tootvfade visible, the step delay at its reset
        // value, and the balance text without a bounce.
        donatelimit = maxdonatelimit;
        setTootText(false);
        // Draw the loaded fill; for example, 1250 of 2500 puts the fill at x -172.5.
        setBarPos();
    }

    void hideFadePanel()
    {
        fadepanel.SetActive(false);
    }

    /// <summary>
    /// Enables the first rims_lit children of rimglow, capped at 3, and fades the group in from
    /// alpha 0. It never turns a child off, so e.g. 4 awakenings lights all three.
    /// </summary>
    void lightTootvesselRims()
    {
        if (rims_lit > 3)
        {
            rims_lit = 3;
        }
        for (int i = 0; i < rims_lit; i++)
        {
            rimglow.transform.GetChild(i).gameObject.SetActive(true);
        }
        rimglow.alpha = 0;
        LeanTween.alphaCanvas(rimglow, 1, 0.5f).setEaseInOutQuart();
    }
    /// <summary>
    /// Shows or hides the input blocker and fades the dialogue gradient in or out over 0.2 s.
    /// </summary>
    void showDialogueGUI(bool s)
    {
        if (s == true)
        {
            dialogueBGBlocker.SetActive(true);
            LeanTween.alphaCanvas(dialogueGradient, 1f, 0.2f).setEaseInOutQuart();
        }
        else
        {
            dialogueBGBlocker.SetActive(false);
            LeanTween.alphaCanvas(dialogueGradient, 0f, 0.2f).setEaseInOutQuart();
        }
        
    }
    /// <summary>
    /// Dialogue state machine. Each call clears the subtitle and fades it in, then acts on
    /// diagindex. Most states call dtxt with a line and the next state; question states call
    /// popUpYesNo with one state per button; 999, 9999 and 2001 end the chain. It is started
    /// through Invoke by name, so renaming it breaks those calls.
    /// </summary>
    void playDiag()
    {
        diagsub.text = "";
        diagsubcanvas.alpha = 0f;
        LeanTween.alphaCanvas(diagsubcanvas, 1f, 0.35f).setEaseInOutQuart();

        // 999 ends a conversation: the baboon drops and the hatch closes, so the player can knock
        // again.
        if (diagindex == 999)
        {
            showDialogueGUI(false);
            popDownBaboon();
        } else if (diagindex == 9999)
        {
            showDialogueGUI(false);
            //do nothing
            
        } else if (diagindex == 2000)
        {
            //the actual awakening
            if (bass_room == false)
            {
                // 2000 is entered from hitDonateLimit. After the player continues, state 2001
                // starts the chest phase one second later.
                dtxt("The Tootvessel Awakens!", 2001);
            }
            else
            {
                dtxt("The Turdvessel Awakens!", 2001);
            }
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 2001)
        {
            Invoke("startChestPhase", 1f);
            showDialogueGUI(false);
        } else if (diagindex == 3000)
        {
            // After a treble chest, the line depends on the saved awakening count (1, 2 or 3) and
            // leads to 3010. Any other count gets a random congratulation and goes straight to 20.
            if (GlobalVariables.localsave.progression_treble_awakenings == 1)
            {
                dtxt("Ah! So, a chest of treasure pop'eth out! Fascinating! However... I feel there is more hidden within that Vessel...", 3010);
            } else if (GlobalVariables.localsave.progression_treble_awakenings == 2)
            {
                dtxt("Ah yes! Well done, Tromboner... a second chest... Much like the first one! But I feel that there is yet more to be done...", 3010);
            } else if (GlobalVariables.localsave.progression_treble_awakenings == 3)
            {
                dtxt("Oh-ho! All of the Rings are lit! The Tootvessel is fully charg'd! Just one final awakening awaits thee...", 3010);
            } else
            {
                dtxt(randomPhrase(congratulate_after_chest), 20);
            }
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 3010)
        {
            dtxt("Yes... I am certain that the tootvessel can be further awaken'd...", 20);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 4000)
        {
            hideTootStuff();
            dtxt("Incredible...", 50);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 0)
        {
            // First treble meeting: grants the achievement, then asks a question where "Yes!"
            // leads to 5 and "Not me!" to 8.
            AchievementSetter.setAchievement("TOOTMASTER");
            dtxt("Hark!", 2);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 2)
        {
            dtxt("Are'st thou the one who hath been a-knocking on my little hatch?", 4);
            bpc.makeBaboonFace("BabFaceSkeptical");
        } else if (diagindex == 4)
        {
            popUpYesNo("How do you answer?","Yes!", "Not me!", 5, 8);
            bpc.makeBaboonFace("BabFaceSkeptical");
        } else if (diagindex == 5)
        {
            dtxt("Ah! Thou art truthful... that is good'th. Is a-knocking not what hatches are for, after all?...",10);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 8)
        {
            dtxt("Harth! Thine answers are false, methinks't!", 9);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 9)
        {
            // A false answer ends at 999. The vessel is still unseen, so the next hatch opening
            // restarts at state 0.
            dtxt("I seeketh the Trombone Champ... but the true Champ is truthful. Farewell!", 999);
            bpc.makeBaboonFace("BabFaceBored");
            //return to hatch phase.
        } else if (diagindex == 10)
        {
            dtxt("I seeketh the Trombone Champ... is it thine wish to become the Champ?", 11);
            bpc.makeBaboonFace("BabFaceSkeptical");
        } else if (diagindex == 11)
        {
            // "Sure" continues at 12; "No" goes to 13, which ends the visit at 999.
            popUpYesNo("How do you answer?", "Sure", "No", 12, 13);
            bpc.makeBaboonFace("BabFaceSkeptical");
        } else if (diagindex == 12)
        {
            dtxt("O-ho! That is good news. Allow'eth me to introduce me-self'th... I am the Primordial Baboon, Tootseeker Tom.", 22);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 22)
        {
            dtxt("Allow me to show you something...", 14);
            bpc.makeBaboonFace("BabFaceSkeptical");
        }
        else if (diagindex == 13)
        {
            dtxt("O-ho! Then thou should explore elsewhere. Farewell!", 999);
            bpc.makeBaboonFace("BabFaceBored");
            //return to hatch phase.
        }
        else if (diagindex == 14)
        {
            // Both 14 and 20 call showTootStuff, so the bar and vessel start coming in while the
            // explanation still plays.
            showTootStuff();
            dtxt("Feast thine eyes upon the TOOTVESSEL.", 15);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 15)
        {
            dtxt("''What is this?'' ''What is it for?'' ''How does this affect my life, personally?''", 16);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 16)
        {
            dtxt("These are questions for which I have long since forgotten the answers.", 17);
            bpc.makeBaboonFace("BabFaceSkeptical");
        }
        else if (diagindex == 17)
        {
            dtxt("My bad!", 18);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 18)
        {
            dtxt("But this I do recall'eth... The TOOTVESSEL requireth TOOTS. Feed it TOOTS and the Clef shall Awaken.", 19);
            bpc.makeBaboonFace("BabFaceSkeptical");
        }
        else if (diagindex == 19)
        {
            dtxt("That's why it's called the ''Tootvessel,'' you see. It is literally a ''vessel'' for ''toots.'' Anyways...", 20);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 20)
        {
            showTootStuff();
            // Once the vessel is marked seen, later hatch openings start at 20 or a postgame
            // state, and Start uses the short knock counts.
            GlobalVariables.localsave.baboons_tootvessel_seen = true;
            dtxt(randomPhrase(asking_for_toots), 9999);
            bpc.makeBaboonFace("BabFaceSkeptical");
        }
        else if (diagindex == 50)
        {
            // Four or more treble awakenings without champion progress: a random closing line,
            // then a random hint, then 999.
            dtxt(randomPhrase(done_all_awakenings_treble), 52);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 52)
        {
            dtxt(randomPhrase(finished_treble_hint), 999);
            bpc.makeBaboonFace("BabFaceSkeptical");
        }
        else if (diagindex == 543210)
        {
            // Plays once: popUpBaboon clears lore_dump_baboon_treble and saves before choosing
            // 543210.
            dtxt("Ahh... Ahh... What is that smell?...", 543211);
            bpc.makeBaboonFace("BabFaceSkeptical");
        }
        else if (diagindex == 543211)
        {
            dtxt("It is an ancient smell... One I have not smelt for many, many years...", 543212);
            bpc.makeBaboonFace("BabFaceSkeptical");
        }
        else if (diagindex == 543212)
        {
            dtxt("The smell of Chaos! The smell of the Champ! Thou reeks of it!", 543213);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 543213)
        {

            dtxt("And so it comes to pass... my work is done. Babi... Thy will hath been carried out.", 543214);
            bpc.makeBaboonFace("BabFaceBored");
        }
        else if (diagindex == 543214)
        {
            dtxt("So sleepy...", 999);
            bpc.makeBaboonFace("BabFaceBored");
        }
        else if (diagindex == 543300)
        {

            // Later treble postgame visits get one random greeting and one random farewell.
            dtxt(randomPhrase(postgame_intro_treble), 543301);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 543301)
        {

            dtxt(randomPhrase(postgame_body_treble),999);
            bpc.makeBaboonFace("BabFaceBored");
        }

        //bassroom
        else if (diagindex == 500)
        {
            // First bass meeting. State 502 is the re-entry after a refusal earlier in this scene;
            // both paths meet at 510.
            AchievementSetter.setAchievement("BASSMASTER");
            dtxt("Ay! Hallo there!", 505);
            bpc.makeBaboonFace("BabFaceSkeptical");
        } else if (diagindex == 502)
        {
            // Clearing the flag here means a second refusal sets it again at 517.
            bass_diag_challenge_failed = false;
            dtxt("Oh! So you've returned!", 510);
            bpc.makeBaboonFace("BabFaceSkeptical");
        } else if (diagindex == 505)
        {
            dtxt("You have done well to discover me, lad. My name is Bassmaster Ben.", 510);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 510)
        {
            dtxt("If you wish it, I will now share the full truth of the Trombone Champ.", 515);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 515)
        {
            
            popUpYesNo("How do you respond?","I wish it!","Don't care!", 516, 517);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 516)
        {
            dtxt("An answer worthy of the Trombone Champ! Well, let's get started...", 518);
            bpc.makeBaboonFace("BabFaceSkeptical");
        }
        else if (diagindex == 517)
        {
            // 517 is also where "Yes!" at 526 leads, so asking to stop the story ends the visit
            // the same way as refusing.
            bass_diag_challenge_failed = true;
            dtxt("Ah, okay then... See ya!", 999);
            bpc.makeBaboonFace("BabFaceBored");
        }

        else if (diagindex == 518)
        {
            dtxt("In the ancient days, the first Lords created Music... at that time, things were in Harmony.", 520);
            bpc.makeBaboonFace("BabFaceSkeptical");
        }
        else if (diagindex == 520)
        {
            dtxt("...But a natural Discordance began to arise within the Music. There were those who sought to destroy the Harmony.", 522);
            bpc.makeBaboonFace("BabFaceBored");
        }
        else if (diagindex == 522)
        {
            dtxt("For each positive note, there was a negative... Bass begat Treble... Mozart begat Trazom...", 524);
            bpc.makeBaboonFace("BabFaceBored");
        }
        else if (diagindex == 524)
        {
            dtxt("Does this story bore you? Would you like me to stop?", 526);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 526)
        {

            // "Yes!" stops the story via 517; "No!" goes on at 528.
            popUpYesNo("How do you respond?","Yes!","No!",517,528);
            bpc.makeBaboonFace("BabFaceSkeptical");
        }
        else if (diagindex == 528)
        {
            dtxt("Good, because there's a lot more of this! This is gonna go on for a while!", 530);
            bpc.makeBaboonFace("BabFaceEyesOpen");

        }
        else if (diagindex == 530)
        {
            dtxt("Anyways... the forces of Order split Music into two... the Treble, and the Bass.", 532);
            bpc.makeBaboonFace("BabFaceSkeptical");

        }
        else if (diagindex == 532)
        {
            dtxt("And thus have things stood for ages. But it is not the true way!", 534);
            bpc.makeBaboonFace("BabFaceEyesOpen");

        }
        else if (diagindex == 534)
        {
            dtxt("Babi, the first true Lord, created artifacts which would allow one to control the nature of Music.", 536);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 536)
        {
            dtxt("With these artifacts, and using the proper technique, one could change the very nature of Music itself!", 538);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 538)
        {
            dtxt("But, of course, there were those who would abuse this power. And so it had to be kept secret.", 539);
            bpc.makeBaboonFace("BabFaceBored");
        }
        else if (diagindex == 539)
        {
            dtxt("And, of course, the Seal of Order is held fast by that miserable doppleganger... Trazom...", 540);
            bpc.makeBaboonFace("BabFaceSkeptical");
        }
        else if (diagindex == 540)
        {
            dtxt("Shall I not stop? Would you not like me to not stop continuing, or to not stop?", 542);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 542)
        {
            //popup ask
            popUpYesNo("Should Bassmaster Ben not stop in stopping the story?","Yes!","No!",544,544);
            // Both buttons of the popup above lead to 544, so the answer does not change the path;
            // the popups at 546 and 570 do the same.
            bpc.makeBaboonFace("BabFaceSkeptical");
        }
        else if (diagindex == 544)
        {
            dtxt("Wait... I'm confused... do you want me to start from the beginning or not?", 546);
            bpc.makeBaboonFace("BabFaceBored");
        }
        else if (diagindex == 546)
        {

            popUpYesNo("Should Bassmaster Ben start from the beginning, or not?", "Not yes", "Not No", 548, 548);
            bpc.makeBaboonFace("BabFaceSkeptical");
        }
        else if (diagindex == 548)
        {
            dtxt("Great! Anyways, to seal away this power, Babi created two Vessels... The Tootvessel and the Turdvessel.", 550);
            bpc.makeBaboonFace("BabFaceEyesOpen");

        }
        else if (diagindex == 550)
        {
            dtxt("Each Vessel was guarded by one of Babi's children. Most likely, you have already met one...", 552);
            bpc.makeBaboonFace("BabFaceSkeptical");

        }
        else if (diagindex == 552)
        {
            dtxt("Tootmaster Tom guards the Tootvessel, which symbolizes Treble, and the power it contains...", 554);
            bpc.makeBaboonFace("BabFaceEyesOpen");

        }
        else if (diagindex == 554)
        {
            dtxt("... and I, Bassmaster Ben, guard the Turdvessel, which symbolizes Bass, and the power it contains.", 556);
            bpc.makeBaboonFace("BabFaceSkeptical");

        }
        else if (diagindex == 556)
        {
            dtxt("Only a true Champion, who fully awakens both Vessels, may restore Music to what it once was... a Free Power, without Order.", 558);
            bpc.makeBaboonFace("BabFaceEyesOpen");

        }
        else if (diagindex == 558)
        {
            dtxt("This Champion is known as ''The Trombone Champ,'' for their weapon shall be the Trombone... Babi's favored instrument.", 559);
            bpc.makeBaboonFace("BabFaceSkeptical");

        }
        else if (diagindex == 559)
        {
            dtxt("I'll repeat that for dramatic effect... ''The Trombone Champ!''", 560);
            bpc.makeBaboonFace("BabFaceEyesOpen");

        }
        else if (diagindex == 560)
        {
            dtxt("And so... This ''Trombone Champ'' would need to defeat the forces of Order, which requires what the Vessels grant...", 562);
            bpc.makeBaboonFace("BabFaceEyesOpen");

        }
        else if (diagindex == 562)
        {
            dtxt("Additionally, this Champ would need to fully ally themselves with Babi, and increase their Power.", 564);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 564)
        {
            dtxt("The Forces of Order have a Power Level of ten... we can assume that the Trombone Champ would require the same, if not more...", 566);
            bpc.makeBaboonFace("BabFaceSkeptical");

        }
        else if (diagindex == 566)
        {
            dtxt("There are rumors of a source of power which runs through this land... Many have harnessed this power...", 568);
            bpc.makeBaboonFace("BabFaceEyesBored");

        }
        else if (diagindex == 568)
        {
            dtxt("Do you not want me to not repeat this full tale again? Or shall I not simply continue?", 570);
            bpc.makeBaboonFace("BabFaceEyesOpen");

        }
        else if (diagindex == 570)
        {
            //ask
            popUpYesNo("Should Bassmaster Ben not start from the beginning, or not?", "Yes", "No", 572, 572);
            bpc.makeBaboonFace("BabFaceSkeptical");

        }
        else if (diagindex == 572)
        {
            dtxt("Oh really! In that case...", 573);
            bpc.makeBaboonFace("BabFaceEyesOpen");

        } 
        else if (diagindex == 573)
        {
            dtxt("I trust this story made perfect sense to you. I gave you the ''abridged'' version, after all...", 574);
            bpc.makeBaboonFace("BabFaceSkeptical");

        }
        else if (diagindex == 574)
        {
            dtxt("Alas! I have taught you everything you need to know. And now, continue your Quest to become the Trombone Champ...", 600);
            bpc.makeBaboonFace("BabFaceBored");
        }
        else if (diagindex == 600)
        {
            showTootStuff();
            // Bass counterpart of state 20: marks the bass vessel seen, offers it, and ends at
            // 9999.
            GlobalVariables.localsave.baboons_bass_tootvessel_seen = true;
            dtxt(randomPhrase(asking_for_turds), 9999);
            bpc.makeBaboonFace("BabFaceSkeptical");

        }
        else if (diagindex == 5000)
        {
            // After a bass chest, count 1 goes to 5010, count 2 runs 5020 to 5024, and any other
            // count takes 5015. All of them return to 600 to offer the vessel again.
            if (GlobalVariables.localsave.progression_bass_awakenings == 1)
            {
                dtxt("Well done, lad! But the Turdvessel cries out for even more Turds!", 5010);

            } else if (GlobalVariables.localsave.progression_bass_awakenings == 2)
            {
                dtxt("Well done, lad...", 5020);
                
            } else
            {
                dtxt("Well done, lad...", 5015);
            }
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 5010)
        {
            dtxt("That's right! You're going to be doing this for a while! Ha ha ha!", 600);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 5015)
        {
            dtxt("The end approaches! But this Vessel still cries out for Turds...", 600);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 5020)
        {
            dtxt("The end rapidly draws near... presuming you've met the other two servants of Babi...", 5022);
            bpc.makeBaboonFace("BabFaceSkeptical");
        } else if (diagindex == 5022)
        {
            dtxt("Yes! Soon you will take this fight directly to that miserable doppleganger and take your place as the Champ!", 5024);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 5024)
        {
            dtxt("But not quite yet! This vessel still has some Magick left within it...",600);
            bpc.makeBaboonFace("BabFaceSkeptical");
        } else if (diagindex == 6000)
        {
            // Four or more bass awakenings: 6000, 6003, 6001, 6002 and 6004 play in that order and
            // end at 999.
            dtxt("Amazing! All is silent...", 6003);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 6003)
        {
            dtxt("The Turdvessel has been fully awakened... Finally I may rest once again!", 6001);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 6001)
        {
            dtxt("Now go forth! Fulfill thy destiny and leave me alone to rest!", 6002);
            bpc.makeBaboonFace("BabFaceSkeptical");
        } else if (diagindex == 6002)
        {
            dtxt(randomPhrase(done_all_awakenings_bass),6004);
            bpc.makeBaboonFace("BabFaceSkeptical");
        } else if (diagindex == 6004)
        {
            dtxt(randomPhrase(finished_bass_hint), 999);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        }
        else if (diagindex == 654321)
        {
            // Plays once: popUpBaboon clears lore_dump_baboon_bass and saves before choosing
            // 654321. Both answers at 654328 meet again at 654399.
            dtxt("Ah... I can feel it in the air... Your task is complete.", 654322);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 654322)
        {
            dtxt("Harnessing toots and turds, reeking of hot dogs, and fulfilling the will of Baboons...", 654323);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 654323)
        {
            dtxt("You made a sound so chaotic... so offensive...", 654324);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 654324)
        {
            dtxt("That Trazom, who channels the forces of Order which govern music, was shattered...", 654325);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 654325)
        {
            dtxt("And now the laws are no more. Chaos reigns. Nice work!", 654326);
            bpc.makeBaboonFace("BabFaceSkeptical");
        } else if (diagindex == 654326)
        {
            dtxt("You have been a most effective tool.", 654327);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 654327)
        {
            dtxt("You DO understand the events which have transpired here, correct?...", 654328);
            bpc.makeBaboonFace("BabFaceSkeptical");
        } else if (diagindex == 654328)
        {
            popUpYesNo("How do you respond?",  "Yes!", "No!",654329,654333);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 654329)
        {
            dtxt("Good! It's all kinda common sense stuff.",654399);
            bpc.makeBaboonFace("BabFaceBored");
        } else if (diagindex == 654333)
        {
            dtxt("Oh. Well, maybe it's for the best.",654399);
            bpc.makeBaboonFace("BabFaceBored");
        } else if (diagindex == 654399)
        {
            dtxt("And now, I rest until the cycle begins again. See you in ten thousand years!", 999);
            bpc.makeBaboonFace("BabFaceBored");
        } else if (diagindex == 7654321)
        {
            // Later bass postgame visits get one random greeting and one random farewell.
            dtxt(randomPhrase(postgame_intro_bass), 7654322);
            bpc.makeBaboonFace("BabFaceEyesOpen");
        } else if (diagindex == 7654322)
        {
            dtxt(randomPhrase(postgame_body_bass), 999);
            bpc.makeBaboonFace("BabFaceBored");
        }
     }

    string randomPhrase(string[] phrasearray)
    {
        // The int overload excludes the top, so r runs from 0 to Length - 1; a 4-line pool gives
        // 0..3, each equally likely.
        int r = Mathf.FloorToInt(Random.Range(0, phrasearray.Length));
        return phrasearray[r];
    }
    void contDiag()
    {
        // dtxt schedules this once the line's words have had time to appear; the button pops up
        // from near zero with a 0.21 s bounce.
        btn_cont_dialogue.SetActive(true);
        btn_cont_dialogue.transform.localScale = new Vector3(0.001f, 0.001f, 1);
        LeanTween.scale(btn_cont_dialogue, new Vector3(1, 1, 1), 0.21f).setEaseOutBounce();
    }
    public void click_btn_cont_diag()
    {
        // Ignored while the yes/no panel (popupobj's first child) is active, so only the popup
        // buttons can answer a question.
        if (popupobj.transform.GetChild(0).gameObject.activeSelf == false)
        {
            btn_cont_dialogue.SetActive(false);
            playDiag();
        }
    }
     //popups
    void popUpYesNo(string prompt, string b1txt, string b2txt, int btn1ind, int btn2ind)
    {
        // Store the texts and the two target states, show the panel, fade the subtitle out and
        // slide the popup from -350 up to 0 over 0.5 s.
        popuptxt.text = prompt;
        btn1txt.text = b1txt;
        btn2txt.text = b2txt;
        btn1i = btn1ind;
        btn2i = btn2ind;
        popupobj.transform.GetChild(0).gameObject.SetActive(true);
        LeanTween.alphaCanvas(diagsubcanvas, 0f, 0.25f).setEaseInOutQuart();
        // Re-armed on every popup, so exactly one button click is accepted per question.
        clickedpopupbtn = false;
        LeanTween.moveLocalY(popupobj, 0, 0.5f).setEaseOutQuint();
    }

    void hideYesNo()
    {
        
        // Hiding the panel also re-enables the continue button check in click_btn_cont_diag.
        popupobj.transform.GetChild(0).gameObject.SetActive(false);
        LeanTween.moveLocalY(popupobj, -350, 0.15f).setEaseInQuint();
        
    }
    public void clickPopUpYes()
    {
        // Jumps to btn1i and runs playDiag 0.8 s later, well after the popup's 0.15 s slide down
        // has finished.
        if (clickedpopupbtn == false)
        {
            clickedpopupbtn = true;
            sfx[3].Play();
            diagindex = btn1i;
            hideYesNo();
            Invoke("playDiag", 0.8f);
        }
        
    }

    public void clickPopUpNo()
    {
        // Same as clickPopUpYes but takes btn2i.
        if (clickedpopupbtn == false)
        {
            clickedpopupbtn = true;
            sfx[3].Play();
            diagindex = btn2i;
            hideYesNo();
            Invoke("playDiag", 0.8f);
        }

    }

    void showTootStuff()
    {

        // Slides the bar to -12 over 0.65 s after a 2 s delay and crossfades the two canvas
        // groups. Donation is allowed at 3 s, after the bar has arrived at 2.65 s.
        lightTootvesselRims();
        Invoke("readyDonation", 3f);
        LeanTween.moveLocalY(tootbarobj, -12, 0.65f).setDelay(2f).setEaseOutQuart();
        LeanTween.alphaCanvas(toottfade, 1, 2f).setDelay(2f).setEaseInOutQuad();
        LeanTween.alphaCanvas(tootvfade, 0, 2f).setEaseInOutQuad();

    }

    void readyDonation()
    {
        readytodonate = true;
    }

    void hideTootStuff()
    {
        // Donation stops at once, even before the bar slides to -2000 and the crossfade reverses.
        lightTootvesselRims();
        readytodonate = false;
        LeanTween.moveLocalY(tootbarobj, -2000, 0.65f).setEaseOutQuart();
        LeanTween.alphaCanvas(toottfade, 0, 2f).setEaseInOutQuad();
        LeanTween.alphaCanvas(tootvfade, 1, 2f).setEaseInOutQuad();
    }

    void lightTootvesselDone()
    {
        // Same rim refresh and crossfade as showTootStuff, but without moving the bar or allowing
        // donation.
        lightTootvesselRims();
        
        LeanTween.alphaCanvas(toottfade, 1, 2f).setEaseInOutQuad();
        LeanTween.alphaCanvas(tootvfade, 0, 2f).setEaseInOutQuad();
    }



    void updateTootSave()
    {
        // Copies balance and fill into the room's own fields in GlobalVariables.localsave;
        // returnToHome follows this with SaverLoader.updateSavedGame.
        if (bass_room == false)
        {
            GlobalVariables.localsave.currency_toots = numtoots;
            GlobalVariables.localsave.baboons_treble_tootsdonated = tootsdonated;
        } else
        {
            GlobalVariables.localsave.currency_turds = numtoots;
            GlobalVariables.localsave.baboons_bass_turdsdonated = tootsdonated;
        }
    }

    public void returnToHome()
    {
        // The active fade panel blocks repeats and also blocks leaving during the 0.61 s opening
        // wipe. Balances are stored before the save call.
        if (fadepanel.activeSelf == false)
        {
            fadepanel.SetActive(true);
            updateTootSave();
            SaverLoader.updateSavedGame();
            saveanim.animateSave();
            sfx[3].Play();
            sfx[6].Play();
            sfx[4].Stop();
            sfx[7].Stop();
            sfx[8].Stop();
            // Grow the panel back over the screen in 0.35 s. The scene changes after 3 s: to
            // "home" from the treble room, or to "cards" from the bass room.
            fadepanel.transform.localScale = new Vector3(2, 0.001f, 1);
            LeanTween.scaleY(fadepanel, 2, 0.35f).setEaseInQuart();
            if (bass_room == false)
            {
                Invoke("loadHome", 3f);
            }
            else
            {
                Invoke("loadCards", 3f);
            }

        }
        
    }

    void loadHome()
    {
        // Stops every running LeanTween tween before the scene change; loadCards does the same.
        LeanTween.cancelAll();
        SceneManager.LoadScene("home");
    }
    void loadCards()
    {
        LeanTween.cancelAll();
        SceneManager.LoadScene("cards");
    }


    //hatch stuffeh
    public void mouseOverHatch()
    {
        // Hover brightens the hatch to full alpha and moving away dims it to 0.25, both only while
        // the hatch is shut.
        if (hatchstate == false)
        {
            LeanTween.alphaCanvas(hatchcg, 1f, 0.15f);
        }
    }
    public void mouseOutHatch()
    {
        if (hatchstate == false)
        {
            LeanTween.alphaCanvas(hatchcg, 0.25f, 0.15f);
        }
    }

    public void unlockHatch()
    {
        // Stores the latch flag in the save, stops sfx[8] and swaps the locked hatch for the
        // lockless one. Start calls this for saves where the latch is already open.
        GlobalVariables.localsave.baboons_latch_unlocked = true;
        sfx[8].Stop();
        hatchclosed.SetActive(false);
        hatchnolock.SetActive(true);
        hatchunlocked = true;
    }

    public void clickHatch()
    {
        Debug.Log("clicked latch");
        // A still-locked hatch opens the latch view through lc instead of counting knocks.
        if (hatchunlocked == true)
        {
            //do the knock thing.
            knockHatch();
        } else
        {
            lc.showHatchCanvas();
        }
    }

    public void knockHatch()
    {
        // Knocks count only while the hatch is shut. For example, with 3 required, knocks 1 and 2
        // wobble the lock and knock 3 opens the hatch.
        if (hatchstate == false)
        {
            hatchknocks += 1;
            if (hatchknocks < knocks_required)
            {
                // Cancels the previous wobble so a rapid knock restarts from the new angle.
                LeanTween.cancel(hatchnolock);
                //rotate the lock a little.
                hatchnolock.transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(-13, 13));
                LeanTween.rotateZ(hatchnolock, 0, 0.2f).setEaseOutQuart();
                hatchnolock.transform.localScale = new Vector3(0.44f, 0.62f, 1f);
                LeanTween.scaleY(hatchnolock, 0.42f, 0.2f).setEaseOutQuart();
                AudioSource knocksfx = sfx[0];
                // Pitch varies between 0.9 and 1.1 so repeated knocks do not sound identical.
                knocksfx.pitch = 1f + Random.Range(-0.1f, 0.1f);
                knocksfx.Play();
            } else
            {
                // The lightning flash needs jumpscares on and reduced flashing off; which sounds
                // play depends only on jumpscares.
                if (GlobalVariables.jumpscares == true && GlobalVariables.localsettings.acc_reduceflashing == false)
                {
                    lightning.alpha = 1f;
                    LeanTween.alphaCanvas(lightning, 0f, 0.4f).setEaseInOutQuad();
                }

                hatchcg.alpha = 1f;
                // Set before popUpBaboon, so further knocks and hover fades are ignored while the
                // baboon is out.
                hatchstate = true;
                
                
                if (GlobalVariables.jumpscares == true)
                {
                    sfx[1].Play();
                    sfx[10].Play();
                } else
                {
                    sfx[0].Play();
                    sfx[15].Play();
                    sfx[16].Play();
                }
                hatchclosed.SetActive(false);
                hatchnolock.SetActive(false);
                hatchopen.SetActive(true);
                hatchopen.transform.localScale = new Vector3(0.8f, 0.41f, 1f);
                LeanTween.scaleX(hatchopen, 0.41f, 0.25f).setEaseOutBounce();
                
                popUpBaboon();
                
            }
        }
    }

    void startMusic()
    {
        sfx[4].Play();
    }

    void stopMusic()
    {
        sfx[4].Stop();
    }
    void popUpBaboon()
    {
        
        // Entry state for the treble room. If the vessel was seen: 20 while awakenings are below
        // 4; with 4 or more and champion progress, the once-only lore 543210 or later 543300; with
        // 4 or more and no progress, 50. If unseen: the intro at 0.
        if (GlobalVariables.localsave.baboons_tootvessel_seen == true && bass_room == false)
        {
            if (GlobalVariables.localsave.progression_treble_awakenings < 4)
            {
                diagindex = 20;
            } else if (GlobalVariables.localsave.progression_treble_awakenings >= 4 && GlobalVariables.localsave.progression_trombone_champ == true && GlobalVariables.localsave.lore_dump_baboon_treble == true)
            {
                // The once-only flag is cleared and saved as soon as the state is chosen, not
                // after the lines play.
                GlobalVariables.localsave.lore_dump_baboon_treble = false;
                saveanim.animateSave();
                SaverLoader.updateSavedGame();
                diagindex = 543210;
            }
            else if (GlobalVariables.localsave.progression_treble_awakenings >= 4 && GlobalVariables.localsave.progression_trombone_champ == true && GlobalVariables.localsave.lore_dump_baboon_treble == false)
            {
                diagindex = 543300;
            }
            else if (GlobalVariables.localsave.progression_treble_awakenings >= 4 && GlobalVariables.localsave.progression_trombone_champ == false)
            {
                diagindex = 50;
            }
        } else if (GlobalVariables.localsave.baboons_tootvessel_seen == false && bass_room == false)
        {
            diagindex = 0;
        } else if (GlobalVariables.localsave.baboons_bass_tootvessel_seen == false && bass_room == true && bass_diag_challenge_failed == false)
        {
            // Bass room while the vessel is unseen: 500, or 502 after a refusal in this scene.
            // Seen: 600 below 4 awakenings, otherwise 654321 once, then 7654321, or 6002 without
            // champion progress.
            diagindex = 500;
        } else if (GlobalVariables.localsave.baboons_bass_tootvessel_seen == false && bass_room == true && bass_diag_challenge_failed == true)
        {
            diagindex = 502;
        } else if (GlobalVariables.localsave.baboons_bass_tootvessel_seen == true && bass_room == true)
        {
            if (GlobalVariables.localsave.progression_bass_awakenings < 4)
            {
                diagindex = 600;
            }
            else if (GlobalVariables.localsave.progression_bass_awakenings >= 4 && GlobalVariables.localsave.progression_trombone_champ == true && GlobalVariables.localsave.lore_dump_baboon_bass == true)
            {
                GlobalVariables.localsave.lore_dump_baboon_bass = false;
                saveanim.animateSave();
                SaverLoader.updateSavedGame();
                diagindex = 654321;
            }
            else if (GlobalVariables.localsave.progression_bass_awakenings >= 4 && GlobalVariables.localsave.progression_trombone_champ == true && GlobalVariables.localsave.lore_dump_baboon_bass == false)
            {
                diagindex = 7654321;
            }
            else if (GlobalVariables.localsave.progression_bass_awakenings >= 4 && GlobalVariables.localsave.progression_trombone_champ == false)
            {
                diagindex = 6002;
            }
        }

        bpc.makeBaboonFace("BabFaceEyesOpen");
        bpc.mouthopen();
        if (bass_room == false)
        {
            // The baboon rises from -14.5 to 4.4 over 0.5 s. Dialogue and startMusic both begin 2
            // s later, after the rise.
            LeanTween.moveLocalY(bab_obj, 4.4f, 0.5f).setEaseOutQuint();
        } else
        {
            LeanTween.moveLocalY(ham_bab_obj, 4.4f, 0.5f).setEaseOutQuint();
        }
        Invoke("playDiag", 2f);
        Invoke("startMusic", 2f);




        sfx[2].Play();
    }
    void popDownBaboon()
    {
        // Lowers the active baboon back to -14.5, fades the subtitle, and closes the hatch one
        // second later.
        sfx[0].Play();
        if (bass_room == false)
        {
            LeanTween.moveLocalY(bab_obj, -14.5f, 0.5f).setEaseOutQuint();
        } else
        {
            LeanTween.moveLocalY(ham_bab_obj, -14.5f, 0.5f).setEaseOutQuint();
        }
        
        LeanTween.alphaCanvas(diagsubcanvas, 0f, 0.25f).setEaseInOutQuart();
        Invoke("closeHatch", 1f);
    }

    void closeHatch()
    {
        // Stops the sound startMusic began. Resetting knocks to 4 and clearing hatchstate lets the
        // next knock reopen the hatch at once whenever 5 or fewer knocks are required.
        sfx[4].Stop();
        hatchknocks = 4;
        hatchstate = false;
        hatchnolock.SetActive(true);
        hatchopen.SetActive(false);
        hatchnolock.transform.localScale = new Vector3(0.44f, 0.72f, 1f);
        LeanTween.scaleY(hatchnolock, 0.42f, 0.25f).setEaseOutBounce();
        sfx[0].Play();
    }

    //faceanim

    void dtxt(string dtext, int nextaction)
    {
        // The full text is set first and ForceUpdateCanvases rebuilds the layout, so
        // cachedTextGenerator reports this line's line count. The subtitle sits at y = -46 + 29
        // per line; two lines give 12.
        diagsub.text = dtext;
        Canvas.ForceUpdateCanvases();
        int diagtextNumLines = diagsub.cachedTextGenerator.lines.Count;
        diagsub.gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -46 +(diagtextNumLines*29), 0);
        // Emptied again so the addWord coroutines can refill it word by word.
        diagsub.text = "";
        showDialogueGUI(true);
        // About one babble per eight characters; a 50-character line gives floor(6.0) = 6.
        babbler.doBabbles(Mathf.FloorToInt(dtext.Length * 0.12f));
        fulld = "";
        // Each space-separated word gets its own coroutine, delayed 0.03 s times its index, so a
        // 10-word line is complete at 0.27 s.
        string[] pieces = dtext.Split(' ');
        int ii = 0;
        foreach (string piece in pieces)
        {

            StartCoroutine(addWord(piece, ii));
            ii += 1;
        }

        // The next state is stored now, while the text is still appearing, so the continue button
        // or popup always leads to nextaction.
        diagindex = nextaction;
        // The continue button appears after 0.024 s per character (1.2 s for 50 characters), and
        // the talking animation runs 0.021 s per character (1.05 s).
        Invoke("contDiag", dtext.Length*0.024f);
        float animtimerhuh = dtext.Length * 0.021f;
        bpc.talk(animtimerhuh);
        
    }
    IEnumerator addWord(string word, int delayTime)
    {
        // Waits its share of the stagger, then appends the word and a space to fulld and shows the
        // whole string so far.
        float delTime = delayTime*0.03f;
        yield return new WaitForSeconds(delTime);
        fulld = fulld + word + " ";
        diagsub.text = fulld;
    }

    void doneWithDiag()
    {
        // Sets the bored face and fades the subtitle out over 0.45 s.
        bpc.makeBaboonFace("BabFaceBored");
        LeanTween.alphaCanvas(diagsubcanvas, 0f, 0.45f).setEaseInOutQuart();
        Debug.Log("DONE with dialogue chain.");
    }
    // Update is called once per frame
    void Update()
    {
        Vector3 mpos = Input.mousePosition;
        float multiplier = 0.16f;
        float xmod = mpos.x / Screen.width;
        float ymod = mpos.y / Screen.height;
        if (ymod < 0)
        {
            ymod = 0;

        }
        else if (ymod > 1)
        {
            ymod = 1;

        }
        if (xmod < 0)
        {
            xmod = 0;

        }
        else if (xmod > 1)
        {
            xmod = 1;
        }
        ymod = ymod - 0.7f;
        ymod = ymod * multiplier;
        xmod = xmod - 0.17f;
        xmod = xmod * multiplier;

        //tootvessel stuffe
        if (tootbtndown == true && numtoots >= num_to_donate && numtoots > 0 && readytodonate == true && tootsdonated < maxtoots)
        {
            // Donation while the button is held, checked in order. With room left and at least one
            // step of currency, count frames and tick once the timer passes the limit. Case 2 is a
            // full vessel, case 3 a balance below one step, and case 4 an empty balance.
            donatetimer += Time.deltaTime;
            if (donatetimer > donatelimit)
            {
                donateToots();
            }
        }
        else if (tootbtndown == true && numtoots >= num_to_donate && numtoots > 0 && readytodonate == true && tootsdonated >= maxtoots)
        {
            // Full vessel: particles stop and the hold is dropped, so the button must be pressed
            // again.
            stopDonateParticleEffects();
            tootbtndown = false;
            resetDonationStuff();
            //hit donate limit.
        }
        else if (tootbtndown == true && numtoots < num_to_donate && numtoots > 0 && readytodonate == true)
        {
            // Example: with 30 toots left and a step of 50, the step becomes 30 and the next tick
            // brings the balance to 0.
            num_to_donate = numtoots;
            donatetimer += Time.deltaTime;
            if (donatetimer > donatelimit)
            {
                donateToots();
            }
        }
        else if (tootbtndown == true && numtoots == 0 && readytodonate == true)
        {
            // With nothing left, sfx[9] plays once and the hold is dropped, so the sound does not
            // repeat every frame.
            playSfx(9);
            tootbtndown = false;
            resetDonationStuff();
        }
        // Escape is ignored from hitDonateLimit until doneWithChestScene.
        if (Input.GetKeyDown(KeyCode.Escape) && user_can_leave == true)
        {
            returnToHome();
        }
    }
    void playSfx(int sfxi)
    {
        sfx[sfxi].Play();
    }

    void fadeOutSprite(SpriteRenderer sp, float startingalpha, float duration)
    {
        // Tweens alpha from startingalpha to 0 and writes white with that alpha on each update, so
        // any other tint on the sprite is replaced.
        LeanTween.value(startingalpha, 0, duration).setEaseInOutQuad().setOnUpdate((float val) =>
        {
            sp.color = new Color(1, 1, 1, val);
        });
    }

    void resetDonationStuff()
    {
        // Everything a new hold needs from scratch: glow ramp at 0, particles off, step delay at
        // 0.07 and timer at 0.
        totalholdtimer = 0f;
        stopDonateParticleEffects();
        donatelimit = maxdonatelimit;
        donatetimer = 0f;
    }

    void setBarPos()
    {
        // Float division maps the fill onto x from -345 (empty) to 0 (full); 375 of 750 gives 0.5
        // and x -172.5.
        float percent = (float)tootsdonated / maxtoots;
        barfillrect.anchoredPosition3D = new Vector3(-345f + (345f*percent), 0, 0);
    }
    public void doneWithChestScene()
    {
        // Public end of the chest sequence. It brings the back button back to 0.7 scale, allows
        // Escape again, relights the rims from the saved awakening count and fades the rainbow out
        // over 4 s.
        LeanTween.scale(backbtn, new Vector3(0.7f, 0.7f, 1f), 0.5f).setEaseOutQuart();
        user_can_leave = true;
        if (bass_room == false)
        {
            rims_lit = GlobalVariables.localsave.progression_treble_awakenings;
        } else if (bass_room == true)
        {
            rims_lit = GlobalVariables.localsave.progression_bass_awakenings;
        }
        lightTootvesselRims();

        ParticleSystem rainbow_parts_fuck = rainbowparts;
        var rainbow_emission_fuck = rainbow_parts_fuck.emission;
        rainbow_emission_fuck.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
        LeanTween.alphaCanvas(rainbowcg, 0f, 4f).setEaseInQuart();
        // The baboon reacts one second later through babTalkAfterChest.
        Invoke("babTalkAfterChest", 1f);
    }

    void babTalkAfterChest()
    {

        // Below 4 awakenings the vessel stays offered (3000 or 5000). At 4 or more it is hidden
        // and the closing lines run (4000 or 6000).
        if (bass_room == false)
        {
            if (GlobalVariables.localsave.progression_treble_awakenings < 4)
            {
                diagindex = 3000;
            }
            else if (GlobalVariables.localsave.progression_treble_awakenings >= 4)
            {
                hideTootStuff();
                diagindex = 4000;
            }
        }
        else if (bass_room == true)
        {

            if (GlobalVariables.localsave.progression_bass_awakenings < 4)
            {
                diagindex = 5000;
            }
            else
            {
                hideTootStuff();
                diagindex = 6000;
            }
        }
        playDiag();
        
    }
    //oMG HIT DONATE LIMIT
    void hitDonateLimit()
    {
        // Runs on the tick that fills the vessel. It locks leaving, shrinks the back button, stops
        // the music source, plays sfx[14], starts rainbow particles at 10 per second, and blocks
        // further donation. The awakening line starts 4 s later at state 2000.
        user_can_leave = false;
        LeanTween.scale(backbtn, new Vector3(0.0001f, 0.0001f, 0.0001f), 0.5f).setEaseInQuart();
        stopMusic();
        sfx[14].Play();
        ParticleSystem rainbow_parts_fuck = rainbowparts;
        var rainbow_emission_fuck = rainbow_parts_fuck.emission;
        rainbow_emission_fuck.rateOverTime = new ParticleSystem.MinMaxCurve(10f);
        LeanTween.alphaCanvas(rainbowcg, 0.85f, 2f);
        stopDonateParticleEffects();
        readytodonate = false;
        diagindex = 2000;
        Invoke("playDiag", 4f);
        
    }

    void startChestPhase()
    {
        //we par-TEE
        ParticleSystem theseparts = noteparticles;
        // Particle modules are handles into the particle system, so changing these local copies,
        // including inside the lambda, changes noteparticles itself.
        var noteparts = theseparts.emission;
        var part_main = noteparticles.main;
        // Room-specific sound and note colour: cyan for treble, pinkish red for bass.
        if (bass_room == false)
        {
            sfx[11].Play();
            part_main.startColor = new Color(38f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
        }
        else
        {
            sfx[12].Play();
            part_main.startColor = new Color(243f / 255f, 56f / 255f, 90f / 255f, 255f / 255f);
        }
        // A burst of 40 notes per second, ramped linearly to 0 over 2 s after a 1 s delay.
        noteparts.rateOverTime = new ParticleSystem.MinMaxCurve(40f);
        LeanTween.value(40f, 0f, 2f).setDelay(1f).setEaseLinear().setOnUpdate((float val) =>
        {
            noteparts.rateOverTime = new ParticleSystem.MinMaxCurve(val);
        });
        // Stretches the vessel to 1.25 wide, then eases it back to 0.87 starting at 0.55 s.
        LeanTween.scaleX(tootvesselgo, 1.25f, 0.5f).setEaseOutQuint();
        LeanTween.scaleX(tootvesselgo, 0.87f, 0.5f).setDelay(0.55f).setEaseInQuart();


        // Chest timeline: it grows in over 0.9 s at (2.5, 0, 8). From 1 s to 4 s it glides to (0,
        // -0.5, 8) while spinning 720 degrees around Y. At 4.1 s it moves toward the camera to (0,
        // 1, -0.5), arriving at 4.6 s.
        chestobj.SetActive(true);
        chestobj.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        LeanTween.scale(chestobj, new Vector3(1f, 1f, 1f), 0.9f).setEaseOutBounce();
        chestobj.transform.localPosition = new Vector3(2.5f, 0.0f, 8f);
        chestobj.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        LeanTween.moveLocal(chestobj, new Vector3(0f, -0.5f, 8f), 3f).setEaseInOutQuint().setDelay(1f);
        LeanTween.rotateAroundLocal(chestobj, new Vector3(0f, 1f,0f), 720, 3f).setEaseInOutQuint().setDelay(1f);
        LeanTween.moveLocal(chestobj, new Vector3(0f, 1f, -0.5f), 0.5f).setEaseInQuint().setDelay(4.1f);

        // Delayed to 4 s to match the end of the spin.
        sfx[13].PlayDelayed(4f);


        // Flash sprites fade over 5 s and 4 s, and only when reduced flashing is off.
        if (GlobalVariables.localsettings.acc_reduceflashing == false)
        {
            fxobj.SetActive(true);
            SpriteRenderer fadespr = fxobj.transform.GetChild(0).GetComponent<SpriteRenderer>();
            SpriteRenderer glowspr = fxobj.transform.GetChild(1).GetComponent<SpriteRenderer>();
            fadeOutSprite(fadespr, 1f, 5f);
            fadeOutSprite(glowspr, 1f, 4f);
        }

        // Hands over at 5.25 s, after the chest has reached the camera.
        Invoke("openChestCanvas", 5.25f);
    }
    void openChestCanvas()
    {
        // Empties the vessel bar for the next awakening, removes the chest and flash objects, and
        // starts ChestOpening's unlock animation.
        tootsdonated = 0;
        setBarPos();
        chestobj.SetActive(false);
        fxobj.SetActive(false);
        chestscript.startUnlockAnim();
    }
    void stopDonateParticleEffects()
    {
        
        ParticleSystem glow_parts = glowparts;
        var glow_emission = glow_parts.emission;
        var donate_emission = donateparts.emission;

        // Setting both rates to 0 stops new particles; ones already emitted keep playing out.
        glow_emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
        donate_emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
    }

    void donateToots()
    {
        if (bass_room == false)
        {
            sfx[5].Play();
        } else if (bass_room == true)
        {
            // Bass ticks pick one of six fart sources and a pitch from 1 + (-50..99) × 0.006, i.e.
            // 0.7 to about 1.59.
            int i = Random.Range(0, 6);
            fartsfx[i].pitch = 1f + (Random.Range(-50, 100) * 0.006f);
            fartsfx[i].Play();
            //do the lol thing.
        }
        Debug.Log("DONATING " + num_to_donate);
        tootsdonated += num_to_donate;
        // An overshoot is clamped. In the treble room a fill of 2480 plus 50 gives 2530; the fill
        // becomes 2500 and hitDonateLimit runs.
        if (tootsdonated >= maxtoots)
        {
            hitDonateLimit();
            tootsdonated = maxtoots;
        }
        else
        {
            // The glow ramp grows per tick, not per frame. At 60 fps each tick adds about 0.015,
            // so ten ticks give about 0.15 and 12 glow particles per second; about 67 ticks reach
            // the cap of 80.
            totalholdtimer += Time.deltaTime * 0.9f;
            if (totalholdtimer > 1)
            {
                totalholdtimer = 1f;
            }
            ParticleSystem glow_parts = glowparts;
            var glow_emission = glow_parts.emission;


            var donate_emission = donateparts.emission;

            if (GlobalVariables.localsettings.acc_reduceflashing == false)
            {
                glow_emission.rateOverTime = new ParticleSystem.MinMaxCurve(totalholdtimer * 80f);
            }
            donate_emission.rateOverTime = new ParticleSystem.MinMaxCurve(25f);

            // A quick squash to 0.89, settling to 0.87 over 0.06 s, gives each tick a visible
            // pulse.
            tootvesselr.localScale = new Vector3(0.89f, 0.89f, 1f);
            LeanTween.scale(tootvesselgo, new Vector3(0.87f, 0.87f, 1f), 0.06f);

        }
        // Restarts the tick timer and subtracts the full step from the balance, even when the fill
        // was clamped, then updates the bar and text.
        donatetimer = 0f;
        numtoots = numtoots - num_to_donate;
        setBarPos();
        setTootText(true);
    }

    void setTootText(bool bounce)
    {
        // "n0" adds group separators (1500 shows as 1,500 with English formatting); a balance of
        // exactly 1 gets the singular word.
        if (bass_room == false)
        {
            if (numtoots == 1)
            {
                toottext.text = numtoots.ToString("n0") + " toot";
            }
            else
            {
                toottext.text = numtoots.ToString("n0") + " toots";
            }
        } else if (bass_room == true)
        {
            if (numtoots == 1)
            {
                toottext.text = numtoots.ToString("n0") + " turd";
            }
            else
            {
                toottext.text = numtoots.ToString("n0") + " turds";
            }
        }
    }

    public void tootBtnDown()
    {
        // Preloads the timer with the full limit so the first donation happens on the next frame
        // instead of after a delay.
        donatelimit = maxdonatelimit;
        donatetimer = donatelimit;
        tootbtndown = true;
    }
    public void tootBtnUp()
    {
        // Release clears the glow ramp, particles and timer before dropping the hold.
        resetDonationStuff();
        tootbtndown = false;
    }

}
