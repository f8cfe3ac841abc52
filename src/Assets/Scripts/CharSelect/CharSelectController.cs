/*
 * Runs a selection screen where the player picks a character portrait and its color variant, a
 * trombone, a sound set and one of two vibe options, and stores each pick in GlobalVariables.
 * Start reads progress counters from the local save to fill the unlocked arrays and to hide or
 * show lock badges, then restores the stored picks. Each option kind keeps parallel arrays indexed
 * alike: the button objects, a selected flag and an unlocked flag. The visuals of each button live
 * in fixed child slots. Clicks on locked options only shake and tint the screen. Leaving goes
 * through navAway, which fades out and loads the target scene after a delay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CharSelectController : MonoBehaviour
{
    /// <summary>
    /// Scene name stored by navAway and read later by killAndLoad once the delayed Invoke fires.
    /// </summary>
    string navscene = "";
    /// <summary>
    /// Set once a scene change has begun; navAway and clickBack check it so repeated clicks or
    /// Escape presses cannot start a second fade and load.
    /// </summary>
    bool navclicked;

    public CanvasGroup lockedred;

    public GameObject audobj;
    /// <summary>
    /// Filled in Start from audobj's AudioSource components, in component order: general effects,
    /// music, hover blip, then spoken character names.
    /// </summary>
    AudioSource sfx_obj;
    AudioSource mus_obj;
    AudioSource sfx_btnhover;
    AudioSource sfx_charnames;
    /// <summary>
    /// Effect clips chosen by index in playSFX; index 3 is never read from this array, because that
    /// index plays the hover source instead.
    /// </summary>
    public AudioClip[] allclips = new AudioClip[3];
    /// <summary>
    /// Voice clips indexed like chosen_character 0 to 7: clickChr plays entry selectedcolor1 for
    /// the first portrait and 4 + selectedcolor2 for the second.
    /// </summary>
    public AudioClip[] allcharnames = new AudioClip[8];

    public GameObject title;
    public GameObject bgdots;
    public GameObject bgdots2;
    public GameObject bgwave1;
    public GameObject bgwave2;

    public GameObject nextbtn;
    public GameObject backbtn;
    public GameObject fullpanel;

    /// <summary>
    /// Display names indexed by color option: entries 0 to 3 belong to the first portrait's
    /// variants and 4 to 7 to the second's, so selectColor can use the color index directly.
    /// </summary>
    string[] charnames = new string[8]{"Appaloosa", "Beezerly", "Kaizyle II", "Trixiebell", "Meldor", "Jermajesty", "Horn Lord", "Soda"};
    /// <summary>
    /// Variant 0 to 3 last picked in the first portrait's group; clickChr adds it to the portrait
    /// index to get the saved character and voice clip.
    /// </summary>
    int selectedcolor1;
    /// <summary>
    /// Variant 0 to 3 last picked in the second portrait's group; clickChr turns it into character
    /// 4 + selectedcolor2.
    /// </summary>
    int selectedcolor2;

    /// <summary>
    /// Two toggle buttons; selectVibe lights the one at the given index and dims the other.
    /// </summary>
    public GameObject[] allvibes = new GameObject[2];
    public GameObject[] allcharacterportraits = new GameObject[4];
    /// <summary>
    /// True only for the portrait currently picked; showHover reads it to keep that portrait's glow
    /// lit when the pointer leaves.
    /// </summary>
    public bool[] selectedportrait = new bool[4];
    /// <summary>
    /// Filled in Start from save progress; portraits 0 and 1 always start unlocked.
    /// </summary>
    public bool[] unlockedchars = new bool[4];

    public GameObject[] alltrombones = new GameObject[8];
    /// <summary>
    /// Mirrors GlobalVariables.chosen_trombone; showTrombHover skips hover effects for the entry
    /// marked here.
    /// </summary>
    public bool[] selectedtrombone = new bool[8];
    /// <summary>
    /// Entry t ends up unlocked when t is at most progression_demon_sets; entry 0 always does.
    /// </summary>
    public bool[] unlockedtrombones = new bool[8];
     public GameObject[] allcolors = new GameObject[8];

    

    public GameObject[] allsoundsets = new GameObject[6];
    /// <summary>
    /// Mirrors chosen_soundset; hoverOverSound and hoverOutSound leave the marked entry's glow
    /// alone.
    /// </summary>
    public bool[] selectedsoundset = new bool[6];
    public bool[] unlockedsoundsets = new bool[6];

    public CanvasGroup flash;
    public CanvasGroup fade;

    public GameObject pagetitle;

    void Start() {
        navclicked = false;

        //reference audio sources
        AudioSource[] allaud = audobj.transform.GetComponents<AudioSource>();
        // GetComponents returns the sources in the order they sit on audobj, so that order decides
        // which source is music or voice; fewer than four components makes this indexing throw.
        sfx_obj = allaud[0];
        mus_obj = allaud[1];
        sfx_btnhover = allaud[2];
        sfx_charnames = allaud[3];    

        // The two title children pulse between normal and 1.09 size forever; the second starts
        // half a second later so the two alternate.
        LeanTween.scale(pagetitle.transform.GetChild(0).gameObject, new Vector3(1.09f, 1.09f, 1f), 1f).setLoopPingPong().setEaseInBounce();
        LeanTween.scale(pagetitle.transform.GetChild(1).gameObject, new Vector3(1.09f, 1.09f, 1f), 1f).setDelay(0.5f).setLoopPingPong().setEaseInBounce();

        //do fade
        fade.alpha = 1f;
        // The fade overlay starts opaque and clears in half a second; navAway later tweens it back
        // to opaque.
        LeanTween.alphaCanvas(fade, 0f, 0.5f).setEaseInOutQuart();

        //do screenshake
        if (!GlobalVariables.localsettings.acc_reduceflashing) {
        // Unless reduced flashing is on, the whole panel starts squashed to almost zero height and
        // unfolds to full height over 0.8 seconds.
        fullpanel.transform.localScale = new Vector3(1f, 0.001f, 1f);
        LeanTween.scaleY(fullpanel, 1f, 0.8f).setEaseInOutQuart();
        }

        //initial BG animations
        title.transform.localPosition = new Vector3(-395f, 820f, 0f);
        // The title starts above its resting place at double size; both tweens below bring it to
        // (-600, 422) at normal size over the same 1.5 seconds.
        title.transform.localScale = new Vector3(2f, 2f, 1f);

        LeanTween.scale(title, new Vector3(1f, 1f, 1f), 1.5f).setEaseOutQuart();
        LeanTween.moveLocal(title, new Vector3(-600f, 422f, 0f), 1.5f).setEaseOutQuart();

        // setLoopClamp restarts each move from its start position when it reaches the target, so
        // these background layers scroll endlessly at their own speeds until killAndLoad cancels
        // them.
        LeanTween.moveLocal(bgdots, new Vector3(-736f, 387f, 0f), 0.5f).setLoopClamp();
        LeanTween.moveLocal(bgdots2, new Vector3(789f, -171f, 0f), 0.15f).setLoopClamp();

        LeanTween.moveLocal(bgwave1, new Vector3(-826f, -694f, 0f), 2f).setLoopClamp();
        LeanTween.moveLocal(bgwave2, new Vector3(-798f, -790f, 0f), 1.25f).setLoopClamp();


        //find unlocked things from local save
        SavedCardCollection usersave = GlobalVariables.localsave;


        //trombones
        unlockedtrombones[0] = true;
        // Every entry is overwritten here before progress is applied, so Inspector values for
        // these flags have no effect.
        unlockedtrombones[1] = false;
        unlockedtrombones[2] = false;
        unlockedtrombones[3] = false;
        unlockedtrombones[4] = false;
        unlockedtrombones[5] = false;
        unlockedtrombones[6] = false;
        unlockedtrombones[7] = false;

        // One trombone per completed demon set plus the first: for example progression_demon_sets
        // of 2 gives numunlocked 3 and unlocks entries 0, 1 and 2.
        int numunlocked = usersave.progression_demon_sets + 1;
        for (int t = 0; t < numunlocked; t++) {
            unlockedtrombones[t] = true;
        }

        //characters
        unlockedchars[0] = true;
        unlockedchars[1] = true;
        unlockedchars[2] = false;
        unlockedchars[3] = false;

        // The third portrait needs at least one treble awakening, and the fourth needs more than
        // two bass awakenings.
        if (usersave.progression_treble_awakenings > 0) {
            unlockedchars[2] = true;
        }

        if (usersave.progression_bass_awakenings > 2) {
            unlockedchars[3] = true;
        }

        //sound sets
        unlockedsoundsets[0] = true;
        // Sound sets 0 and 1 are always open; treble awakenings above 1 and 2 unlock sets 2 and 3,
        // and bass awakenings above 0 and 1 unlock sets 4 and 5. For example treble 2 and bass 1
        // open sets 0, 1, 2 and 4.
        unlockedsoundsets[1] = true;
        unlockedsoundsets[2] = false;
        unlockedsoundsets[3] = false;
        unlockedsoundsets[4] = false;
        unlockedsoundsets[5] = false;

        if (usersave.progression_treble_awakenings > 1) {
            unlockedsoundsets[2] = true;
        }

        if (usersave.progression_treble_awakenings > 2) {
            unlockedsoundsets[3] = true;
        }

        if (usersave.progression_bass_awakenings > 0) {
            unlockedsoundsets[4] = true;
        }

        if (usersave.progression_bass_awakenings > 1) {
            unlockedsoundsets[5] = true;
        }



        // Must run after the unlocked arrays are filled, since it uses them to decide which lock
        // or unlock child of each button to hide.
        initializeLocks();
        

        //make the character colors unselected, and unselect portraits
        for (int c = 0; c < 8; c++) {
            // With false, selectColor only hides each check mark; names and sprites change only
            // when a color is shown.
            selectColor(c, false);
        }

        for (int p = 0; p < 4; p++) {
            selectCharacter(p, false);
            showHover(p, false);
        }

        // chosen_character encodes the portrait: 0 to 3 are variants of the first, 4 to 7 variants
        // of the second, and 8 or 9 the third or fourth portrait. For example 6 selects portrait 1
        // with color 6, and selectedcolor2 becomes 2.
        if (GlobalVariables.chosen_character < 4) { //definitely the first choice
            selectedportrait[0] = true;
            selectCharacter(0, true);
            showHover(0, true);
            selectColor(GlobalVariables.chosen_character, true);
            // Color 4 is also checked so the unselected second portrait still shows its first
            // variant's name and sprite.
            selectColor(4, true);
            selectedcolor1 = GlobalVariables.chosen_character;
        }
        else if (GlobalVariables.chosen_character < 8) {
            selectedportrait[1] = true;
            selectCharacter(1, true);
            showHover(1, true);
            selectColor(GlobalVariables.chosen_character, true);
            // Color 0 likewise fills the unselected first portrait with its first variant.
            selectColor(0, true);
            selectedcolor2 = GlobalVariables.chosen_character - 4;
        }
        else {
            // Subtracting 6 maps characters 8 and 9 to portraits 2 and 3, matching clickChr, which
            // saves c + 6 for those portraits; both color groups show their first variants.
            selectedportrait[GlobalVariables.chosen_character - 6] = true;
            selectCharacter(GlobalVariables.chosen_character - 6, true);
            showHover(GlobalVariables.chosen_character - 6, true);
            selectColor(0, true);
            selectColor(4, true);
        }

        // Runs last so the trombone, sound set and vibe visuals reflect GlobalVariables after the
        // portraits are set.
        initializeSelections();
    }

    public void clickOk() {
        // Freeplay and the eine_final destination go straight to gameplay, and any other
        // destination goes to level select. Both paths stop the music, play effect 2 and leave
        // after 0.6 seconds; repeat clicks still stop music and play the effect, but navAway
        // ignores them.
        if (GlobalVariables.scene_destination == "freeplay" || GlobalVariables.scene_destination == "eine_final") {
            mus_obj.Stop();
            playSFX(2);
            navAway("gameplay", 0.6f);
        }
        else {
            mus_obj.Stop();
            playSFX(2);
            navAway("levelselect", 0.6f);
        }
    }

    void playSFX(int sfxindex) {
        // Index 3 plays the dedicated hover source with its own clip. Any other index swaps its
        // clip into the shared effects source, so a new effect cuts off one still playing there.
        if (sfxindex == 3) {
            sfx_btnhover.Play();
            return;
        }
        sfx_obj.clip = allclips[sfxindex];
        sfx_obj.Play();
    }

    public void clickBack() {
        if (!navclicked) {
            mus_obj.Stop();
            playSFX(1);
            navAway("home", 0.35f);
            // Cleared only on the back path; clickOk leaves scene_destination as it is.
            GlobalVariables.scene_destination = "";
        }
    }

    void navAway(string navgoal, float load_delay) {
        // The first call wins. navclicked is never reset in this class, so every later navigation
        // request on this screen is ignored.
        if (!navclicked) {
            navscene = navgoal;
            navclicked = true;
            //do fade
            LeanTween.alphaCanvas(fade, 1f, 0.3f).setEaseInOutQuart();

            //do screenshake
            LeanTween.scaleY(fullpanel, 0.001f, 0.25f).setEaseInOutQuart();

            // The fade (0.3 s) and the squash (0.25 s) are shorter than either delay used by
            // callers (0.35 and 0.6 s), so they finish before killAndLoad runs.
            Invoke("killAndLoad", load_delay);
        }
    }

    void killAndLoad() {
        // Stops every running LeanTween, including the endless background loops and title pulses
        // from Start, before the new scene replaces this one.
        LeanTween.cancelAll();
        SceneManager.LoadScene(navscene);
    }

    public void backHoverOver() {
        playSFX(3);
        LeanTween.scale(backbtn, new Vector3(1.05f, 1.05f, 1f), 0.1f).setEaseOutQuint();
    }

    public void backHoverOut() {
        // The back button rests at 0.95 after a hover instead of returning to 1; the next button
        // returns to 1.
        LeanTween.scale(backbtn, new Vector3(0.95f, 0.95f, 1f), 0.1f).setEaseOutQuint();
    }

    public void nextHoverOver() {
        playSFX(3);
        LeanTween.scale(nextbtn, new Vector3(1.2f, 1.2f, 1f), 0.1f).setEaseOutQuint();
    }

    public void nextHoverOut() {
        LeanTween.scale(nextbtn, new Vector3(1f, 1f, 1f), 0.1f).setEaseOutQuint();
    }

    void screenShake(float amt) {
        // Snaps the panel's height to amt and eases it back to normal in 0.15 seconds; quickFlash
        // passes 1.02 and clickedLockedThing 1.1.
        fullpanel.transform.localScale = new Vector3(1f, amt, 1f);
        LeanTween.scale(fullpanel, new Vector3(1f, 1f, 1f), 0.15f).setEaseOutQuart();
    }

    void initializeLocks() {
         //characters
        for (int i = 2; i < 4; i++) {
            // Only portraits 2 and 3 can be locked. An unlocked portrait parks child 3, the lock
            // badge that showHover scales, far outside the view; a locked one parks child 0
            // instead. Both stay active, unlike the sound-set children below, which are
            // deactivated.
            GameObject optionbutton = allcharacterportraits[i];
            Transform badge = optionbutton.transform.GetChild(0);

            if (unlockedchars[i]) {
                Debug.Log(i + " is unlocked");
                optionbutton.transform.GetChild(3).gameObject.transform.localPosition = new Vector3(9999f, 999f, 0f);
            }
            else {
                badge.gameObject.transform.localPosition = new Vector3(9999f, 999f, 0f);
            }
        }

        //trombones
        for (int t = 1; t < 8; t++) {
            // Trombone 0 is skipped: it is always unlocked and has no badge, matching
            // showTrombHover's btnindex > 0 check. An unlocked trombone parks child 5, the badge,
            // and a locked one parks child 3, the part that selectTrombone fades.
            GameObject optionbutton = alltrombones[t];

            if (unlockedtrombones[t]) {
                Debug.Log("trombone " + t + " is unlocked");
                optionbutton.transform.GetChild(5).gameObject.transform.localPosition = new Vector3(9999f, 999f, 0f);
            }
            else {
                optionbutton.transform.GetChild(3).gameObject.transform.localPosition = new Vector3(9999f, 999f, 0f);
            }
        }

        //sound sets
        for (int ss = 0; ss < allsoundsets.Length; ss++) {
            // Unlocked sets hide child 3, the badge that showSoundHover styles; locked sets hide
            // child 4.
            GameObject optionbutton = allsoundsets[ss];

            if (unlockedsoundsets[ss]) {
                Debug.Log("soundset " + ss + " is unlocked");
                optionbutton.transform.GetChild(3).gameObject.SetActive(false);
            }
            else if (!unlockedsoundsets[ss]) {
                optionbutton.transform.GetChild(4).gameObject.SetActive(false);
            }
        }
    }

    void quickFlash() {
        // Gated by the reduced-flashing setting, so with it on, selections give no shake or flash;
        // clickedLockedThing calls screenShake directly and is not gated.
        if (!GlobalVariables.localsettings.acc_reduceflashing) {
        screenShake(1.02f);
        flash.alpha = 0.1f;
        LeanTween.alphaCanvas(flash, 0f, 0.15f);
        }
    }

    void initializeSelections() {
        //trombones
        for (int t = 0; t < 8; t++) {
            // The selected flag is set before showTrombHover, so the chosen trombone's hover glow
            // is left alone; selectTrombone lights its separate selected glow instead.
            if (GlobalVariables.chosen_trombone == t) {
                selectedtrombone[t] = true;
                showTrombHover(t, true);
                selectTrombone(t, true);
            }
            else {
                showTrombHover(t, false);
                selectTrombone(t, false);
            }
        }

        //sound sets
        for (int ss = 0; ss < allsoundsets.Length; ss++) {
            // The chosen set gets its hover glow turned on here. hoverOverSound and hoverOutSound
            // skip selected sets, so that glow stays lit as the selection marker.
            if (GlobalVariables.chosen_soundset == ss) {
                selectedsoundset[ss] = true;
                showSoundHover(ss, true);
                selectSound(ss, true);
            }
            else {
                showSoundHover(ss, false);
                selectSound(ss, false);
            }
        }


        //toggle
        selectVibe(GlobalVariables.chosen_vibe, false);
    }

    void showSoundHover(int soundindex, bool selected) {
        if (selected) {
            playSFX(3);
        }
        
        GameObject optionbutton = allsoundsets[soundindex];
        // Every call, showing or hiding, pops the button from 0.95 back to full size in 0.09
        // seconds.
        optionbutton.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
        LeanTween.scale(optionbutton, new Vector3(1f, 1f, 1f), 0.09f).setEaseOutQuad();
        //(1) = glow
        optionbutton.transform.GetChild(1).gameObject.SetActive(selected);


        // Only locked sets still show a badge at child 3, since initializeLocks hides it on
        // unlocked ones. Hovering brightens it to full opacity at 0.55 scale, and leaving drops it
        // to half opacity at 0.45.
        if (!unlockedsoundsets[soundindex]) {
            GameObject badge = optionbutton.transform.GetChild(3).gameObject;
            Image badgeimg = badge.GetComponent<Image>();

            if (selected) {
                badgeimg.color = new Color (1f, 1f, 1f, 1f);
                badge.transform.localScale = new Vector3(0.55f, 0.55f, 1f);
            }
            else {
                badgeimg.color = new Color (1f, 1f, 1f, 0.5f);
                badge.transform.localScale = new Vector3(0.45f, 0.45f, 1f);
            }
        }
    }

    void selectSound(int soundindex, bool selected) {
        GameObject optionbutton = allsoundsets[soundindex];

        optionbutton.transform.GetChild(2).gameObject.SetActive(selected);
        

        // Child 0 holds two bars that animate while the set is chosen; it is shown or hidden with
        // the selection.
        GameObject distothingie = optionbutton.transform.GetChild(0).gameObject;
        distothingie.SetActive(selected);
        
        // Running loops are cancelled first; otherwise each reselection would stack another
        // ping-pong tween on the same bars.
        LeanTween.cancel(distothingie.transform.GetChild(0).gameObject);
        LeanTween.cancel(distothingie.transform.GetChild(1).gameObject);

        // The bars start at opposite extremes and ping-pong in opposite directions every 0.15
        // seconds: one goes from 1.2 down to 0.1, and the mirrored one from 0.1 up to 1.2. The
        // loops restart even on deselection, while the parent is hidden.
        distothingie.transform.GetChild(0).transform.localScale = new Vector3(1f, 1.2f, 1f);
        distothingie.transform.GetChild(1).transform.localScale = new Vector3(-1f, 0.1f, 1f);

        LeanTween.scaleY(distothingie.transform.GetChild(0).gameObject, 0.1f, 0.15f).setEaseInOutQuad().setLoopPingPong();
        LeanTween.scaleY(distothingie.transform.GetChild(1).gameObject, 1.2f, 0.15f).setEaseInOutQuad().setLoopPingPong();

    }

    void Update() {
        // Escape acts as the back button; clickBack's navclicked check stops repeats during the
        // fade.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            clickBack();
        }
    }

    void selectTrombone(int btnindex, bool selected) {
        // Every call restarts clip 0 on the shared effects source, so a loop that calls this for
        // all eight trombones produces one click rather than eight.
        playSFX(0);
        GameObject optionbutton = alltrombones[btnindex];
        GameObject check = optionbutton.transform.GetChild(4).gameObject;
        GameObject glow = optionbutton.transform.GetChild(0).gameObject;
        // Child 3 is faded to 0.15 when not chosen; initializeLocks parks this same child off view
        // for locked trombones.
        CanvasGroup opacityChanger = optionbutton.transform.GetChild(3).gameObject.transform.GetComponent<CanvasGroup>();
        // Child 6 is hidden first and shown again only for the chosen trombone, so a full pass
        // leaves it visible on just that one.
        optionbutton.transform.GetChild(6).gameObject.SetActive(false);

        if (selected) {
            optionbutton.transform.GetChild(6).gameObject.SetActive(true);
            opacityChanger.alpha = 1f;
            optionbutton.transform.localScale = new Vector3(1.15f, 2f, 1f);
            LeanTween.scale(optionbutton, new Vector3(1f, 1f, 1f), 0.13f).setEaseOutQuart();
        }
        else {
            opacityChanger.alpha = 0.15f;
        }

        
        check.SetActive(selected);
        glow.SetActive(selected);
    }

    void showTrombHover(int btnindex, bool show) {
        if (show) {
            playSFX(3);
        }

        //first, check if this one is already selected
        bool ignorehover = false;

        // ignorehover is set when btnindex is the selected trombone, so hovering never changes the
        // chosen one's glow or badge.
        for (int d = 0; d < 8; d++) {
            if (selectedtrombone[d]) {
                if (btnindex == d) {
                    ignorehover = true;
                }
            }
        }

        GameObject optionbutton = alltrombones[btnindex];
        GameObject glow = optionbutton.transform.GetChild(1).gameObject;

        GameObject badge = null;
        Image badgeimg = null;
        // Trombone 0 has no badge child, so badge stays null and the checks below skip the badge
        // styling.
        if (btnindex > 0) {
            badge = optionbutton.transform.GetChild(5).gameObject;
            badgeimg = badge.GetComponent<Image>();
        }
        

        //selected ones don't toggle hover
        if (!ignorehover) {
            glow.SetActive(show);

            if (show) {
                glow.transform.localScale = new Vector3(0.92f, 0.92f, 0.92f);
                LeanTween.scale(glow, new Vector3(1f, 1f, 1f), 0.15f).setEaseOutQuart();

                // Unity's implicit bool conversion on objects is false for null, so this works as
                // a null check.
                if (badge) {
                    badgeimg.color = new Color (1f, 1f, 1f, 1f);
                    badge.transform.localScale = new Vector3(0.55f, 0.55f, 1f);
                }
            }
            else if (badge) {
                badgeimg.color = new Color (1f, 1f, 1f, 0.5f);
                badge.transform.localScale = new Vector3(0.45f, 0.45f, 1f);
            }
        }
    }

    void selectCharacter(int btnindex, bool selected) {
        GameObject optionbutton = allcharacterportraits[btnindex];
        CanvasGroup icon = optionbutton.transform.GetChild(0).gameObject.GetComponent<CanvasGroup>();
        GameObject border = optionbutton.transform.GetChild(2).gameObject;
        CanvasGroup borderalpha = border.GetComponent<CanvasGroup>();

        // Child 4, the name text that selectColor fills, is hidden first and shown only for the
        // selected portrait.
        optionbutton.transform.GetChild(4).gameObject.SetActive(false);

        float borderopacity = 1f;
        Vector3 bordersize = new Vector3(1f,1f, 1f);

        // Unselected portraits fade the icon to 0.14, and their border tweens to near-zero size
        // and zero opacity.
        if (!selected) {
            icon.alpha = 0.14f;
            bordersize = new Vector3(0.01f, 0.01f, 0.01f);
            borderopacity = 0f;
        }

        if (selected) {
            icon.alpha = 1f;
            optionbutton.transform.GetChild(4).gameObject.SetActive(true);
            optionbutton.transform.localScale = new Vector3(1f, 1.35f, 1f);
            LeanTween.scale(optionbutton, new Vector3(1f, 1f, 1f), 0.13f).setEaseOutQuart();
        }

        LeanTween.alphaCanvas(borderalpha, borderopacity, 0.2f).setEaseOutQuint();

        // The border is always snapped to 0.01 before tweening, so a selected portrait's border
        // grows in from nothing each time this runs.
        border.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        LeanTween.scale(border, bordersize, 0.15f).setEaseOutQuint();
    }

    void showHover(int btnindex, bool show) {
        if (show) {
            playSFX(3);
        }
        
        GameObject optionbutton = allcharacterportraits[btnindex];
        GameObject glow = optionbutton.transform.GetChild(1).gameObject;
        CanvasGroup glowalpha = glow.GetComponent<CanvasGroup>();

        GameObject badge = null;
        // Only portraits 2 and 3 have a lock badge at child 3.
        if (btnindex > 1) {
            badge = optionbutton.transform.GetChild(3).gameObject;
        }

        if (show) {
            glowalpha.alpha = 1f;
            glow.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            LeanTween.scale(glow, new Vector3(1f, 1f, 1f), 0.1f).setEaseOutQuint();

            // A locked portrait's badge grows to 0.8 on hover and returns to 0.75 when the pointer
            // leaves.
            if (!unlockedchars[btnindex] && badge) {
                badge.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
        }
        else {
            // ignorehover ends up true only when the portrait is not selected; then the glow is
            // cleared. The selected portrait keeps its glow when the pointer leaves.
            bool ignorehover = true;
            if (selectedportrait[btnindex]) {
                ignorehover = false;
            }

            if (ignorehover) {
                glowalpha.alpha = 0f;
                if (badge) {
                    badge.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                }
            }
        }
    }

    //make your choice
    public void clickChr0() {
        // Each public wrapper from here down only forwards its fixed index to the matching private
        // handler. The number in the name equals the argument, except for the vibe wrappers, where
        // Vibe1 and Vibe2 pass 0 and 1.
        clickChr(0);
    }

    public void clickChr1() {
        clickChr(1);
    }

    public void clickChr2() {
        clickChr(2);
    }

    public void clickChr3() {
        clickChr(3);
    }

    public void clickChr4() {
        clickChr(4);
    }

    public void clickColor0() {
        clickColor(0);
    }

    public void clickColor1() {
        clickColor(1);
    }

    public void clickColor2() {
        clickColor(2);
    }

    public void clickColor3() {
        clickColor(3);
    }

    public void clickColor4() {
        clickColor(4);
    }

    public void clickColor5() {
        clickColor(5);
    }

    public void clickColor6() {
        clickColor(6);
    }

    public void clickColor7() {
        clickColor(7);
    }

    public void clickTmb0() {
        clickTmb(0);
    }

    public void clickTmb1() {
        clickTmb(1);
    }

    public void clickTmb2() {
        clickTmb(2);
    }

    public void clickTmb3() {
        clickTmb(3);
    }

    public void clickTmb4() {
        clickTmb(4);
    }

    public void clickTmb5() {
        clickTmb(5);
    }

    public void clickTmb6() {
        clickTmb(6);
    }

    public void clickTmb7() {
        clickTmb(7);
    }

    public void clickSfx0() {
        clickSFX(0);
    }

    public void clickSfx1() {
        clickSFX(1);
    }

    public void clickSfx2() {
        clickSFX(2);
    }

    public void clickSfx3() {
        clickSFX(3);
    }

    public void clickSfx4() {
        clickSFX(4);
    }

    public void clickSfx5() {
        clickSFX(5);
    }

    //check for hover over
    public void hoverOverChr0() {
        hoverOverChr(0);
    }

    public void hoverOverChr1() {
        hoverOverChr(1);
    }

    public void hoverOverChr2() {
        hoverOverChr(2);
    }

    public void hoverOverChr3() {
        hoverOverChr(3);
    }

    public void hoverOverChr4() {
        hoverOverChr(4);
    }

    //check for hover off
    public void hoverOutChr0() {
        hoverOutChr(0);
    }

    public void hoverOutChr1() {
        hoverOutChr(1);
    }

    public void hoverOutChr2() {
        hoverOutChr(2);
    }

    public void hoverOutChr3() {
        hoverOutChr(3);
    }

    public void hoverOutChr4() {
        hoverOutChr(4);
    }

    public void hoverOverTmb0() {
        hoverOverTmb(0);
    }

    public void hoverOverTmb1() {
        hoverOverTmb(1);
    }

    public void hoverOverTmb2() {
        hoverOverTmb(2);
    }

    public void hoverOverTmb3() {
        hoverOverTmb(3);
    }

    public void hoverOverTmb4() {
        hoverOverTmb(4);
    }

    public void hoverOverTmb5() {
        hoverOverTmb(5);
    }

    public void hoverOverTmb6() {
        hoverOverTmb(6);
    }

    public void hoverOverTmb7() {
        hoverOverTmb(7);
    }

    public void hoverOutTmb0() {
        hoverOutTmb(0);
    }

    public void hoverOutTmb1() {
        hoverOutTmb(1);
    }

    public void hoverOutTmb2() {
        hoverOutTmb(2);
    }

    public void hoverOutTmb3() {
        hoverOutTmb(3);
    }

    public void hoverOutTmb4() {
        hoverOutTmb(4);
    }

    public void hoverOutTmb5() {
        hoverOutTmb(5);
    }

    public void hoverOutTmb6() {
        hoverOutTmb(6);
    }

    public void hoverOutTmb7() {
        hoverOutTmb(7);
    }

    public void hoverOverColor0() {
        hoverOverColor(0);
    }

    public void hoverOverColor1() {
        hoverOverColor(1);
    }

    public void hoverOverColor2() {
        hoverOverColor(2);
    }

    public void hoverOverColor3() {
        hoverOverColor(3);
    }

    public void hoverOverColor4() {
        hoverOverColor(4);
    }

    public void hoverOverColor5() {
        hoverOverColor(5);
    }

    public void hoverOverColor6() {
        hoverOverColor(6);
    }

    public void hoverOverColor7() {
        hoverOverColor(7);
    }

    public void hoverOutColor0() {
        hoverOutColor(0);
    }

    public void hoverOutColor1() {
        hoverOutColor(1);
    }

    public void hoverOutColor2() {
        hoverOutColor(2);
    }

    public void hoverOutColor3() {
        hoverOutColor(3);
    }

    public void hoverOutColor4() {
        hoverOutColor(4);
    }

    public void hoverOutColor5() {
        hoverOutColor(5);
    }

    public void hoverOutColor6() {
        hoverOutColor(6);
    }

    public void hoverOutColor7() {
        hoverOutColor(7);
    }

    public void hoverOverSound0() {
        hoverOverSound(0);
    }

    public void hoverOverSound1() {
        hoverOverSound(1);
    }

    public void hoverOverSound2() {
        hoverOverSound(2);
    }

    public void hoverOverSound3() {
        hoverOverSound(3);
    }

    public void hoverOverSound4() {
        hoverOverSound(4);
    }

    public void hoverOverSound5() {
        hoverOverSound(5);
    }

    public void hoverOutSound0() {
        hoverOutSound(0);
    }

    public void hoverOutSound1() {
        hoverOutSound(1);
    }

    public void hoverOutSound2() {
        hoverOutSound(2);
    }

    public void hoverOutSound3() {
        hoverOutSound(3);
    }

    public void hoverOutSound4() {
        hoverOutSound(4);
    }

    public void hoverOutSound5() {
        hoverOutSound(5);
    }

    public void hoverOverVibe1() {
        hoverVibe(true, 0);
    }

    public void hoverOutVibe1() {
        hoverVibe(false, 0);
    }

    public void clickVibe1() {
        selectVibe(0, true);
    }

    public void hoverOverVibe2() {
        hoverVibe(true, 1);
    }

    public void hoverOutVibe2() {
        hoverVibe(false, 1);
    }

    public void clickVibe2() {
        selectVibe(1, true);
    }



    
    void hoverOverSound(int whichsound) {
        // The selected set is skipped so its glow, lit as the selection marker, is not turned off
        // on hover out.
        if (!selectedsoundset[whichsound]) {
            showSoundHover(whichsound, true);
        }
    }

    void hoverOutSound(int whichsound) {
        if (!selectedsoundset[whichsound]) {
            showSoundHover(whichsound, false);
        }
    }

    void hoverVibe(bool over, int ind) {
        // Only the vibe not currently chosen reacts. Hovering tints it half white and pops it from
        // 1.1, and leaving makes it transparent again; cancelling first stops an earlier pop from
        // fighting the new one.
        if (over && ind != GlobalVariables.chosen_vibe) {
            playSFX(3);
            allvibes[ind].transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
            allvibes[ind].transform.localScale = new Vector3(1.1f, 1.1f, 1f);
            LeanTween.cancel(allvibes[ind]);
            LeanTween.scale(allvibes[ind], new Vector3(1f, 1f, 1f), 0.12f).setEaseOutQuart();
        }

        if (!over && ind != GlobalVariables.chosen_vibe) {
            allvibes[ind].transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        }
    }

    void selectVibe(int ind, bool makesound) {
        // initializeSelections passes false, so restoring the stored vibe at load makes no sound
        // or flash.
        if (makesound) {
            playSFX(0);
            quickFlash();
        }
        GlobalVariables.chosen_vibe = ind;

        // otherind is 1 when ind is 0 and 0 otherwise, so the two buttons always end in opposite
        // states.
        int otherind = 0;

        if (ind == 0) {
            otherind = 1;
        }

        GameObject active = allvibes[ind];
        active.transform.GetComponent<Image>().color = new Color(0.95f, 0.2f, 0.33f, 1f);
        active.transform.GetChild(0).gameObject.SetActive(true);
        active.transform.GetChild(1).GetComponent<Text>().color = new Color(1f, 1f, 1f, 1f);

        active.transform.localScale = new Vector3(1f, 1.5f, 1f);
        // Any pending hover pop is cancelled so the squash from 1.5 to 1 plays alone.
        LeanTween.cancel(active);
        LeanTween.scaleY(active, 1f, 0.15f).setEaseOutQuart();
        
        GameObject inactive = allvibes[otherind];
        inactive.transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        inactive.transform.GetChild(0).gameObject.SetActive(false);
        inactive.transform.GetChild(1).GetComponent<Text>().color = new Color(1f, 1f, 1f, 0.75f);
    }

    void clickColor(int colorindex) {
        // The color index is saved directly as chosen_character, since colors 0 to 7 line up with
        // characters 0 to 7.
        saveCharacterChoice(colorindex);
        GameObject portraitbtn = allcharacterportraits[0];
        quickFlash();

        bool cangrow = true;

        // Colors 0 to 3 belong to the first portrait and 4 to 7 to the second. For example color 6
        // sets selectedcolor2 to 2; if portrait 1 was not picked, clickChr(1) then saves 1 + 2 + 3
        // = 6, the same value, and plays that voice.
        if (colorindex < 4) {
            selectedcolor1 = colorindex;

            if (!selectedportrait[0]) {
                showHover(0, true);
                // clickChr already stretches the portrait through selectCharacter, so cangrow
                // turns off the smaller 1.05 stretch below and only that larger one plays.
                cangrow = false;

                clickChr(0);
            }

            // Only the clicked group's check marks are rewritten; the other group's mark stays as
            // it was.
            for (int i = 0; i < 4; i++) {
                if (i == colorindex) {
                    selectColor(i, true);
                    continue;
                }
                selectColor(i, false);
            }
        }
        else if (colorindex > 3) {
            selectedcolor2 = colorindex - 4;

            if (!selectedportrait[1]) {
                showHover(1, true);
                cangrow = false;


                clickChr(1);
            }

            portraitbtn = allcharacterportraits[1];

            for (int i = 4; i < 8; i++) {
                if (i == colorindex) {
                    selectColor(i, true);
                    continue;
                }
                selectColor(i, false);
            }
        }

        playSFX(0);
        // When the portrait was already picked, a small 1.05 vertical stretch marks the change.
        if (cangrow) {
            portraitbtn.transform.localScale = new Vector3(1f, 1.05f, 1f);
            LeanTween.scale(portraitbtn, new Vector3(1f, 1f, 1f), 0.13f).setEaseOutQuart();
        }
    }

    void saveCharacterChoice(int charchoice) {
        GlobalVariables.chosen_character = charchoice;
        Debug.Log("SAVED CHARACTER: " + GlobalVariables.chosen_character);
    }

    void hoverOverColor(int colorindex) {
        playSFX(3);
        // Hover enlarges the swatch instantly from 0.75 to 0.9 with no tween; leaving restores
        // 0.75.
        allcolors[colorindex].transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
    }

    void hoverOutColor(int colorindex) {
        allcolors[colorindex].transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
    }

    void selectColor(int colorindex, bool show) {
        //controls check mark
        GameObject coloroption = allcolors[colorindex];
        coloroption.transform.GetChild(0).gameObject.SetActive(show);

        // charindex is the variant within its group; for example color 5 gives charindex 1 on
        // portrait 1.
        int charindex = colorindex;
        GameObject portraitbtn = allcharacterportraits[0];
        if (colorindex > 3) {
            charindex -= 4;
            portraitbtn = allcharacterportraits[1];
        }

        //change character name
        if (show) {
            // Child 4 holds the name text, and its child 0 holds a shadow copy; both receive the
            // same name.
            GameObject obj = portraitbtn.transform.GetChild(4).gameObject;

            Text chartxt = obj.GetComponent<Text>();

            Text charshade = obj.transform.GetChild(0).GetComponent<Text>();

            chartxt.text = charnames[colorindex];
            charshade.text = charnames[colorindex];
        }

        //controls if other char sprite is visible
        if (show) {
            // Child 0 of the portrait holds one sprite per variant. Only the chosen sprite stays
            // active, and it bounces in from 0.8 over 0.25 seconds.
            for (int i = 0; i < 4; i++) {
                if (i == charindex) {
                    portraitbtn.transform.GetChild(0).transform.GetChild(i).gameObject.SetActive(true);
                    portraitbtn.transform.GetChild(0).transform.GetChild(i).gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                    LeanTween.scale(portraitbtn.transform.GetChild(0).transform.GetChild(i).gameObject, new Vector3(1f, 1f, 1f), 0.25f).setEaseOutBounce();
                    continue;
                }
                portraitbtn.transform.GetChild(0).transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    void clickTmb(int tmbnum) {
        bool neato = false;
        // A locked trombone only gets the locked-click feedback; the choice and its visuals stay
        // as they were.
        if (unlockedtrombones[tmbnum]) {
            neato = true;
            playSFX(0);
        } else {
            clickedLockedThing();
        }

        if (neato) {//lol
        quickFlash();
        // The full pass writes chosen_trombone and resets every button, so only the clicked
        // trombone ends up flagged and lit.
        for (int t = 0; t < 8; t++) {
            if (tmbnum == t) {
                Debug.Log("CLICKED TROMBONE " + t);
                GlobalVariables.chosen_trombone = t;

                // The flag is set before showTrombHover so the new choice's hover glow is left
                // alone; the others, now unflagged, have their hover glow and badge reset.
                selectedtrombone[t] = true;
                selectTrombone(t, true);
                showTrombHover(t, true);
            }
            else {
                selectedtrombone[t] = false;
                selectTrombone(t, false);
                showTrombHover(t, false);
            }
        }
        }
    }

    void clickSFX(int tmbnum) {
        bool neato = false;
        // Follows the same pattern as clickTmb, but for sound sets; here effect 0 plays after the
        // flash instead of before it.
        if (unlockedsoundsets[tmbnum]) {
            neato = true;
        } else {
            clickedLockedThing();
        }

        if (neato) {//lol
            quickFlash();
            playSFX(0);
            for (int t = 0; t < allsoundsets.Length; t++) {
                if (tmbnum == t) {
                    Debug.Log("CLICKED SOUND_SET " + t);
                    GlobalVariables.chosen_soundset = t;

                    selectedsoundset[t] = true;
                    selectSound(t, true);
                    showSoundHover(t, true);
                }
                else {
                    selectedsoundset[t] = false;
                    selectSound(t, false);
                    showSoundHover(t, false);
                }
            }
        }
    }

    void hoverOverTmb(int tmbnum) {
        showTrombHover(tmbnum, true);
    }

    void hoverOutTmb(int tmbnum) {
        showTrombHover(tmbnum, false);
    }

    void clickChr(int charnum) {
        bool neato = false;
        // A locked portrait only gets the locked-click feedback.
        if (unlockedchars[charnum]) {
            neato = true;
        } else {
            clickedLockedThing();
        }

        if (neato) {//lol

            quickFlash();

        for (int c = 0; c < 4; c++) {
            if (charnum == c) {

                // Portrait 0 saves selectedcolor1 (0 to 3), and portrait 1 saves 1 +
                // selectedcolor2 + 3, giving 4 to 7. Portraits 2 and 3 save 8 and 9. Only
                // portraits 0 and 1 set and play a voice clip.
                if (charnum == 0) {
                    sfx_charnames.clip = allcharnames[c + selectedcolor1];
                    saveCharacterChoice(c + selectedcolor1);
                } else if (charnum == 1) {
                    sfx_charnames.clip = allcharnames[(c + selectedcolor2) + 3];
                    saveCharacterChoice(c + selectedcolor2 + 3);
                } else {
                    saveCharacterChoice(c + 6);
                }
                if (charnum == 0 || charnum == 1) {
                    sfx_charnames.Play();
                }
                
                playSFX(0);

                // The flag is set before showHover so the new pick keeps its glow; for the other
                // portraits the flag is cleared first, so showHover(c, false) clears their glow.
                selectedportrait[c] = true;
                selectCharacter(c, true);
                showHover(c, true);
            }
            else {
                selectedportrait[c] = false;
                selectCharacter(c, false);
                showHover(c, false);
            }
        }
        }
    }

    void hoverOverChr(int charnum) {
        showHover(charnum, true);
    }

    void hoverOutChr(int charnum) {
        showHover(charnum, false);
    }

    void clickedLockedThing() {
        // This shakes harder than quickFlash (1.1 versus 1.02) and ignores the reduced-flashing
        // setting.
        screenShake(1.1f);

        lockedred.alpha = 0.35f;

        // Cancelling lets rapid clicks restart the red fade from 0.35 instead of letting an older
        // tween continue.
        LeanTween.cancel(lockedred.gameObject);
        LeanTween.alphaCanvas(lockedred, 0f, 0.1f);

        playSFX(4);
    }
}
