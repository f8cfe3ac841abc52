/*
 * Runs the card collection scene: it loads the saved 50-card collection into a clickable grid and
 * routes every click through the integer screenstate, so only handlers whose state matches act.
 * Buying sacks flows buyPack → confirmation or multi-purchase panel → showSackCanvas → sack clicks
 * → four flipped cards → continue, repeating per chosen sack before returning to browsing. A
 * zoomed card can be turded (copies into turds) or built (turds into a copy), and a candle button
 * summons a demon dialogue that asks for three cards. Timed steps are chained with Invoke and
 * LeanTween callbacks, and changes are written back through tryToSaveCollection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardSceneController : MonoBehaviour
{
    /// <summary>
    /// Set on the first valid back press so repeated presses or Escape cannot start a second fade
    /// and scene load.
    /// </summary>
    public bool clicked_back = false;
    public ChestOpening unlockwindowscript;
    public GameObject fadeoutpanel;
    public SaveIconAnimator saveanim;
    public GameObject sfxobj;
    /// <summary>
    /// Replaced in Start by the AudioSources on the first child of sfxobj; indices 0-4 are the sack
    /// clicks, 5 a card flip, 6 cards leaving, 7 the sack drop and 8 the purchase.
    /// </summary>
    AudioSource[] bagsfx = new AudioSource[9];
    AudioSource[] candlesfx = new AudioSource[2];
    /// <summary>
    /// Replaced in Start by the AudioSources found on child 2 of sfxobj, so the array length here
    /// has no effect on which indices exist.
    /// </summary>
    public AudioSource[] sfx_buttons = new AudioSource[5];
    AudioSource[] sfx_shakecard = new AudioSource[2];
    AudioSource bgmus1;
    AudioSource bgmus2;
    AudioSource bgmus3;
    AudioSource sfx_summoning;

    /// <summary>
    /// Working copies of the saved balances; handlers change these and tryToSaveCollection writes
    /// them back.
    /// </summary>
    public int currency_toots, currency_turds;
    /// <summary>
    /// Price of one sack in toots; sacks affordable are computed by integer division, e.g. 1500 /
    /// 499 = 3.
    /// </summary>
    int pack_cost = 499;
    /// <summary>
    /// Price in turds of building one copy of the zoomed card.
    /// </summary>
    int card_cost = 399;
    /// <summary>
    /// Per-card state by card index 0-49: 0 means never owned, a positive value is the number of
    /// copies held, and -1 means the card was owned but every copy was turded or handed to the
    /// demon.
    /// </summary>
    int[] cardstatus = new int[50];
    /// <summary>
    /// The three card indices the demon currently asks for, loaded from and saved with the
    /// collection.
    /// </summary>
    public int[] demonask = new int[3];
    public int screenstate = 1; // 1:cardbrowse 2:openedcard 4:flippedcards 999:nothing 5:sack
    //1: view all cards, can press a card to enlarge it
    //2: view full size of one card. can unlock deluxe, or click stats
    //4: view four flipped over cards after opening a pack

    int numcards_turded = 1;

    public GameObject cardflash;
    public SpriteRenderer cardflashsprite;
    public ParticleSystem turdparts1;
    public ParticleSystem turdparts2;
    public ParticleSystem turdparts3;
    public ParticleSystem turdbuildparts1;
    public ParticleSystem turdbuildparts2;
    public SpriteRenderer turdbrownglow;

    public GameObject scenetitle;
    public CanvasGroup currencycanvasgroup;
    public Text tootcounter;
    public Text turdcounter;
    public Text num_sacks_afford;

    public GameObject secretbutton;
    /// <summary>
    /// Counts knocks on the zoomed secret card; reaching 10 leaves for a secret scene and 11 marks
    /// that the trip has started.
    /// </summary>
    int secretknocks = 0;
    AudioSource[] secretsfx = new AudioSource[5];

    /// <summary>
    /// True while the confirmation or multi-purchase panel is up; grid hover and card clicks are
    /// ignored during that time.
    /// </summary>
    bool confirmcanvasopen = false;
    /// <summary>
    /// Action key stored by showConfirmationCanvas and dispatched later by clickConfirmationOK or
    /// clickConfirmationCancel; an empty key makes the panel a plain notice.
    /// </summary>
    string confirmationaction = "";
    public Text confirmwarningtext;
    public Text[] confirmationbuttons = new Text[2];
    public GameObject confirmcanvasobj;
    public CanvasGroup confirmcanvasgrp;
    public GameObject confirmpanel;
    public RectTransform confirmok;
    public RectTransform confirmcancel;

    public CanvasGroup multipurchase_btn_plus;
    public CanvasGroup multipurchase_btn_minus;
    string[] multipurchase_exclamations = { "yow!", "wow!", "amazing!", "congrats!", "WHOA!", "ahh!", "holy crap!", "incredible!", "Huh!" };
    /// <summary>
    /// Upper bound of the pack selector, capped at 10 by showMultiPurchaseCanvas.
    /// </summary>
    int multipurchase_maxpacks = 2;
    public Text multipurchase_hero_text;
    /// <summary>
    /// Number of sacks being bought; showSackCanvas deducts this many and moveAwayOpenedCards keeps
    /// opening sacks until this many are done.
    /// </summary>
    int multipurchase_chosenpacks = 1;
    public GameObject purchasemultiplecanvasobj;
    public CanvasGroup purchasemultiplecanvasgrp;
    public GameObject purchasemultiplepanel;
    /// <summary>
    /// Sacks already opened in the current purchase; reset to 0 by showSackCanvas.
    /// </summary>
    int multipurchase_opened_sacks = 0;
    public Text multipurchase_text;
    Text multipurchase_textshadow;

    public ParticleSystem demonappearpuff;
    public GameObject demonbutton;
    public GameObject demoncanvas;
    public CanvasGroup demoncanvasgroup;
    public GameObject demonbody;
    public GameObject demonsummonbody;
    public PentagramEffect demonsummonscript;
    public DemonDialogue ddiag;
    public Image[] demoncardimages = new Image[3];
    public GameObject demonbg;
    public GameObject candlespark;
    /// <summary>
    /// Click energy for the candle, raised by clickSummonDemon and drained by one per second in
    /// Update.
    /// </summary>
    public float demonsummon = 0.0f;
    /// <summary>
    /// Threshold demonsummon must exceed to open the demon, rerolled to 5-9 after each summon.
    /// </summary>
    int num_demon_summon = 0;
    public bool talkedalready = false;

    public GameObject gridparent;
    public GameObject smallgridcard;

    /// <summary>
    /// Grid arrays filled in parallel by makeCardGrid, so index i in each refers to card i.
    /// </summary>
    GameObject[] allgridcards = new GameObject[50];
    SpriteRenderer[] allgridsprites = new SpriteRenderer[50];
    GridCardScript[] allgridcardscripts = new GridCardScript[50];

    public Sprite[] allgridspriterefs = new Sprite[50];
    public Sprite[] alllargespriterefs = new Sprite[50];

    /// <summary>
    /// 10 cards per row gives a 10 by 5 grid for the 50 cards.
    /// </summary>
    int cardsperrow = 10;
    float cardxspacing = 1.2f;
    float cardyspacing = 1.68f;

    float shakecount = 0.0f;
    public ParticleSystem cardparticles;
    public ParticleSystem cardparticles2;

    public GameObject largecard;
    public GameObject largecardshine;
    public SpriteRenderer largecardimg;
    public GameObject cardbg1;
    public GameObject cardbg2;
    public GameObject blackbg;
    TextMesh largecardnum;

    /// <summary>
    /// Caps the centred horizontal mouse offset that tilts the zoomed card.
    /// </summary>
    float maxmousepos = 0.5f;

    public GameObject largecardcanvasobj;
    public Canvas largecardcanvas;
    public Text popupbtncounter;

    /// <summary>
    /// Index of the card shown large; turding, building and the secret knocks all act on this card.
    /// </summary>
    public int zoomedcard = 1;
    /// <summary>
    /// Running index used while the grid is built; makeCardGrid assumes it and the x/y counters
    /// start at zero.
    /// </summary>
    int cardcounter = 0;
    public Sprite blankgridsprite;
    public Sprite blanklargecardsprite;
    /// <summary>
    /// Counts flips of the four opened cards; reset to 0 after the fourth.
    /// </summary>
    int numflippedcards = 0;
    int cardxcounter = 0;
    int cardycounter = 0;

    public GameObject openingcardsparent;
    float opencardsrotatetimer = 0.0f;
    public GameObject flippybg;
    public GameObject flippybgdots;
    public GameObject opencard1;
    public GameObject opencard2;
    public GameObject opencard3;
    public GameObject opencard4;
    public SpriteRenderer opcspr1;
    public SpriteRenderer opcspr2;
    public SpriteRenderer opcspr3;
    public SpriteRenderer opcspr4;
    CardOpeningScript ocs1;
    CardOpeningScript ocs2;
    CardOpeningScript ocs3;
    CardOpeningScript ocs4;
    /// <summary>
    /// The four distinct card indices drawn from the current sack.
    /// </summary>
    public int[] boughtcards = new int[4];
    SpriteRenderer[] opcsprs = new SpriteRenderer[4];
    public TextMesh[] opcnums = new TextMesh[4];
    public GameObject opencardscontinue;
    CanvasGroup opencardscontinuecg;

    public GameObject bgdots;
    public GameObject bgwave;
    public GameObject bgredwave;

    public ParticleSystem sackp;
    public GameObject sackcanvas;
    public CanvasGroup sackcg;
    public GameObject thesack;
    public ParticleSystem coinp;
    public ParticleSystem cointp;
    /// <summary>
    /// Clicks on the current sack; the fifth click opens it.
    /// </summary>
    int sackclickcount = 0;
    public Text clicksacktext;


    // Start is called before the first frame update
    void Start()
    {
        // Random.Range with integer bounds excludes the top, so the first shake of a secret card
        // comes after 4 to 9 seconds.
        shakecount = Random.Range(4, 10);

        // The fade panel starts full size and collapses vertically over half a second, revealing
        // the scene; hideFadePanel then disables it.
        fadeoutpanel.SetActive(true);
        fadeoutpanel.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
        LeanTween.scaleY(fadeoutpanel, 0.001f, 0.5f).setEaseInQuart();
        Invoke("hideFadePanel", 0.5f);
        // Background layers scroll on endless clamped loops for the life of the scene.
        LeanTween.moveLocalY(bgdots, -352f, 0.5f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocalY(bgwave, 6f, 2f).setEaseLinear().setLoopClamp();
        LeanTween.moveLocal(bgredwave, new Vector3(377f, 218f, 0f), 4f).setEaseLinear().setLoopClamp();

        flippybgdots.SetActive(false);

        opencardscontinue.SetActive(false);

        LeanTween.scale(scenetitle, new Vector3(1.03f, 1.03f, 1f), 1f).setEaseInBounce().setLoopPingPong();

        // Integer Random.Range(1, 6) yields 1-5, so the first summon threshold is 5 to 9.
        num_demon_summon = 4 + Mathf.FloorToInt(Random.Range(1, 6));

        openingcardsparent.SetActive(true);

        // Audio sources are found by child position under sfxobj: 0 sack sounds, 1 the three music
        // tracks, 2 buttons, 3 summoning, 4 candle, 5 secret knocks and 6 card shakes; reordering
        // those children changes which sound plays.
        bagsfx = sfxobj.transform.GetChild(0).gameObject.transform.GetComponents<AudioSource>();
        sfx_buttons = sfxobj.transform.GetChild(2).gameObject.transform.GetComponents<AudioSource>();
        AudioSource[] bgmusobjs = new AudioSource[2];
        bgmusobjs = sfxobj.transform.GetChild(1).gameObject.transform.GetComponents<AudioSource>();
        bgmus1 = bgmusobjs[0];
        bgmus2 = bgmusobjs[1];
        bgmus3 = bgmusobjs[2];
        bgmusobjs = null;

        // The browse track and the zoom track both start now with the zoom track silent, so later
        // switches are volume crossfades through fadeMus rather than restarts.
        bgmus1.Play();
        bgmus2.Play();
        bgmus2.volume = 0f;

        // Shake sounds come from child 6, which sits after the candle and secret children in the
        // hierarchy.
        sfx_shakecard = sfxobj.transform.GetChild(6).gameObject.transform.GetComponents<AudioSource>();
        sfx_summoning = sfxobj.transform.GetChild(3).GetComponent<AudioSource>();
        candlesfx = sfxobj.transform.GetChild(4).gameObject.transform.GetComponents<AudioSource>();
        secretsfx = sfxobj.transform.GetChild(5).gameObject.transform.GetComponents<AudioSource>();

        ocs1 = opencard1.GetComponent<CardOpeningScript>();
        ocs2 = opencard2.GetComponent<CardOpeningScript>();
        ocs3 = opencard3.GetComponent<CardOpeningScript>();
        ocs4 = opencard4.GetComponent<CardOpeningScript>();
        opcsprs[0] = opcspr1;
        opcsprs[1] = opcspr2;
        opcsprs[2] = opcspr3;
        opcsprs[3] = opcspr4;

        largecardnum = largecard.transform.GetChild(2).GetComponent<TextMesh>();

        multipurchase_textshadow = multipurchase_text.gameObject.transform.GetChild(0).GetComponent<Text>();

        opencardscontinuecg = opencardscontinue.transform.GetComponent<CanvasGroup>();

        sackcanvas.SetActive(false);
        // The flip background is parked far below view and faded out until a sack is opened.
        flippybg.transform.localPosition = new Vector3(0f, -999f, 6f);
        LeanTween.alpha(flippybg, 0f, 0.1f).setDelay(0.1f);
        opencard1.transform.localPosition = new Vector3(-8.5f, 15f, 0f);
        opencard2.transform.localPosition = new Vector3(-4.25f, 15f, 0f);
        opencard3.transform.localPosition = new Vector3(0f, 15f, 0f);
        opencard4.transform.localPosition = new Vector3(4.25f, 15f, 0f);
        // The four opened cards wait above the screen turned 180 degrees on Y, back side out,
        // until showFlippyCards brings them in.
        opencard1.transform.eulerAngles = new Vector3(-8f, 180f, 0f);
        opencard2.transform.eulerAngles = new Vector3(-8f, 180f, 0f);
        opencard3.transform.eulerAngles = new Vector3(-8f, 180f, 0f);
        opencard4.transform.eulerAngles = new Vector3(-8f, 180f, 0f);
        largecardshine.SetActive(false);
        largecardimg.color = new Color(1f, 1f, 1f, 0f);
        largecardcanvasobj.SetActive(false);
        confirmcanvasobj.SetActive(false);
        purchasemultiplecanvasobj.SetActive(false);
        // The large card is shrunk almost to nothing so clickCard can grow it into view.
        largecard.transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0001f);

        // The demon waits off to the right at x 15; openDemonCanvas slides it to 5.75.
        demonbody.transform.localPosition = new Vector3(15f, -4.35f, 10f);
        if (GlobalVariables.screenratio == "1610") {
            demonbody.transform.localScale = new Vector3(0.615f, 0.615f, 1f);
        }
        demoncanvasgroup.alpha = 0f;
        demoncanvas.SetActive(false);

        // The collection must be loaded before the welcome notice so the grid and counters exist
        // behind it.
        tryToLoadCollection();
        // The welcome notice is shown once: the flag is cleared and saved before it appears.
        if (GlobalVariables.localsave.first_time_in_cards) {
            GlobalVariables.localsave.first_time_in_cards = false;
            SaverLoader.updateSavedGame();
            saveanim.animateSave();
            showConfirmationCanvas("Welcome to your collection! Play the main game to earn toots, and then spend them on Tromboner Cards! Can you collect all 50?", "", false, true, false);
        }
    }

    void hideFadePanel()
    {
        fadeoutpanel.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Drains summon energy by elapsed time and clamps at zero, so candle clicks must come
        // quickly to pass the threshold.
        if (demonsummon > 0) {
            demonsummon -= Time.deltaTime;
        } else if (demonsummon < 0) {
            demonsummon = 0;
        }

        // Browsing: Escape goes back and owned secret cards shake, unless the demon canvas is
        // open.
        if (screenstate == 1) {
            if (demoncanvas.activeSelf == false) {
                if (Input.GetKeyDown(KeyCode.Escape)) {
                    clickBack();
                }

                // Each time the timer runs out it is reset to 7-12 seconds, whether or not a
                // secret card is owned.
                shakecount -= Time.deltaTime;
                if (shakecount <= 0) {
                    shakecount = Random.Range(7, 13);
                    // Only cards 22 and 45 take part; when both are owned one is picked at random
                    // from the list.
                    if (cardstatus[22] > 0 || cardstatus[45] > 0) {
                        List<int> poss_cards = new List<int> { };
                        if (cardstatus[22] > 0) {
                            poss_cards.Add(22);
                        }
                        if (cardstatus[45] > 0) {
                            poss_cards.Add(45);
                        }
                        int whichsecretcard = Random.Range(0, poss_cards.Count);
                        GameObject thecard = allgridcards[poss_cards[whichsecretcard]];
                        // Four ping-pong loops give a quick rattle: a small lift plus random X and
                        // Y tilts up to 20 degrees.
                        LeanTween.moveLocalY(thecard, thecard.transform.localPosition.y + 0.05f, 0.04f).setEaseOutQuart().setLoopCount(4).setLoopPingPong();
                        LeanTween.rotateX(thecard, Random.Range(-20, 20), 0.05f).setEaseOutQuart().setLoopCount(4).setLoopPingPong();
                        LeanTween.rotateY(thecard, Random.Range(-20, 20), 0.05f).setEaseOutQuart().setLoopCount(4).setDelay(0.1f).setLoopPingPong();
                        AudioSource which_clicker = sfx_shakecard[0];
                        // Values 51-99 pass, so the second shake sound plays on 49 of 100 rolls.
                        if (Random.Range(0, 100) > 50) {
                            which_clicker = sfx_shakecard[1];
                        }
                        which_clicker.pitch = 1.0f + Random.Range(-0.2f, 0.2f);
                        which_clicker.Play();
                        which_clicker = null;
                        poss_cards = null;
                    }
                }
            }
        } else if (screenstate == 2) {
            // Escape closes the zoomed card only when no confirmation panel is in front of it.
            if (Input.GetKeyDown(KeyCode.Escape)) {
                if (confirmcanvasobj.activeSelf == false) {
                    clickCloseButton();
                }
            }

            cardbg1.transform.Rotate(new Vector3(0f, 0f, -20f * Time.deltaTime));
            cardbg2.transform.Rotate(new Vector3(0f, 0f, -20f * Time.deltaTime));

            // Mouse position is centred to -0.5..0.5 of the screen and clamped on X; at the right
            // edge mouse_x is 0.5, giving a -45 degree yaw, while the top edge gives a 12.5 degree
            // pitch.
            float mouse_x = (Input.mousePosition.x / Screen.width) - 0.5f;
            if (mouse_x < -maxmousepos) {
                mouse_x = -maxmousepos;
            } else if (mouse_x > maxmousepos) {
                mouse_x = maxmousepos;
            }
            float mouse_y = (Input.mousePosition.y / Screen.height) - 0.5f;
            largecard.transform.eulerAngles = new Vector3(mouse_y * 25, mouse_x * -90, 0f);
        } else if (screenstate == 99){
            // State 99 is the locked state used during turd, build and secret animations; the card
            // backdrops keep spinning but input is ignored.
            cardbg1.transform.Rotate(new Vector3(0f, 0f, -20f * Time.deltaTime));
            cardbg2.transform.Rotate(new Vector3(0f, 0f, -20f * Time.deltaTime));
        }
    }

    /// <summary>
    /// Leaves to the home scene: slides the title off, stops all music, closes the fade panel and
    /// loads the scene one second later.
    /// </summary>
    public void clickBack()
    {
        if (screenstate == 1 && clicked_back == false) {
            clicked_back = true;
            LeanTween.moveLocalX(scenetitle, -810, 0.25f).setEaseInQuart();
            bgmus1.Stop();
            bgmus2.Stop();
            bgmus3.Stop();
            sfx_buttons[1].Play();
            // Plays button sound index 5 of the array filled from child 2 in Start.
            sfx_buttons[5].Play();
            fadeoutpanel.SetActive(true);
            fadeoutpanel.transform.localScale = new Vector3(2.0f, 0.001f, 1.0f);
            LeanTween.scaleY(fadeoutpanel, 2.0f, 0.35f).setEaseInQuart();
            // The one-second delay lets the 0.35 s fade finish before the scene changes.
            Invoke("loadHomeScene", 1f);
        }
    }

    /// <summary>
    /// Saves the game, stops music and closes the fade, then loads the named secret scene after 4.5
    /// seconds; any name other than the two handled only saves and fades.
    /// </summary>
    void goToSecretScene(string scenename)
    {
        saveanim.animateSave();
        SaverLoader.updateSavedGame();
        bgmus1.Stop();
        bgmus2.Stop();
        bgmus3.Stop();
        fadeoutpanel.SetActive(true);
        fadeoutpanel.transform.localScale = new Vector3(2.0f, 0.001f, 1.0f);
        LeanTween.scaleY(fadeoutpanel, 2.0f, 0.35f).setEaseInQuart();
        if (scenename == "tootvessel") {
            Invoke("loadTurdvessel", 4.5f);
        }
        else if (scenename == "lock") {
            Invoke("loadLockScene", 4.5f);
        }
    }

    void loadTurdvessel()
    {
        // Sets a global scene value before loading; LeanTween.cancelAll stops tweens that still
        // point at objects of this scene.
        GlobalVariables.tootscene = "bass";
        LeanTween.cancelAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene("tootvessel");
    }

    void loadLockScene()
    {
        LeanTween.cancelAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene("lock");
    }

    void loadHomeScene()
    {
        // Cancels all tweens first so looping background tweens do not run against destroyed
        // objects.
        LeanTween.cancelAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene("home");
    }

    void testChest()
    {
        unlockwindowscript.startUnlockAnim();
    }

    /// <summary>
    /// Copies the collection, balances and demon request out of GlobalVariables.localsave, decides
    /// whether the candle button appears, then builds the grid, paints it and writes the counters;
    /// the grid must exist before setGridSprites runs.
    /// </summary>
    void tryToLoadCollection()
    {
        SavedCardCollection sc = GlobalVariables.localsave;
        cardstatus = sc.cardcollectionstatus;
        currency_toots = sc.currency_toots;
        currency_turds = sc.currency_turds;
        demonask = sc.demonask;
        sc = null;

        // Any non-zero status counts, so cards that were given away or turded to -1 still count
        // toward the 12 needed for the candle.
        int num_cards_owned = 0;
        for (int i = 0; i < 50; i++) {
            if (cardstatus[i] != 0) {
                num_cards_owned += 1;
            }
        }
        if (num_cards_owned >= 12) {
            Debug.Log("Player has " + num_cards_owned + " cards (>=12). SHOWING candle button.");
            demonbutton.SetActive(true);
        } else {
            Debug.Log("Player has " + num_cards_owned + " cards (<12). Hiding candle button.");
            demonbutton.SetActive(false);
        }

        makeCardGrid();
        setGridSprites();
        setTootsAndTurds();
    }

    /// <summary>
    /// Picks three distinct cards for the demon by shuffling 0-49 and taking the first three.
    /// </summary>
    void genDemonAsk()
    {
        int[] nums = new int[50];
        for (int i = 0; i < 50; i++) {
            nums[i] = i;
        }
        nums = ShuffleArray(nums);
        for (int i = 0; i < 3; i++) {
            demonask[i] = nums[i];
            Debug.Log("demon ask " + (i + 1) + ": " + demonask[i]);
        }
    }

    /// <summary>
    /// True only when each of the three asked cards has at least one copy; a status of 0 or -1
    /// fails.
    /// </summary>
    public bool checkDemonAsk() //CHECK if have 3 demon cards
    {
        bool winner = false;
        int a = cardstatus[demonask[0]];
        int b = cardstatus[demonask[1]];
        int c = cardstatus[demonask[2]];
        if (a > 0 && b > 0 && c > 0) {
            winner = true;
        }
        Debug.Log("DOES PLAYER HAVE THE 3 DEMON CARDS?: " + winner);
        return winner;
    }

    /// <summary>
    /// True only when every one of the 50 statuses is at least 1; stops at the first card lacking a
    /// copy.
    /// </summary>
    public bool checkDemonAskFinal()
    {
        bool winner = true;
        for (int i = 0; i < 50; i++) {
            if (cardstatus[i] < 1) {
                winner = false;
                break;
            }
        }
        Debug.Log("DOES PLAYER HAVE ALLLLL 50 CARDS?: " + winner);
        return winner;
    }

    /// <summary>
    /// Takes one copy of each asked card, or of every card once progression_demon_sets reaches 6; a
    /// card that drops to 0 becomes -1 so it shows as previously owned, then the grid is repainted.
    /// </summary>
    public void giveDemonCards()  //Called WHEN giving cards. IF Last set, give each card (modulo 50) NOT just 3 cards.
    {
        if (GlobalVariables.localsave.progression_demon_sets < 6) {
            cardstatus[demonask[0]] -= 1;
            cardstatus[demonask[1]] -= 1;
            cardstatus[demonask[2]] -= 1;
            if (cardstatus[demonask[0]] == 0) { cardstatus[demonask[0]] = -1; }
            if (cardstatus[demonask[1]] == 0) { cardstatus[demonask[1]] = -1; }
            if (cardstatus[demonask[2]] == 0) { cardstatus[demonask[2]] = -1; }
        } else {
            for (int i = 0; i < 50; i++) {
                cardstatus[i] -= 1;
                if (cardstatus[i] == 0) {
                    cardstatus[i] = -1;
                }
            }
        }
        setGridSprites();
    }

    /// <summary>
    /// Draws a new demon request that shares no card with the current one: the 47 other indices are
    /// collected, shuffled and the first three taken. This assumes the current three are distinct,
    /// as genDemonAsk and this method produce.
    /// </summary>
    public void switchDemonAsk()
    {
        int[] nums = new int[47];
        int pos = 0;
        for (int i = 0; i < 50; i++) {
            if (i != demonask[0] && i != demonask[1] && i != demonask[2]) {
                nums[pos] = i;
                pos++;
            }
        }
        nums = ShuffleArray(nums);
        for (int i = 0; i < 3; i++) {
            demonask[i] = nums[i];
            Debug.Log("*NEW* demon ask " + (i + 1) + ": " + demonask[i]);
        }
        // Refreshes the demon card images and saves, then repaints the grid two seconds later.
        setDemonCardImages();
        tryToSaveCollection();
        Invoke("setGridSprites", 2f);
    }

    /// <summary>
    /// Writes the toot and turd counters and how many sacks the toots cover; "n0" adds thousands
    /// separators, e.g. 12345 toots shows as 12,345.
    /// </summary>
    public void setTootsAndTurds()
    {
        // Integer division already floors, e.g. 998 / 499 = 2 sacks and 997 / 499 = 1.
        int numpacks = Mathf.FloorToInt(currency_toots / pack_cost);
        if (numpacks == 0) {
            num_sacks_afford.text = "(You can't afford any sacks!)";
        } else if (numpacks == 1) {
            num_sacks_afford.text = "(You can afford one sack)";
        } else {
            num_sacks_afford.text = "(You can afford " + Mathf.FloorToInt(currency_toots / pack_cost).ToString("n0") + " sacks)";
        }
        tootcounter.text = currency_toots.ToString("n0") + " Toots";
        turdcounter.text = currency_turds.ToString("n0") + " Turds";
    }

    /// <summary>
    /// Opens the shared confirmation panel: stores clickaction for the OK and Cancel handlers, sets
    /// the button labels and text, and places the buttons. lowerbutton drops the buttons from -20
    /// to -36 for longer messages.
    /// </summary>
    void showConfirmationCanvas(string warningtext, string clickaction, bool twobuttons, bool lowerbutton, bool multi_turd)
    {
        // For the multi-turd prompt, OK reads "Just one" and Cancel reads "All duplicates";
        // clickConfirmationOK and clickConfirmationCancel act on those meanings.
        if (multi_turd) {
            confirmationbuttons[0].text = "Just one";
            confirmationbuttons[1].text = "All duplicates";
        } else {
            confirmationbuttons[0].text = "OKAY";
            confirmationbuttons[1].text = "CANCEL";
        }
        sfx_buttons[0].Play();
        confirmcanvasopen = true;
        confirmationaction = clickaction;
        confirmwarningtext.text = warningtext;
        confirmcanvasobj.SetActive(true);
        confirmcanvasgrp.alpha = 0f;
        confirmpanel.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        LeanTween.alphaCanvas(confirmcanvasgrp, 1f, 0.15f).setEaseOutQuint();
        LeanTween.scale(confirmpanel, new Vector3(1f, 1f, 1f), 0.2f).setEaseOutQuint();
        float buttonheight = -20f;
        if (lowerbutton) {
            buttonheight = -36f;
        }
        // With one button, OK is centred and Cancel is moved to 9000, 9000, off the panel.
        if (twobuttons) {
            confirmok.anchoredPosition3D = new Vector3(-70, buttonheight, 0);
            confirmcancel.anchoredPosition3D = new Vector3(70, buttonheight, 0);
        } else {
            confirmok.anchoredPosition3D = new Vector3(0, buttonheight, 0);
            confirmcancel.anchoredPosition3D = new Vector3(9000, 9000, 0);
        }
    }

    /// <summary>
    /// Opens the pack-count selector starting at one pack and marks the panel as open so grid input
    /// stops.
    /// </summary>
    void showMultiPurchaseCanvas(int maxpacks)
    {
        // The message shows the full affordable count, while the selector below is capped at 10;
        // with 25 affordable the text says 25 but the choice only reaches 10.
        multipurchase_hero_text.text = multipurchase_exclamations[Mathf.FloorToInt(Random.Range(0, multipurchase_exclamations.Length))] + " You can afford " + maxpacks + " packs.\nHow many would you like to buy?";
        if (maxpacks > 10) {
            maxpacks = 10;
        }
        setMultiPurchaseCounter(1);
        multipurchase_maxpacks = maxpacks;
        multipurchase_chosenpacks = 1;
        sfx_buttons[0].Play();
        confirmcanvasopen = true;
        purchasemultiplecanvasobj.SetActive(true);
        purchasemultiplecanvasgrp.alpha = 0f;
        purchasemultiplepanel.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        LeanTween.alphaCanvas(purchasemultiplecanvasgrp, 1f, 0.15f).setEaseOutQuint();
        LeanTween.scale(purchasemultiplepanel, new Vector3(1f, 1f, 1f), 0.2f).setEaseOutQuint();
    }

    public void clickMultiPurchaseMinus()
    {
        clickMultiPurchase(-1);
    }

    public void clickMultiPurchasePlus()
    {
        clickMultiPurchase(1);
    }

    /// <summary>
    /// Steps the chosen pack count by dir and wraps around: with a maximum of 3, plus from 3 gives
    /// 1 and minus from 1 gives 3. The panel gets a small squash-and-settle bounce after each
    /// press.
    /// </summary>
    void clickMultiPurchase(int dir)
    {
        multipurchase_chosenpacks += dir;

        if (multipurchase_chosenpacks < 1) { //WRAP AROUND
            multipurchase_chosenpacks = multipurchase_maxpacks;
        } else if (multipurchase_chosenpacks > multipurchase_maxpacks) {
            multipurchase_chosenpacks = 1;
        }

        // After the wrap the value lies in 1..max, so the counter refreshes with the normal click
        // sound.
        if (multipurchase_chosenpacks > multipurchase_maxpacks) {
            multipurchase_chosenpacks = multipurchase_maxpacks;
            sfx_buttons[6].Play();
        } else if (multipurchase_chosenpacks < 1) {
            multipurchase_chosenpacks = 1;
            sfx_buttons[6].Play();
        } else {
            sfx_buttons[0].Play();
            setMultiPurchaseCounter(multipurchase_chosenpacks);
        }

        // Cancels the running panel tween so repeated presses restart the bounce from the squashed
        // scale.
        LeanTween.cancel(purchasemultiplepanel);
        purchasemultiplepanel.transform.localScale = new Vector3(1.01f, 1.05f, 1f);
        LeanTween.scale(purchasemultiplepanel, new Vector3(1f, 1f, 1f), 0.2f).setEaseOutQuint();
    }

    /// <summary>
    /// Sets the number in both the text and its shadow child and restarts a 0.12 s squash-to-normal
    /// pop.
    /// </summary>
    void setMultiPurchaseCounter(int num)
    {
        LeanTween.cancel(multipurchase_text.gameObject);
        multipurchase_text.gameObject.transform.localScale = new Vector3(2f, 3f, 1f);
        LeanTween.scale(multipurchase_text.gameObject, new Vector3(1f, 1f, 1f), 0.12f).setEaseOutQuint();
        multipurchase_text.text = num.ToString();
        multipurchase_textshadow.text = num.ToString();
    }

    /// <summary>
    /// Backing out of buying restores the browse music that buyPack faded out.
    /// </summary>
    public void clickMultiPurchaseCancel()
    {
        sfx_buttons[0].Play();
        fadeMus(1, false);
        fadeMus(0, true);
        hideMultiPurchasePanel();
    }

    /// <summary>
    /// Starts the purchase with the pack count chosen in the selector.
    /// </summary>
    public void clickMultiPurchaseOK()
    {
        sfx_buttons[2].Play();
        hideMultiPurchasePanel();
        showSackCanvas();
    }

    void hideMultiPurchasePanel()
    {
        confirmcanvasopen = false;
        purchasemultiplecanvasobj.SetActive(false);
        purchasemultiplecanvasgrp.alpha = 0f;
    }

    /// <summary>
    /// Hands the collection, demon request and balances to SaverLoader, shows the save icon and
    /// checks achievements one second later.
    /// </summary>
    public void tryToSaveCollection()
    {
        Debug.Log("---Called tryToSaveCollection---");
        SaverLoader.updateCardCollection(demonask, cardstatus, currency_toots, currency_turds);
        saveanim.animateSave();
        Invoke("checkCheevos", 1f);
    }

    /// <summary>
    /// Counts non-zero statuses in the saved collection; when all 50 have ever been owned,
    /// including ones now at -1, CARD_CHAMP is set.
    /// </summary>
    void checkCheevos()
    {
        int num_cards_owned = 0;
        for (int i = 0; i < 50; i++) {
            if (GlobalVariables.localsave.cardcollectionstatus[i] != 0) {
                num_cards_owned += 1;
            }
        }
        if (num_cards_owned >= 50) {
            AchievementSetter.setAchievement("CARD_CHAMP");
        }
    }

    /// <summary>
    /// Builds the 50 grid cards once. Each card gets its index and this controller, so its clicks
    /// and hovers call back here. Layout is column i % 10 and row i / 10 with narrower spacing on
    /// the 16:10 layout.
    /// </summary>
    void makeCardGrid()
    {
        if (GlobalVariables.screenratio == "1610") {
            cardxspacing = 1.09f;
            cardyspacing = 1.6f;
        }
        for (int i = 0; i < 50; i++) {
            // Card 23, for example, lands at column 3, row 2: x = 3 * 1.2 = 3.6 and y = -2 * 1.68
            // = -3.36.
            GameObject tempcard = Instantiate(smallgridcard, new Vector3(cardxspacing * cardxcounter, cardyspacing * -cardycounter, 0.0f), Quaternion.identity, gridparent.transform);
            allgridcards[cardcounter] = tempcard;
            tempcard.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            // Cards grow in one after another, 0.015 s apart, so the last starts 0.735 s after the
            // first.
            LeanTween.scale(tempcard, new Vector3(1f, 1f, 1f), 0.25f).setDelay(i * 0.015f).setEaseOutQuad();
            SpriteRenderer tempcardsprite = tempcard.GetComponent<SpriteRenderer>();
            GridCardScript gcs = tempcard.GetComponent<GridCardScript>();
            gcs.myindex = i;
            gcs.csc = this;
            allgridcardscripts[cardcounter] = gcs;
            allgridsprites[cardcounter] = tempcardsprite;

            tempcard = null;
            tempcardsprite = null;
            cardcounter++;
            cardxcounter++;

            // After the tenth card in a row the column resets and the row moves down.
            if (cardxcounter > cardsperrow - 1) {
                cardxcounter = 0;
                cardycounter++;
            }
        }

        if (GlobalVariables.screenratio == "1610") {
            gridparent.transform.position = new Vector3(-7.0f, 2.85f, 0);
        } else {
            gridparent.transform.position = new Vector3(-7.75f, 2.85f, 0);
        }
    }

    /// <summary>
    /// Hover feedback for a grid card: grows and tilts it on enter and restores it on exit, only
    /// while browsing with no panel or unlock window open.
    /// </summary>
    public void mouseOverGridCard(int cardindex, bool over)
    {
        if (screenstate == 1 && confirmcanvasopen == false && unlockwindowscript.screenopen == false) {
            GameObject gridcard = allgridcards[cardindex];
            if (over) {
                LeanTween.scale(gridcard, new Vector3(1.1f, 1.1f, 1.1f), 0.06f).setEaseOutQuad();
                LeanTween.rotateZ(gridcard, 5.0f, 0.06f).setEaseOutQuad();

            } else if (!over) {
                LeanTween.scale(gridcard, new Vector3(1f, 1f, 1f), 0.06f).setEaseOutQuad();
                LeanTween.rotateZ(gridcard, 0.0f, 0.06f).setEaseOutQuad();
            }
            gridcard = null;
        }
    }

    /// <summary>
    /// Knocks on the zoomed card. On owned card 22 or 45 each knock pops the card larger and plays
    /// a rising knock; the tenth locks the screen and leaves for that card's secret scene. Any
    /// other card just bounces.
    /// </summary>
    public void clickSecretButton()
    {
        if ((zoomedcard == 22 && cardstatus[22] > 0) || (zoomedcard == 45 && cardstatus[45] > 0)) {
            if (secretknocks < 10) {
                LeanTween.cancel(largecard);
                if (!GlobalVariables.localsettings.acc_reduceflashing) {
                    // The pop grows by 0.03 per knock, from 1.1 up to 1.37, or by 0.01 from 1.03
                    // when reduced flashing is on.
                    largecard.transform.localScale = new Vector3(1.1f + (secretknocks * 0.03f), 1.1f + (secretknocks * 0.03f), 0.01f);
                } else {
                    largecard.transform.localScale = new Vector3(1.03f + (secretknocks * 0.01f), 1.03f + (secretknocks * 0.01f), 0.01f);
                }
                LeanTween.scale(largecard, new Vector3(1f, 1f, 1f), 0.25f).setEaseOutBounce();
                float increment = secretknocks;
                // Knock volume climbs as (k + 3) * 0.04, from 0.12 to 0.48, and pitch as 1 + k /
                // 20, from 1.0 to 1.45.
                secretsfx[0].volume = (secretknocks + 3) * 0.04f;
                secretsfx[0].pitch = 1f + (increment / 20);
                secretsfx[0].Play();
                secretknocks += 1;
            }
            // Setting the counter to 11 keeps this from firing again while the scene change is
            // pending.
            if (secretknocks == 10) {
                screenstate = 99;
                secretknocks = 11;
                if (zoomedcard == 22) {
                    goToSecretScene("tootvessel");
                } else if (zoomedcard == 45) {
                    goToSecretScene("lock");
                }
            }
        } else {
            sfx_buttons[0].Play();
            LeanTween.cancel(largecard);
            largecard.transform.localScale = new Vector3(1.05f, 1.05f, 1f);
            LeanTween.scale(largecard, new Vector3(1f, 1f, 1f), 0.25f).setEaseOutBounce();
        }
    }

    /// <summary>
    /// Opens card cardindex in the zoomed view (state 2): switches music, resets the grid card,
    /// sets the art and copy count from its status, and grows the large card in with particles.
    /// </summary>
    public void clickCard(int cardindex)
    {
        if (screenstate == 1 && confirmcanvasopen == false && demoncanvas.activeSelf == false && unlockwindowscript.screenopen == false) {
            sfx_buttons[2].Play();
            // Crossfades from the browse track to the zoom track.
            fadeMus(0, false);
            fadeMus(1, true);
            screenstate = 2;
            largecard.SetActive(true);

            GameObject gridcard = allgridcards[cardindex];
            LeanTween.scale(gridcard, new Vector3(1f, 1f, 1f), 0.06f).setEaseOutQuad();
            LeanTween.rotateZ(gridcard, 0.0f, 0.06f).setEaseOutQuad();

            zoomedcard = cardindex;
            int owned = cardstatus[cardindex];
            // Calls the hover exit, though it only acts in state 1 and the state was already set
            // to 2.
            mouseOverGridCard(cardindex, false);

            largecardshine.SetActive(true);
            largecardcanvasobj.SetActive(true);

            // Unowned cards show the blank art as a faint black silhouette with no number; owned
            // and former cards show their art and number (index + 1).
            if (owned == 0) {
                largecardshine.SetActive(false);
                largecardnum.text = "";
                largecardimg.sprite = blanklargecardsprite;
                largecardimg.color = new Color(0f, 0f, 0f, 0.15f);
            } else {
                largecardnum.text = (cardindex + 1).ToString();
                largecardimg.sprite = alllargespriterefs[cardindex];
                largecardimg.color = new Color(1f, 1f, 1f, 1f);
            }

            secretknocks = 0;
            if (!GlobalVariables.localsettings.acc_reduceflashing) {
                cardparticles.Play();
            }
            // The second particle system is cleared and started at 60 per second; closing the card
            // sets the rate back to 0.
            cardparticles2.Clear();
            var mbemp1 = cardparticles2.emission;
            mbemp1.rateOverTime = 60.0f;
            cardparticles2.Play();
            // With reduced flashing the card starts at 0.9 instead of almost nothing, so the
            // grow-in is gentler.
            if (!GlobalVariables.localsettings.acc_reduceflashing) {
                largecard.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            } else {
                largecard.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            LeanTween.scale(largecard, new Vector3(1f, 1f, 1f), 0.5f).setEaseOutQuint();
            // Former cards (-1) are drawn at 0.1 alpha without shine, unowned at 0.75 and owned at
            // full alpha.
            if (owned < 0) {
                largecardshine.SetActive(false);
                LeanTween.alpha(largecard, 0.1f, 0.01f).setEaseOutQuint();
            } else if (owned > 0) {
                LeanTween.alpha(largecard, 1.0f, 0.01f).setEaseOutQuint();
            } else if (owned == 0) {
                LeanTween.alpha(largecard, 0.75f, 0.01f).setEaseOutQuint();
            }
            LeanTween.alpha(cardbg1, 0.5f, 0.5f).setEaseOutQuint();
            LeanTween.alpha(cardbg2, 0.5f, 0.5f).setEaseOutQuint();
            LeanTween.alpha(blackbg, 1.0f, 0.5f).setEaseOutQuint();

            setLargeCardText(owned);

            gridcard = null;
        }
    }

    /// <summary>
    /// Refreshes the large card after a build; unlike clickCard it draws an unowned card as solid
    /// black and a former card at 0.25 alpha.
    /// </summary>
    void setLargeCardArt(int cardindex)
    {
        int owned = cardstatus[cardindex];
        if (owned == 0) {
            largecardimg.sprite = blanklargecardsprite;
            largecardimg.color = new Color(0f, 0f, 0f, 1f);
        } else {
            largecardimg.sprite = alllargespriterefs[cardindex];
            largecardimg.color = new Color(1f, 1f, 1f, 1f);
        }
        LeanTween.cancel(largecard);
        LeanTween.scale(largecard, new Vector3(1f, 1f, 1f), 0.5f).setEaseOutQuint();
        if (owned < 0) {
            LeanTween.alpha(largecard, 0.25f, 0.01f).setEaseOutQuint();
        } else if (owned > 0) {
            LeanTween.alpha(largecard, 1.0f, 0.01f).setEaseOutQuint();
        } else if (owned == 0) {
            LeanTween.alpha(largecard, 0.75f, 0.01f).setEaseOutQuint();
        }
    }

    /// <summary>
    /// Writes the ownership line under the zoomed card from a status value: copies owned, not
    /// owned, or owned in the past for negative values.
    /// </summary>
    void setLargeCardText(int owned)
    {
        if (owned > 1) {
            popupbtncounter.text = "You own " + owned + " copies of this card.";
        } else if (owned == 1) {
            popupbtncounter.text = "You own 1 copy of this card.";
        } else if (owned == 0) {
            popupbtncounter.text = "You do not own this card.";
        } else if (owned < 0) {
            popupbtncounter.text = "You used to own this card.";
        }
    }

    /// <summary>
    /// Repaints all 50 grid cards from cardstatus. Each card's circle and pentagram markers are
    /// reset first, then unowned cards get the blank sprite at half-alpha black, owned cards their
    /// art, and cards at -1 their art at 0.2 alpha.
    /// </summary>
    public void setGridSprites()
    {
        for (int i = 0; i < 50; i++) {
            SpriteRenderer tempsprite = allgridsprites[i];
            GridCardScript gcs = allgridcardscripts[i];
            gcs.setCircle(0);
            gcs.setPenta();
            if (cardstatus[i] == 0) {
                tempsprite.sprite = blankgridsprite;
                tempsprite.color = new Color(0f, 0f, 0f, 0.5f);
            } else if (cardstatus[i] > 0) {
                tempsprite.sprite = allgridspriterefs[i];
                tempsprite.color = new Color(1f, 1f, 1f, 1f);
                // The copy circle only appears for duplicates, e.g. a status of 3 shows 3.
                if (cardstatus[i] > 1) {
                    gcs.setCircle(cardstatus[i]);
                }
            } else if (cardstatus[i] == -1) {
                tempsprite.sprite = allgridspriterefs[i];
                tempsprite.color = new Color(1f, 1f, 1f, 0.2f);
            }
            tempsprite = null;
            gcs = null;
        }
    }

    public void mouseOverGenericBtn(int whichbtn, bool over)
    {
        Debug.Log("ok");
    }

    public void mouseOutGenericBtn(int whichbtn, bool over)
    {
        Debug.Log("bye");
    }

    public void mouseOverOpeningCard(int whichcard, bool over)
    {
    }

    /// <summary>
    /// Reveals one of the four opened cards: its art fades in over half a second and its number
    /// turns black. The fourth flip locks input and shows the Continue button.
    /// </summary>
    public void clickOpeningCard(int whichcard)
    {
        if (screenstate == 4) {
            SpriteRenderer tempsprite = opcsprs[whichcard];
            // Alpha is set to zero first so the fade always starts from invisible.
            tempsprite.color = new Color(1f, 1f, 1f, 0f);
            LeanTween.alpha(tempsprite.gameObject, 1f, 0.5f);
            opcnums[whichcard].color = new Color(0f, 0f, 0f, 1f);
            bagsfx[5].Play();
            numflippedcards += 1;
            Debug.Log(numflippedcards + " flipped");
            // The flip counter resets here, ready for the next sack.
            if (numflippedcards >= 4) {
                screenstate = 999;
                numflippedcards = 0;
                Invoke("showContinueButton", 0.1f);
            }
        }
    }

    /// <summary>
    /// Starts a purchase from the browse state. With exactly one affordable sack it asks for
    /// confirmation with "buypack"; with more it opens the selector; with too few toots it shows a
    /// notice.
    /// </summary>
    public void buyPack()
    {
        if (screenstate == 1 && currency_toots >= pack_cost) {
            // For example 1200 toots / 499 = 2 sacks, which opens the selector, while 600 gives 1
            // and opens the plain confirmation.
            int num_sacks_available = Mathf.FloorToInt(currency_toots / pack_cost);
            Debug.Log("Player can afford " + num_sacks_available + " packs");

            fadeMus(0, false);
            fadeMus(1, true);

            // Single purchases set the pack count to 1 here because showSackCanvas deducts
            // pack_cost times this count.
            if (num_sacks_available == 1) {
                multipurchase_chosenpacks = 1;
                showConfirmationCanvas("Are you sure you want to spend " + pack_cost.ToString("n0") + " toots to purchase a sack of cards?", "buypack", true, false, false);
            } else if (num_sacks_available > 1) {
                showMultiPurchaseCanvas(num_sacks_available); //To make sure they don't spend toots they don't have    
            }
        } else if (screenstate == 1 && currency_toots < pack_cost) {
            showConfirmationCanvas("You don't have enough toots to buy a sack.\nPlay the main game to earn toots!", "", false, false, false);
        }
    }

    /// <summary>
    /// Each candle click adds 1 or 2 (integer range 1-2) to the summon energy. Passing the
    /// threshold plays the big spark, rerolls the threshold, resets the energy and opens the demon;
    /// otherwise a small spark plays. With threshold 7, about five quick clicks are needed, since
    /// energy drains one per second.
    /// </summary>
    public void clickSummonDemon()
    {
        if (screenstate == 1) {
            demonsummon += Random.Range(1, 3);
            LeanTween.cancel(candlespark);
            if (demonsummon > num_demon_summon) {
                candlesfx[1].Play();
                LeanTween.scale(candlespark, new Vector3(2f, 2f, 1f), 0.02f);
                LeanTween.scale(candlespark, new Vector3(0.01f, 0.01f, 1f), 0.4f).setEaseInQuart().setDelay(0.02f);
                num_demon_summon = 4 + Mathf.FloorToInt(Random.Range(1, 6));
                demonsummon = 0f;
                openDemonCanvas();
            } else {
                candlesfx[0].Play();
                LeanTween.scale(candlespark, new Vector3(0.03f, 0.03f, 1f), 0.02f);
                LeanTween.scale(candlespark, new Vector3(0.01f, 0.01f, 1f), 0.2f).setDelay(0.02f);
            }
        }
    }

    /// <summary>
    /// Pops the three requested cards in one after another, 0.15 s apart, starting from almost zero
    /// scale.
    /// </summary>
    public void showDemonCards()
    {
        setGridSprites(); //TO CHECK IF ANY DEMON CARDS HAVE BEEN GIVEN. IF SO, SHOW THEIR DIM BLUE STATE ON SELECTION SCREEN
        demoncardimages[0].gameObject.SetActive(true);
        demoncardimages[1].gameObject.SetActive(true);
        demoncardimages[2].gameObject.SetActive(true);
        demoncardimages[0].gameObject.transform.localScale = new Vector3(0.001f, 0.001f, 1f);
        demoncardimages[1].gameObject.transform.localScale = new Vector3(0.001f, 0.001f, 1f);
        demoncardimages[2].gameObject.transform.localScale = new Vector3(0.001f, 0.001f, 1f);
        LeanTween.scale(demoncardimages[0].gameObject, new Vector3(1f, 1f, 1f), 0.2f).setEaseOutBounce();
        LeanTween.scale(demoncardimages[1].gameObject, new Vector3(1f, 1f, 1f), 0.2f).setDelay(0.15f).setEaseOutBounce();
        LeanTween.scale(demoncardimages[2].gameObject, new Vector3(1f, 1f, 1f), 0.2f).setDelay(0.3f).setEaseOutBounce();
    }

    /// <summary>
    /// Shrinks the three request cards with staggered delays and disables them once the last shrink
    /// is done, 0.4 s later.
    /// </summary>
    public void hideDemonCards()
    {
        LeanTween.scale(demoncardimages[0].gameObject, new Vector3(0.001f, 0.001f, 1f), 0.15f).setEaseInQuart();
        LeanTween.scale(demoncardimages[1].gameObject, new Vector3(0.001f, 0.001f, 1f), 0.15f).setDelay(0.1f).setEaseInQuart();
        LeanTween.scale(demoncardimages[2].gameObject, new Vector3(0.001f, 0.001f, 1f), 0.15f).setDelay(0.2f).setEaseInQuart();
        Invoke("killDemonCards", 0.4f);
    }

    void killDemonCards()
    {
        demoncardimages[0].gameObject.SetActive(false);
        demoncardimages[1].gameObject.SetActive(false);
        demoncardimages[2].gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the three demon request cards with their art and a coloured "(you own n)" line; counts
    /// of 0 or -1 are shown as 0 in red, owned counts in green. The cards are left disabled until
    /// showDemonCards.
    /// </summary>
    void setDemonCardImages()
    {
        Text demoncard1text = demoncardimages[0].gameObject.transform.GetChild(0).GetComponent<Text>();
        Text demoncard2text = demoncardimages[1].gameObject.transform.GetChild(0).GetComponent<Text>();
        Text demoncard3text = demoncardimages[2].gameObject.transform.GetChild(0).GetComponent<Text>();
        int status1 = cardstatus[demonask[0]];
        int status2 = cardstatus[demonask[1]];
        int status3 = cardstatus[demonask[2]];
        string colpre1 = "<color=#7DE86D>";  //Green if own
        string colpre2 = "<color=#7DE86D>"; 
        string colpre3 = "<color=#7DE86D>";
        if (status1 <= 0) {
            status1 = 0;
            colpre1 = "<color=#F3385A>";   //Red is not own
        }
        if (status2 <= 0) {
            status2 = 0;
            colpre2 = "<color=#F3385A>";
        }
        if (status3 <= 0) {
            status3 = 0;
            colpre3 = "<color=#F3385A>";
        }
        demoncard1text.text = colpre1 + "(you own " + status1 + ")</color>";
        demoncard2text.text = colpre2 + "(you own " + status2 + ")</color>";
        demoncard3text.text = colpre3 + "(you own " + status3 + ")</color>";
        demoncard1text = null;
        demoncard2text = null;
        demoncardimages[0].sprite = alllargespriterefs[demonask[0]];
        demoncardimages[1].sprite = alllargespriterefs[demonask[1]];
        demoncardimages[2].sprite = alllargespriterefs[demonask[2]];
        demoncardimages[0].gameObject.SetActive(false);
        demoncardimages[1].gameObject.SetActive(false);
        demoncardimages[2].gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the demon scene: switches from the browse track to the demon track, fades the canvas
    /// in, slides the demon to 5.75, snaps the backdrop into place and starts the dialogue two
    /// seconds later.
    /// </summary>
    void openDemonCanvas()
    {
        fadeMus(0, false);
        fadeMus(2, true);

        demoncanvas.SetActive(true);
        demonappearpuff.Play();
        setDemonCardImages();
        LeanTween.alphaCanvas(demoncanvasgroup, 1f, 0.25f);
        LeanTween.moveLocalX(demonbody, 5.75f, 0.65f).setEaseOutQuint();
        LeanTween.moveLocal(demonbg, new Vector3(-100f, -22f, 0f), 0.01f).setEaseInOutQuart();
        LeanTween.rotateZ(demonbg, 7f, 0.01f).setEaseInOutQuart();
        ddiag.initiateDemonDialogue();
        Invoke("startDemonDiag", 2.0f);
    }

    /// <summary>
    /// Chooses the dialogue id from the saved progression: sets 0 covers first meeting or a first
    /// request, 1-5 may play a one-time lore dialogue at sets 2 and 4, 6 has its own id, and 7
    /// depends on the lore flag and the trombone champ flag. One-time dialogues clear their flag
    /// and save before starting.
    /// </summary>
    void startDemonDiag()
    {
        if (GlobalVariables.localsave.progression_demon_sets == 0) { //IF NEVER GIVEN ANY CARDS
            if (!GlobalVariables.localsave.progression_demon_met) { //FIRST TIME OPENING DEMON BYE
                GlobalVariables.localsave.progression_demon_met = true;
                AchievementSetter.setAchievement("CARD_FRIEND");
                SaverLoader.updateSavedGame();
                saveanim.animateSave();
                ddiag.startDiag(1);
            } else {
                //SHOW SCREEN WITH 3 CARD IDEAS
                ddiag.startDiag(2);
            }
        } else if (GlobalVariables.localsave.progression_demon_sets > 0 && GlobalVariables.localsave.progression_demon_sets < 6) {
            // The lore flag is cleared here and at set 4, so a lore dialogue plays only when the
            // flag has been set again.
            if (GlobalVariables.localsave.lore_dump_demon == true && GlobalVariables.localsave.progression_demon_sets == 2) {  //DUMP DIAG No.1
                GlobalVariables.localsave.lore_dump_demon = false;
                SaverLoader.updateSavedGame();
                saveanim.animateSave();
                ddiag.startDiag(4561230);
            } else if (GlobalVariables.localsave.lore_dump_demon == true && GlobalVariables.localsave.progression_demon_sets == 4) { //DUMP DIAG No.2
                GlobalVariables.localsave.lore_dump_demon = false;
                SaverLoader.updateSavedGame();
                saveanim.animateSave();
                ddiag.startDiag(65432650);

            } else {
                //SHOW SCREEN WITH NEW CARDS IDEAS
                ddiag.startDiag(200);
            }
        } else if (GlobalVariables.localsave.progression_demon_sets == 6) { //FIRST TIME GIVEN FINAL SET
            // Set 6 uses its own dialogue id; set values above 7 start no dialogue.
            ddiag.startDiag(300);
        } else if (GlobalVariables.localsave.progression_demon_sets == 7) {
            if (GlobalVariables.localsave.lore_dump_demon == true && GlobalVariables.localsave.progression_trombone_champ) {  //DUMP DIAG No.3
                GlobalVariables.localsave.lore_dump_demon = false;
                SaverLoader.updateSavedGame();
                saveanim.animateSave();
                ddiag.startDiag(7341852);
            } else if (GlobalVariables.localsave.lore_dump_demon == false && GlobalVariables.localsave.progression_trombone_champ) { 
                ddiag.startDiag(11215);
            } else if (GlobalVariables.localsave.lore_dump_demon == true && !GlobalVariables.localsave.progression_trombone_champ) { //DUMP DIAG No.4
                GlobalVariables.localsave.lore_dump_demon = false;
                SaverLoader.updateSavedGame();
                saveanim.animateSave();
                ddiag.startDiag(98745661);
            } else {
                ddiag.startDiag(400);
            }
        }
    }

    /// <summary>
    /// Pops the demon from a quarter scale up to 0.65, or to 0.615 on the 16:10 layout to match
    /// Start.
    /// </summary>
    public void popDemonBody()
    {
        demonbody.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
        LeanTween.scale(demonbody, new Vector3(0.65f, 0.65f, 1f), 0.2f).setEaseOutBack();
        if (GlobalVariables.screenratio == "1610") {
            LeanTween.scale(demonbody, new Vector3(0.615f, 0.615f, 1f), 0.2f).setEaseOutBack();
        }
    }

    /// <summary>
    /// Returns to browsing: the browse music fades back in, the demon track stops and the demon
    /// slides off to x 15.
    /// </summary>
    public void hideDemonCanvas()
    {
        fadeMus(0, true);
        fadeMus(2, false);
        LeanTween.alphaCanvas(demoncanvasgroup, 0f, 0.25f);
        LeanTween.moveLocalX(demonbody, 15f, 0.15f).setEaseInQuint();
        demoncanvas.SetActive(false);
    }

    public void showUnlockable()
    {
        unlockwindowscript.startUnlockAnim();
    }

    /// <summary>
    /// Plays the summoning sequence: the demon track stops, the backdrop swings to a new angle, the
    /// summoned body rises from below after half a second while the demon leaves, and the pentagram
    /// script runs its own animation.
    /// </summary>
    public void doSummonAnim()
    {
        fadeMus(2, false);
        sfx_summoning.Play();
        LeanTween.moveLocal(demonbg, new Vector3(-350f, 80f, 0f), 0.5f).setEaseInOutQuart();
        LeanTween.rotateZ(demonbg, 0f, 0.5f).setEaseInOutQuart();
        demonsummonbody.transform.localPosition = new Vector3(0f, -10f, 10f);
        LeanTween.moveLocalY(demonsummonbody, -3.92f, 0.5f).setDelay(0.5f).setEaseInOutQuint();
        LeanTween.moveLocalX(demonbody, 15f, 0.5f).setEaseInQuint();
        demonsummonscript.doAnim();
    }

    void fadeCurrencyCanvas(float fadeval)
    {
        // Fades the toot and turd panel; hidden while cards are flipped and shown again
        // afterwards.
        LeanTween.alphaCanvas(currencycanvasgroup, fadeval, 0.2f).setEaseInOutQuart();
    }

    /// <summary>
    /// Draws four distinct cards by shuffling 0-49 and taking the first four, so one sack never
    /// holds the same card twice. Each drawn card gets its art and number and gains a copy.
    /// </summary>
    void pickRandomCards()
    {
        int[] nums = new int[50];
        for (int i = 0; i < 50; i++) {
            nums[i] = i;
        }
        nums = ShuffleArray(nums);
        for (int i = 0; i < 4; i++) {
            boughtcards[i] = nums[i];
            Debug.Log("Player got card #" + (boughtcards[i] + 1) + " from sack!");
            opcsprs[i].sprite = alllargespriterefs[boughtcards[i]];
            opcnums[i].text = (nums[i] + 1).ToString();
            // A former card at -1 would reach 0 here, so it is set to 1: one copy owned.
            cardstatus[boughtcards[i]] += 1;
            if (cardstatus[boughtcards[i]] == 0) {
                cardstatus[boughtcards[i]] = 1;
            }
        }
    }

    /// <summary>
    /// Shuffles in place and returns the same array. Each position t swaps with a random position
    /// from t to the end; integer Random.Range excludes the top, so the last index is reachable but
    /// not past it.
    /// </summary>
    int[] ShuffleArray(int[] intarray)
    {
        for (int t = 0; t < intarray.Length; t++) {
            int tmp = intarray[t];
            int r = Random.Range(t, intarray.Length);
            intarray[t] = intarray[r];
            intarray[r] = tmp;
        }
        return intarray;
    }

    /// <summary>
    /// Lays out the four drawn cards. Input stays locked (999) and becomes the flip state 4 after
    /// 0.5 s, while each card's own click readiness is switched on when the last card stops moving.
    /// </summary>
    void showFlippyCards()
    {
        screenstate = 999;
        Invoke("enableflippedclicks", 0.5f);
        ocs1.resetFlippyCard();
        ocs2.resetFlippyCard();
        ocs3.resetFlippyCard();
        ocs4.resetFlippyCard();
        flippybg.transform.localPosition = new Vector3(0f, -999f, 6f);
        Color invis = new Color(0f, 0f, 0f, 0f);
        opcspr1.color = invis;
        opcspr2.color = invis;
        opcspr3.color = invis;
        opcspr4.color = invis;
        opcnums[0].color = invis;
        opcnums[1].color = invis;
        opcnums[2].color = invis;
        opcnums[3].color = invis;
        // All four start at the centre, at quarter scale, art and number invisible, with a random
        // Z spin, then fan out over 0.5-0.8 s.
        opencard1.transform.localPosition = new Vector3(0f, 0f, 0f);
        opencard2.transform.localPosition = new Vector3(0f, 0f, 0f);
        opencard3.transform.localPosition = new Vector3(0f, 0f, 0f);
        opencard4.transform.localPosition = new Vector3(0f, 0f, 0f);
        opencard1.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
        opencard2.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
        opencard3.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
        opencard4.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
        opencard1.transform.eulerAngles = new Vector3(0f, 180f, Random.Range(-179, 179));
        opencard2.transform.eulerAngles = new Vector3(0f, 180f, Random.Range(-179, 179));
        opencard3.transform.eulerAngles = new Vector3(0f, 180f, Random.Range(-179, 179));
        opencard4.transform.eulerAngles = new Vector3(0f, 180f, Random.Range(-179, 179));
        LeanTween.scale(opencard1, new Vector3(1f, 1f, 1f), 0.5f).setEaseOutQuint();
        LeanTween.scale(opencard2, new Vector3(1f, 1f, 1f), 0.6f).setEaseOutQuint();
        LeanTween.scale(opencard3, new Vector3(1f, 1f, 1f), 0.7f).setEaseOutQuint();
        LeanTween.scale(opencard4, new Vector3(1f, 1f, 1f), 0.8f).setEaseOutQuint();
        // With integer bounds Random.Range(1, 2) returns 1, so each card straightens to -4 degrees
        // over one second.
        LeanTween.rotateLocal(opencard1, new Vector3(0f, 180f, -4f), Random.Range(1, 2)).setEaseOutQuint();
        LeanTween.rotateLocal(opencard2, new Vector3(0f, 180f, -4f), Random.Range(1, 2)).setEaseOutQuint();
        LeanTween.rotateLocal(opencard3, new Vector3(0f, 180f, -4f), Random.Range(1, 2)).setEaseOutQuint();
        LeanTween.rotateLocal(opencard4, new Vector3(0f, 180f, -4f), Random.Range(1, 2)).setEaseOutQuint();
        // The wide layout spreads cards to ±6.6; the 16:10 layout uses ±6 so they fit.
        if (GlobalVariables.screenratio != "1610") {
            LeanTween.moveLocal(opencard1, new Vector3(-6.6f, 0f, 0f), 0.5f).setEaseOutQuint();
            LeanTween.moveLocal(opencard2, new Vector3(-2.2f, 0.333f, 0f), 0.6f).setEaseOutQuint();
            LeanTween.moveLocal(opencard3, new Vector3(2.2f, 0.666f, 0f), 0.7f).setEaseOutQuint();
            LeanTween.moveLocal(opencard4, new Vector3(6.6f, 1f, 0f), 0.8f).setEaseOutQuint().setOnComplete(enableFlippyClicks);
        } else {
            LeanTween.moveLocal(opencard1, new Vector3(-6f, 0f, 0f), 0.5f).setEaseOutQuint();
            LeanTween.moveLocal(opencard2, new Vector3(-2f, 0.333f, 0f), 0.6f).setEaseOutQuint();
            LeanTween.moveLocal(opencard3, new Vector3(2f, 0.666f, 0f), 0.7f).setEaseOutQuint();
            LeanTween.moveLocal(opencard4, new Vector3(6f, 1f, 0f), 0.8f).setEaseOutQuint().setOnComplete(enableFlippyClicks);
        }
        // Each bobbing loop starts just after its card finishes moving (0.81-1.11 s) and runs
        // until openNextSack or enablebrowseclicks cancels it.
        LeanTween.moveLocalY(opencard1, 0.1f, 1f).setEaseInOutQuart().setDelay(0.81f).setLoopPingPong();
        LeanTween.moveLocalY(opencard2, 0.4333f, 1f).setEaseInOutQuart().setDelay(0.91f).setLoopPingPong();
        LeanTween.moveLocalY(opencard3, 0.766f, 1f).setEaseInOutQuart().setDelay(1.01f).setLoopPingPong();
        LeanTween.moveLocalY(opencard4, 1.1f, 1f).setEaseInOutQuart().setDelay(1.11f).setLoopPingPong();

        // The flip backdrop is brought back from its parked position, and its dots restart their
        // scrolling loop.
        flippybg.transform.localPosition = new Vector3(0f, 0f, 6f);
        LeanTween.alpha(flippybg, 1f, 0.01f).setEaseInOutQuart();
        LeanTween.cancel(flippybgdots);
        flippybgdots.SetActive(true);
        flippybgdots.transform.localPosition = new Vector3(9f, 0f, 4f);
        LeanTween.moveLocal(flippybgdots, new Vector3(5.03f, 0.08f, 4f), 6f).setEaseLinear().setLoopClamp();
    }

    /// <summary>
    /// Lets each opened card respond to clicks through its CardOpeningScript flag.
    /// </summary>
    void enableFlippyClicks()
    {
        ocs1.ready_for_interaction = true;
        ocs2.ready_for_interaction = true;
        ocs3.ready_for_interaction = true;
        ocs4.ready_for_interaction = true;
    }

    /// <summary>
    /// Enters the flip state, so clickOpeningCard starts counting flips.
    /// </summary>
    void enableflippedclicks()
    {
        screenstate = 4;
    }

    /// <summary>
    /// Fades the Continue button in from zero alpha.
    /// </summary>
    void showContinueButton()
    {
        opencardscontinuecg.alpha = 0;
        opencardscontinue.SetActive(true);
        LeanTween.alphaCanvas(opencardscontinuecg, 1f, 0.1f);
    }

    /// <summary>
    /// Acts only while the Continue button is shown, hiding it first so a second click does
    /// nothing.
    /// </summary>
    public void clickedContinue()
    {
        if (opencardscontinue.activeSelf) {
            opencardscontinue.SetActive(false);
            moveAwayOpenedCards();
        }
    }

    /// <summary>
    /// Sends the four cards off the top with staggered timing and fades the flip backdrop, then
    /// counts the sack as opened.
    /// </summary>
    void moveAwayOpenedCards()
    {
        bagsfx[6].Play();
        LeanTween.moveLocalY(opencard1, 13f, 0.35f).setEaseInQuint();
        LeanTween.moveLocalY(opencard2, 13f, 0.45f).setEaseInQuint();
        LeanTween.moveLocalY(opencard3, 13f, 0.55f).setEaseInQuint();
        LeanTween.moveLocalY(opencard4, 13f, 0.65f).setEaseInQuint();
        LeanTween.rotateY(opencard1, 120f, 0.35f).setEaseInQuint();
        LeanTween.rotateY(opencard2, 120f, 0.45f).setEaseInQuint();
        LeanTween.rotateY(opencard3, 120f, 0.55f).setEaseInQuint();
        LeanTween.rotateY(opencard4, 120f, 0.65f).setEaseInQuint();
        LeanTween.alpha(flippybg, 0f, 0.4f).setDelay(0.65f).setEaseInOutQuart();
        LeanTween.cancel(flippybgdots);
        LeanTween.moveLocalY(flippybgdots, -12f, 0.65f).setEaseInQuart();
        multipurchase_opened_sacks += 1;

        // With more sacks bought, the next one drops in 0.6 s; otherwise browsing resumes after
        // 0.65 s and the grid shows the new cards. Three packs give three passes through the sack
        // and flip steps.
        if (multipurchase_opened_sacks >= multipurchase_chosenpacks) {
            Invoke("enablebrowseclicks", 0.65f);
            setGridSprites();
        } else {
            Invoke("openNextSack", 0.6f);
        }
    }

    /// <summary>
    /// Stops the bobbing loops left from the last sack and starts the next sack with the short drop
    /// delay.
    /// </summary>
    void openNextSack()
    {
        LeanTween.cancel(opencard1);
        LeanTween.cancel(opencard2);
        LeanTween.cancel(opencard3);
        LeanTween.cancel(opencard4);
        fadeCurrencyCanvas(1f);
        beginSackPhase(true);
    }

    /// <summary>
    /// Ends the purchase: stops the card loops, restores browse music and currency panel, and
    /// re-enables grid input with state 1.
    /// </summary>
    void enablebrowseclicks()
    {
        LeanTween.cancel(opencard1);
        LeanTween.cancel(opencard2);
        LeanTween.cancel(opencard3);
        LeanTween.cancel(opencard4);
        fadeMus(0, true);
        fadeCurrencyCanvas(1f);
        screenstate = 1;
    }

    public void clickCloseButton()
    {
        clickGenericBtn(0);
    }

    public void clickTurdButton()
    {
        clickGenericBtn(1);
    }

    public void clickBuyCard()
    {
        clickGenericBtn(2);
    }

    /// <summary>
    /// Shared handler for the zoomed card buttons; index 0 closes, 1 turds and 2 builds, each only
    /// in state 2.
    /// </summary>
    public void clickGenericBtn(int whichbtn)
    {
        if (whichbtn == 0) { //CLOSE BUTTON
            if (screenstate == 2) {
                sfx_buttons[1].Play();
                fadeMus(0, true);
                fadeMus(1, false);
                popupbtncounter.text = "";
                // Stops the zoom particles from emitting before the card shrinks out and the
                // backdrops fade.
                var mbemp1 = cardparticles2.emission;
                mbemp1.rateOverTime = 0f;
                screenstate = 1;
                largecardcanvasobj.SetActive(false);

                LeanTween.cancel(largecard);
                LeanTween.scale(largecard, new Vector3(0.0001f, 0.0001f, 0.0001f), 0.15f).setEaseInQuint();
                LeanTween.alpha(largecard, 0f, 0.15f);

                LeanTween.alpha(cardbg1, 0f, 0.5f).setEaseOutQuint();
                LeanTween.alpha(cardbg2, 0f, 0.5f).setEaseOutQuint();
                LeanTween.alpha(blackbg, 0f, 0.5f).setEaseOutQuint();
            }
        } else if (whichbtn == 1) { //BUTTON MULTI TURD: If more than one copy, show option
            if (screenstate == 2) {
                // A status above 2 means at least two duplicates, so the player chooses one or
                // all; a single copy gets an extra warning; unowned or former cards cannot be
                // turded.
                if (cardstatus[zoomedcard] > 2) {
                    showConfirmationCanvas("You have more than one duplicate of this card.\nHow many would you like to turd?","turdmulti", true, false, true);
                } else if (cardstatus[zoomedcard] > 1) {
                    showConfirmationCanvas("Are you sure you want to turn this card into turds?", "turdfinal", true, false, false);
                } else if (cardstatus[zoomedcard] == 1) {
                    showConfirmationCanvas("You only have one copy of this card!\nAre you sure you want to turd it?", "turdfinal", true, false, false);
                } else if (cardstatus[zoomedcard] <= 0) {
                    showConfirmationCanvas("Buddy! You don't own this card,\nso you can't turn it into turds.", "", false, false, false);
                }
            }
        } else if (whichbtn == 2) { //BUTTON BUY CARD: Check if have enough, show confirm canvas
            if (screenstate == 2) {
                Debug.Log("attempting to buy " + zoomedcard);
                // The build prompt appears only when the turd balance covers card_cost; otherwise
                // a notice explains how to earn turds.
                if (currency_turds >= card_cost) {
                    showConfirmationCanvas("Are you sure you want to spend " + card_cost + " turds\nto build this card?", "buildcard", true, false, false);
                } else if (currency_turds < card_cost) {
                    showConfirmationCanvas("Sadly, you don't have enough turds.\nEarn turds by ''turding'' cards you own.", "", false, false, false);
                }
            }
        }
    }

    /// <summary>
    /// Removes copies of the zoomed card and locks the screen while the card turns face-on. One
    /// copy or all duplicates are removed, a card left at 0 becomes -1, and the turd reward and
    /// save follow one second later in doTurdAnim.
    /// </summary>
    void turdCard(bool multiturd)
    {
        numcards_turded = 1;
        screenstate = 99; //cant click
        largecardcanvasobj.SetActive(false);
        LeanTween.rotate(largecard, new Vector3(0f, 0f, 0f), 1f).setEaseInOutQuart();
        LeanTween.scale(largecard, new Vector3(0.92f, 0.92f, 0.92f), 1f).setEaseInOutQuart();
        if (multiturd == false) { 
            cardstatus[zoomedcard] = cardstatus[zoomedcard] - 1;
        } else {
            // All duplicates keeps exactly one copy: with 5 copies, 4 are turded and the status
            // becomes 1.
            numcards_turded = cardstatus[zoomedcard] - 1;
            cardstatus[zoomedcard] = 1; //this makes the thing count who has all the cards. I don't turd when already -value even tho it subtracts to get real num
        }
        // Losing every copy of card 46 sets an achievement.
        if (zoomedcard == 46 && cardstatus[zoomedcard] < 1) {
            AchievementSetter.setAchievement("TURD_MOZART");
        }
        sfx_buttons[4].Play();
        if (cardstatus[zoomedcard] == 0) {
            cardstatus[zoomedcard] = -1;
        }
        // The one-second delay matches the turn and scale tweens above.
        Invoke("doTurdAnim", 1f);
    }

    /// <summary>
    /// Flashes unless reduced flashing is on, throws the card off to x -80 and drops it back in
    /// after 1.5 s. Turds are added, the grid and text refreshed, the collection saved, and control
    /// returns in 2.2 s.
    /// </summary>
    void doTurdAnim()
    {
        if (!GlobalVariables.localsettings.acc_reduceflashing) {
            cardflashsprite.color = new Color(1f, 1f, 1f, 1f);
            LeanTween.alpha(cardflash, 0f, 0.75f).setEaseInQuart();
        }
        largecard.transform.position = new Vector3(-80f, 15f, 10f);
        turdparts1.Play();
        turdparts2.Play();
        turdparts3.Play();
        // A card now at -1 comes back faint without shine.
        if (cardstatus[zoomedcard] == -1) {
            largecardshine.SetActive(false);
            LeanTween.alpha(largecard, 0.1f, 0.01f);
        } else {
            LeanTween.alpha(largecard, 1.0f, 0.01f);
        }
        LeanTween.move(largecard, new Vector3(-80f, 0f, 10f), 0.75f).setDelay(1.5f).setEaseOutQuint();
        // Uses numcards_turded from turdCard, so a multi-turd pays for every duplicate removed.
        addTurds(numcards_turded);
        setGridSprites();
        setLargeCardText(cardstatus[zoomedcard]);
        tryToSaveCollection();
        Invoke("endTurdAnimation", 2.2f);
    }

    /// <summary>
    /// Fades the card buttons back in and returns to the zoomed state 2.
    /// </summary>
    void endTurdAnimation()
    {
        largecardcanvasobj.GetComponent<CanvasGroup>().alpha = 0;
        LeanTween.alphaCanvas(largecardcanvasobj.GetComponent<CanvasGroup>(), 1f, 0.12f);
        largecardcanvasobj.SetActive(true);
        screenstate = 2;
    }

    /// <summary>
    /// Spends card_cost turds to add one copy of the zoomed card. Input stays locked (99) for the
    /// five-second build effect, after which stopturdparts reveals the card.
    /// </summary>
    void buildCard()
    {
        sfx_buttons[3].Play();
        LeanTween.moveY(largecard, -15, 0.5f).setEaseInOutQuart();
        screenstate = 99; //cant click
        largecardcanvasobj.SetActive(false);
        // Animates the turd balance down over five seconds; each update overwrites currency_turds
        // with the tweened value, which ends at the same amount set directly below.
        LeanTween.value(currency_turds, currency_turds - card_cost, 5f).setOnUpdate((float val) => { currency_turds = Mathf.FloorToInt(val); setTootsAndTurds(); });
        var t1e = turdbuildparts1.emission;
        var t2e = turdbuildparts2.emission;
        var cce = cointp.emission;
        cce.rateOverTime = 10f;
        // Build particles and the brown glow ramp up with the tween value: at 0.5, rates of 10 and
        // 30 per second and glow alpha 0.375.
        LeanTween.value(0f, 1f, 5f).setOnUpdate((float val) => { t1e.rateOverTime = (val * 20f); t2e.rateOverTime = (val * 60f); turdbrownglow.color = new Color(0.5f, 0.25f, 0.0f, (val * 0.75f)); });
        Invoke("stopturdparts", 5.1f);
        // The balance and collection change immediately so the save below already holds the new
        // values.
        currency_turds = currency_turds - card_cost;
        // A former card at -1 would land on 0 here, so it becomes 1 copy.
        cardstatus[zoomedcard] = cardstatus[zoomedcard] + 1;
        if (cardstatus[zoomedcard] == 0) {
            Debug.Log("skipped 0 state");
            cardstatus[zoomedcard] = 1;
        }
        setGridSprites();
        tryToSaveCollection();
    }

    /// <summary>
    /// Ends the build effect: stops coins and build particles, flashes unless reduced flashing is
    /// on, and grows the refreshed card in. The buttons return one second later.
    /// </summary>
    public void stopturdparts()
    {
        var cce = cointp.emission;
        cce.rateOverTime = 0f;
        largecard.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        largecard.transform.position = new Vector3(-80f, 0f, 10f);
        if (!GlobalVariables.localsettings.acc_reduceflashing) {
            cardflashsprite.color = new Color(1f, 1f, 1f, 1f);
            LeanTween.alpha(cardflash, 0f, 0.75f).setEaseInQuart();
        }
        turdparts1.Play();
        // Art and text are updated here, after the effect, so the new card appears with the flash.
        setLargeCardArt(zoomedcard);
        setLargeCardText(cardstatus[zoomedcard]);
        largecardshine.SetActive(true);
        LeanTween.scale(largecard, new Vector3(1f, 1f, 1f), 0.75f).setEaseOutQuart();
        var t1e = turdbuildparts1.emission;
        var t2e = turdbuildparts2.emission;
        t1e.rateOverTime = 0f;
        t2e.rateOverTime = 0f;
        turdbrownglow.color = new Color(0.5f, 0.25f, 0.0f, (0.0f));
        Invoke("reactivateGUI", 1.0f);
    }

    /// <summary>
    /// Fades the card buttons back in and returns to the zoomed state 2.
    /// </summary>
    void reactivateGUI()
    {
        largecardcanvasobj.GetComponent<CanvasGroup>().alpha = 0;
        LeanTween.alphaCanvas(largecardcanvasobj.GetComponent<CanvasGroup>(), 1f, 0.2f);
        largecardcanvasobj.SetActive(true);
        screenstate = 2;
    }

    /// <summary>
    /// Closes the panel, then runs the stored action; for "turdmulti" the OK button is labelled
    /// "Just one", so it turds a single copy.
    /// </summary>
    public void clickConfirmationOK()
    {
        hideConfirmationCanvas();
        if (confirmationaction == "turdfinal" || confirmationaction == "turdmulti") { //WANT TO (MULTI) TURD THE Z CARD
            sfx_buttons[2].Play();
            turdCard(false);
        } else if (confirmationaction == "buildcard") { //WANT TO BUILD THE Z CARD
            sfx_buttons[2].Play();
            buildCard();
        } else if (confirmationaction == "buypack") { //WANT TO BUY A SACK
            sfx_buttons[2].Play();
            showSackCanvas();
        } else {
            sfx_buttons[1].Play();
        }
    }

    /// <summary>
    /// Cancel on "buypack" restores the browse music; on "turdmulti" the Cancel button is labelled
    /// "All duplicates" and turds every duplicate.
    /// </summary>
    public void clickConfirmationCancel()
    {
        sfx_buttons[0].Play();
        if (confirmationaction == "buypack") {
            fadeMus(1, false);
            fadeMus(0, true);
        } else if (confirmationaction == "turdmulti") { //WANT TO (MULTI) TURD THE Z CARD
            sfx_buttons[2].Play();
            turdCard(true);
        }
        hideConfirmationCanvas();
    }

    /// <summary>
    /// Starts a purchase: resets the opened-sack count, plays the purchase sound and coin
    /// particles, and drains the toots, then drops the first sack.
    /// </summary>
    void showSackCanvas()
    {
        AchievementSetter.setAchievement("CARD_SACK");
        multipurchase_opened_sacks = 0;
        bagsfx[8].Play();
        var cce = coinp.emission;
        cce.rateOverTime = 10f;
        // Counts toots down over 1.5 s by pack_cost times the chosen count, e.g. 3 packs remove
        // 1497; each update writes the tweened value and refreshes the counters.
        LeanTween.value(currency_toots, currency_toots - pack_cost * multipurchase_chosenpacks, 1.5f).setOnUpdate((float val) => { currency_toots = Mathf.FloorToInt(val); setTootsAndTurds(); });
        Invoke("stopcoinparts", 1.5f);
        fadeMus(1, false);
        beginSackPhase(false);
    }

    /// <summary>
    /// Shows the sack canvas with the sack high above and input locked (999). The sack drops after
    /// 1.5 s for the first sack and after 0.25 s for later sacks in a multi-purchase.
    /// </summary>
    void beginSackPhase(bool fastdrop)
    {
        sackclickcount = 0;
        screenstate = 999; //cant click
        sackcanvas.SetActive(true);
        clicksacktext.color = new Color(1f, 1f, 1f, 0f);
        sackcg.alpha = 0;
        thesack.transform.localPosition = new Vector3(-40f, 245f, -75f);
        LeanTween.alphaCanvas(sackcg, 1f, 0.25f).setEaseInOutQuart();
        if (fastdrop == false) {
            Invoke("startSackDrop", 1.5f);
        } else {
            Invoke("startSackDrop", 0.25f);
        }

    }

    /// <summary>
    /// Drops the sack with a bounce, fades in the prompt, and opens the sack state 5 for clicks.
    /// </summary>
    void startSackDrop()
    {
        screenstate = 5; //can click
        LeanTween.alphaText(clicksacktext.rectTransform, 0.5f, 1f).setEaseInOutQuart();
        LeanTween.moveLocalY(thesack, -140f, 0.75f).setEaseOutBounce();
        bagsfx[7].Play();
    }

    /// <summary>
    /// Stops the coin particles started by showSackCanvas.
    /// </summary>
    void stopcoinparts()
    {
        var cce = coinp.emission;
        cce.rateOverTime = 0f;
    }

    /// <summary>
    /// Each click in the sack state plays the next sack sound and jolts the sack, which then
    /// settles back. The fifth click closes the sack, draws four cards, lays them out and saves.
    /// </summary>
    public void clickTheSack()
    {
        if (screenstate == 5) {
            // Click counts 0-4 pick sounds 0-4, so clicks past the fifth never reach this index.
            bagsfx[sackclickcount].Play();
            sackclickcount += 1;
            float randrotx = Random.Range(0, 40);
            float randroty = Random.Range(0, 40);
            float randrotz = Random.Range(-40, 40);
            // Reduced flashing cuts the random tilt to a tenth and uses a fixed small squash
            // instead of a random stretch up to 24 wide.
            if (GlobalVariables.localsettings.acc_reduceflashing == true) {
                randrotx *= 0.1f;
                randroty *= 0.1f;
                randrotz *= 0.1f;
                thesack.transform.localScale = new Vector3(9.25f, 9.25f, 9.25f); 
            } else {
                thesack.transform.localScale = new Vector3(Random.Range(10f, 24f), 9f, 9.0f);
            }
            thesack.transform.localEulerAngles = new Vector3(randrotx, 160 + randroty, randrotz);
            LeanTween.rotateLocal(thesack, new Vector3(0f, 180f, 0f), 0.25f).setEaseOutQuart();
            LeanTween.scale(thesack, new Vector3(9f, 9f, 9f), 0.1f).setEaseOutQuart();
        }
        // This check runs outside the state guard, but the count only rises in state 5 and is
        // reset to 0 when the sack opens.
        if (sackclickcount > 4) { //enough clicks
            if (!GlobalVariables.localsettings.acc_reduceflashing) {
                sackp.emission.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0.0f, 30) });
                sackp.Play();
            } 
            screenstate = 4;
            sackclickcount = 0;
            sackcg.alpha = 0;
            sackcanvas.SetActive(false);
            fadeCurrencyCanvas(0f);
            // Cards are drawn before the layout so showFlippyCards places sprites already set, and
            // the save stores the new copies at once.
            pickRandomCards();
            showFlippyCards();
            tryToSaveCollection();
        }
    }

    /// <summary>
    /// Closes the confirmation panel and clears the open flag so grid input resumes.
    /// </summary>
    void hideConfirmationCanvas()
    {
        confirmcanvasopen = false;
        confirmcanvasobj.SetActive(false);
        confirmcanvasgrp.alpha = 0f;
    }

    /// <summary>
    /// Each turded card pays 100-199 turds, using one random roll for the whole batch: 4 cards with
    /// a roll of 50 give 600.
    /// </summary>
    void addTurds(int numcards)
    { //from turding cards
        int turdtoadd = (100 + Random.Range(0, 100)) * numcards;
        Debug.Log("turding " + numcards + " cards for " + turdtoadd + " turds.");
        int start_turds = currency_turds;
        currency_turds = currency_turds + turdtoadd;
        int end_turds = currency_turds;
        // The balance is already final here; the tween only animates the counter text from the old
        // value to the new one.
        tweenTurdVal(start_turds, end_turds);
    }

    /// <summary>
    /// Fades a music track over 0.25 s: 0 is the browse track at full volume and 1 the zoom track
    /// at 0.3 volume. Track 2, the demon track, has no fade; it restarts from the beginning or
    /// stops.
    /// </summary>
    void fadeMus(int track, bool fadein)
    {
        if (track == 2 && fadein == true) {
            bgmus3.time = 0f;
            bgmus3.Play();
        } else if (track == 2 && fadein == false) {
            bgmus3.Stop();
        }
        float targetvol = 1f;
        AudioSource thetrack = new AudioSource();
        if (track == 0) {
            thetrack = bgmus1;
        } else if (track == 1) {
            targetvol = 0.3f;
            thetrack = bgmus2;
        }
        // Fading out runs from the target to 0, fading in from 0 to the target, e.g. fadeMus(1,
        // true) tweens 0 to 0.3.
        float startval = targetvol;
        float endval = 0f;
        if (fadein) {
            startval = 0f;
            endval = targetvol;
        }
        if (track != 2) {
            LeanTween.value(startval, endval, 0.25f).setOnUpdate((float val) => { thetrack.volume = val; });
        }
    }

    void tweenTurdVal(int startval, int endval)
    {
        // Rolls the turd counter text from startval to endval over 0.75 s, flooring each frame;
        // currency_turds itself is not touched.
        LeanTween.value(startval, endval, 0.75f).setEaseInOutQuad().setOnUpdate((float val) => { turdcounter.text = Mathf.Floor(val).ToString("n0") + " Turds"; });
    }
}
