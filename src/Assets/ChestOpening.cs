/*
 * Runs a chest-opening reward screen. startUnlockAnim uses unlock_location and the save's
 * progression counters to choose which prize to show, brings the chest in, and enables clicking
 * after a short delay. Each clickChest call shakes the chest harder as the remaining count falls.
 * When the count reaches zero, finishClicks advances the matching save counter, saves, and reveals
 * the prize; showOK later grants achievements and shows the OK button. clickOK hands control back
 * to whichever of csc or tsc is set, and clears screenopen shortly afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestOpening : MonoBehaviour
{

    public CardSceneController csc;
    public TootVesselSceneScript tsc;

    /// <summary>
    /// Picks both the prize index and the save counter that gets advanced; the handled values are
    /// "cards", "treblebaboon" and "bassbaboon". Any other value shows index 0 and advances no
    /// counter.
    /// </summary>
    public string unlock_location = "";

    /// <summary>
    /// True from startUnlockAnim until 0.65 s after clickOK.
    /// </summary>
    public bool screenopen = false;

    public Text itemnametxt;
    public Image itemimage;
    public RainbowEffect rescript;
    public GameObject itemstarburst;
    public GameObject okbtn;

    /// <summary>
    /// Gates clickChest. Only activateClicks sets it; startUnlockAnim and finishClicks clear it, so
    /// clicks during the entrance or after the prize is given are ignored.
    /// </summary>
    bool canclick = false;
    public CanvasGroup starburstcg;

    public Rigidbody chestbody;

    public GameObject chestobj;
    public GameObject chestpanel;
    public CanvasGroup chestcg;

    public GameObject clicktext1;
    public GameObject clicktext2;
    public GameObject clicktext3;

    public GameObject clicknum;
    public Text clickcount1;
    public Text clickcount2;

    public GameObject prizepanel;

    public CanvasGroup flasher;

    /// <summary>
    /// Indexed by the same sprite_num as unlockimages, so the two arrays must stay in matching
    /// order with 15 entries.
    /// </summary>
    private string[] unlocknames = new string[]
    {
        "Silver Trombone",
        "Red Trombone",
        "Blue Trombone",
        "Green Trombone",
        "Pink Trombone",
        "Polygon Trombone", //5
        "Champ Trombone",
        "Mysterious Blue Key",
        "Mysterious Red Key",
        "Character: Polygon",
        "Character: Servant of Babi", //10
        "Sound Set: Muted",
        "Sound Set: 8-bit",
        "Sound Set: In the club",
        "Sound Set: Gassy",
    };

    public Sprite[] unlockimages = new Sprite[15];

    public AudioSource mus_chest;
    public AudioSource sfx_clicking;
    public AudioSource sfx_chest_got;
    public AudioSource sfx_airhorn;
    public AudioSource sfx_okclick;

    /// <summary>
    /// clickcount counts down from maxclickcount to zero, one per accepted click.
    /// </summary>
    int maxclickcount = 99;
    int clickcount = 20;

    // Use this for initialization
    void Start()
    {
        this.gameObject.transform.gameObject.SetActive(true);
        okbtn.SetActive(false);

        chestobj.SetActive(false);
        chestpanel.SetActive(false);
        prizepanel.SetActive(false);

        clicktext1.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
        // The three click prompts pulse between 0.85 and 1 scale, each started 0.04 s after the
        // previous one so they ripple.
        LeanTween.scale(clicktext1, new Vector3(1.0f, 1.0f, 1.0f), 0.2f).setEaseInOutQuint().setLoopPingPong();

        clicktext2.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
        LeanTween.scale(clicktext2, new Vector3(1.0f, 1.0f, 1.0f), 0.2f).setDelay(0.04f).setEaseInOutQuint().setLoopPingPong();

        clicktext3.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
        LeanTween.scale(clicktext3, new Vector3(1.0f, 1.0f, 1.0f), 0.2f).setDelay(0.08f).setEaseInOutQuint().setLoopPingPong();

        LeanTween.rotateAround(itemstarburst, new Vector3(0, 0, 360), 360.0f, 14f).setEaseLinear().setLoopClamp();
    }

    public void startUnlockAnim()
    {
        // For "cards" the index is the count of demon sets already earned, so the upcoming prize
        // is shown before finishClicks increments it; for example, 0 sets shows index 0, "Silver
        // Trombone". Awakening counts outside 0 to 3 leave the index at 0.
        var sprite_num = 0;

        if (this.unlock_location == "cards")
        {
            sprite_num = GlobalVariables.localsave.progression_demon_sets;
        }
        else if (this.unlock_location == "treblebaboon")
        {
            // Treble awakenings 0, 1, 2 and 3 map to indices 9, 11, 12 and 7.
            if (GlobalVariables.localsave.progression_treble_awakenings == 0)
            {
                sprite_num = 9;
            } else if (GlobalVariables.localsave.progression_treble_awakenings == 1)
            {
                sprite_num = 11;
            } else if (GlobalVariables.localsave.progression_treble_awakenings == 2)
            {
                sprite_num = 12;
            } else if (GlobalVariables.localsave.progression_treble_awakenings == 3)
            {
                sprite_num = 7;
            }
        }
        else if (this.unlock_location == "bassbaboon")
        {
            // Bass awakenings 0, 1, 2 and 3 map to indices 13, 14, 10 and 8.
            if (GlobalVariables.localsave.progression_bass_awakenings == 0)
            {
                sprite_num = 13;
            }
            else if (GlobalVariables.localsave.progression_bass_awakenings == 1)
            {
                sprite_num = 14;
            }
            else if (GlobalVariables.localsave.progression_bass_awakenings == 2)
            {
                sprite_num = 10;
            }
            else if (GlobalVariables.localsave.progression_bass_awakenings == 3)
            {
                sprite_num = 8;
            }
        }


        mus_chest.Play();
        screenopen = true;
        itemimage.sprite = this.unlockimages[sprite_num];
        itemnametxt.text = "''" + this.unlocknames[sprite_num] + "''";
        canclick = false;
        
        rescript.startRainbow();
        initializeChest();
        // Restarts the countdown at 99, or at 10 when the reduced-clicks setting is on.
        clickcount = maxclickcount;

        if (GlobalVariables.localsettings.acc_reducechestclicks)
        {
            clickcount = 10;
        }

        setCounterText();

        flasher.alpha = 0.0f;

        okbtn.SetActive(false);

        chestobj.SetActive(true);
        chestpanel.SetActive(true);
        prizepanel.SetActive(false);
        starburstcg.alpha = 0.0f;

        chestcg.alpha = 0.0f;
        LeanTween.alphaCanvas(chestcg, 1.0f, 0.4f);

        chestpanel.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        LeanTween.scale(chestpanel, new Vector3(1.0f, 1.0f, 1.0f), 0.5f).setEaseOutBack();

        // Keeps the physics body still while the tween raises the chest from y -20 to -1.75;
        // activateClicks wakes it again.
        chestbody.Sleep();

        chestobj.transform.localPosition = new Vector3(0.0f, -20.0f, 20.0f);
        LeanTween.moveLocalY(chestobj, -1.75f, 0.5f).setEaseOutBack();

        // The 0.8 s delay lets the 0.5 s entrance tweens finish before any click counts.
        Invoke("activateClicks", 0.8f);
    }

    void activateClicks()
    {
        canclick = true;
        chestbody.WakeUp();
    }

    /// <summary>
    /// Puts the chest back in its resting pose: y -1.75, no rotation, zero velocity.
    /// </summary>
    public void initializeChest()
    {
        chestbody.velocity = Vector3.zero;
        chestobj.transform.localPosition = new Vector3(0.0f, -1.75f, 20.0f);
        chestobj.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        chestbody.velocity = Vector3.zero;
    }

    void setCounterText()
    {
        clickcount1.text = clickcount.ToString();
        clickcount2.text = clickcount.ToString();
    }

    /// <summary>
    /// csc is checked first, so if both controllers are set, only csc is notified.
    /// </summary>
    public void clickOK()
    {
        sfx_okclick.Play();

        if (csc)
        {
            csc.hideDemonCanvas();
        }
        else if (tsc)
        {
            tsc.doneWithChestScene();
        }

        // A full flash that fades over 0.5 s hides the panels being switched off underneath it.
        flasher.alpha = 1.0f;
        LeanTween.alphaCanvas(flasher, 0.0f, 0.5f).setEaseOutQuint();
        okbtn.SetActive(false);

        chestobj.SetActive(false);
        chestpanel.SetActive(false);
        prizepanel.SetActive(false);

        // The 0.65 s delay outlasts the 0.5 s flash fade.
        Invoke("turnOffBoolean", 0.65f);
    }

    void turnOffBoolean()
    {
        screenopen = false;
    }

    public void clickChest()
    {
        if (canclick)
        {
            // curpos measures progress. With 99 clicks it runs from 1 on the first click to 99 on
            // the last; with 10 clicks it runs from 90 to 99. Volume therefore rises from 0.2525
            // up to 0.4975.
            var curpos = 100 - clickcount;

            sfx_clicking.pitch = Random.Range(0.8f, 1.2f);
            sfx_clicking.time = 0.0f;
            sfx_clicking.Play();
            sfx_clicking.volume = (0.25f + (curpos * 0.0025f));

            if (!GlobalVariables.localsettings.acc_reduceflashing)
            {
                starburstcg.alpha = 0.65f;
            } else
            {
                starburstcg.alpha = 0.05f;
            }

            // Scales the shake strength. It reaches the cap of 1 at curpos 72 (72 × 0.014 =
            // 1.008), so in the 99-click run the last 28 clicks hit at full force. In the 10-click
            // run every click is at full force.
            float forcemod = curpos * 0.014f;

            if (forcemod > 1.0f)
            {
                forcemod = 1.0f;
            }

            if (!GlobalVariables.localsettings.acc_reduceflashing)
            {
                LeanTween.alphaCanvas(starburstcg, 0.0f, 0.08f);
            } else
            {
                LeanTween.alphaCanvas(starburstcg, 0.0f, 0.02f);
            }

            if (!GlobalVariables.localsettings.acc_reduceflashing)
            {
                // The counter pops to 1.2 + curpos × 0.01 (for example, 1.7 at curpos 50) and then
                // shrinks back to 1 over 0.15 s.
                clicknum.transform.localScale = new Vector3(1.2f + (curpos * 0.01f), 1.2f + (curpos * 0.01f), 1.0f);
            } else
            {
                clicknum.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
            }

            LeanTween.scale(clicknum, new Vector3(1.0f, 1.0f, 1.0f), 0.15f).setEaseOutQuint();

            if (!GlobalVariables.localsettings.acc_reduceflashing)
            {
                chestpanel.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                // The panel tilts randomly up to ±35 × forcemod degrees, then rotates back to 0
                // over 0.1 s.
                chestpanel.transform.localEulerAngles = new Vector3(0.0f, 0.0f, Random.Range(-35 * forcemod, 35 * forcemod));
            } else
            {
                chestpanel.transform.localScale = new Vector3(1f, 1f, 1f);
                chestpanel.transform.localEulerAngles = new Vector3(0.0f, 0.0f, Random.Range(-1f * forcemod, 1f * forcemod));
            }

            LeanTween.rotateZ(chestpanel, 0.0f, 0.1f).setEaseOutQuint();
            LeanTween.scale(chestpanel, new Vector3(1.0f, 1.0f, 1.0f), 0.1f).setEaseOutQuint();

            if (!GlobalVariables.localsettings.acc_reduceflashing)
            {
                // The chest jumps to scale 7 and then tweens to 4. With reduced flashing it jumps
                // to 5 instead, and the x spin and sideways push are much smaller.
                chestobj.transform.localScale = new Vector3(7, 7, 7);
                chestbody.angularVelocity = new Vector3(Random.Range(-2000, 2000) * forcemod, Random.Range(-2000, 2000) * forcemod, Random.Range(-2000, 2000) * forcemod);
                chestbody.AddForce(new Vector3(Random.Range(-1000, 1000) * forcemod, Random.Range(-600, 600) * forcemod, 1000 * forcemod));
            } else
            {
                chestobj.transform.localScale = new Vector3(5, 5, 5);
                chestbody.angularVelocity = new Vector3(Random.Range(-100, 100) * forcemod, Random.Range(-2000, 2000) * forcemod, Random.Range(-2000, 2000) * forcemod);
                chestbody.AddForce(new Vector3(Random.Range(-100, 100) * forcemod, Random.Range(-600, 600) * forcemod, 1000 * forcemod));
            }

            LeanTween.scale(chestobj, new Vector3(4, 4, 4), 0.1f).setEaseOutQuad();

            clickcount -= 1;
            setCounterText();

            // Reaching zero ends the countdown. finishClicks clears canclick, so later calls do
            // nothing.
            if (clickcount < 1)
            {
                finishClicks();
            }
        }
    }

    void finishClicks()
    {

        if (this.unlock_location == "cards")
        {
            GlobalVariables.localsave.progression_demon_sets += 1;

            // Demon sets are capped at 7; awakening counters have no cap here.
            if (GlobalVariables.localsave.progression_demon_sets > 7)
            {
                GlobalVariables.localsave.progression_demon_sets = 7;
            }

            GlobalVariables.localsave.lore_dump_demon = true;
        }
        else if (this.unlock_location == "treblebaboon")
        {
            GlobalVariables.localsave.progression_treble_awakenings += 1;
            GlobalVariables.localsave.lore_dump_baboon_treble = true;
        }  else if (this.unlock_location == "bassbaboon")
        {
            GlobalVariables.localsave.progression_bass_awakenings += 1;
            GlobalVariables.localsave.lore_dump_baboon_bass = true;
        }

        // The save happens after the counter and lore flag change, so the new progress is stored
        // before the prize appears.
        SaverLoader.updateSavedGame();

        if (csc)
        {
            csc.saveanim.animateSave();
        }
        else if (tsc)
        {
            tsc.saveanim.animateSave();
        }

        
        rescript.stopRainbow();
        mus_chest.Stop();
        sfx_chest_got.Play();
        sfx_airhorn.Play();
        canclick = false;

        // With reduced flashing the flash is black instead of white. Either way it fades over 5 s
        // after a 0.25 s delay.
        if (GlobalVariables.localsettings.acc_reduceflashing)
        {
            flasher.transform.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 1f);
        }
        else
        {
            flasher.transform.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1f);
        }
        

        flasher.alpha = 1.0f;
        LeanTween.alphaCanvas(flasher, 0.0f, 5f).setEaseInOutQuint().setDelay(0.25f);

        prizepanel.SetActive(true);
        chestobj.SetActive(false);

        // 8.25 s covers the 5.25 s flash and leaves about 3 s more before the OK button appears.
        Invoke("showOK", 8.25f);
    }

    void showOK()
    {

        // Achievements are checked from the save counters, whatever unlock_location was. COLOR_ONE
        // needs exactly one demon set; COLOR_ALL needs all 7.
        if (GlobalVariables.localsave.progression_demon_sets == 1)
        {
            AchievementSetter.setAchievement("COLOR_ONE");
        }
        else if (GlobalVariables.localsave.progression_demon_sets == 7)
        {
            AchievementSetter.setAchievement("COLOR_ALL");
        }

        // Treble above 1 means the awakening that gave index 11 "Sound Set: Muted" is done. Bass
        // above 0 means index 13 "Sound Set: In the club" is done. Either one unlocks SOUND_ONE.
        if ((GlobalVariables.localsave.progression_treble_awakenings > 1) || (GlobalVariables.localsave.progression_bass_awakenings > 0))
        {
            AchievementSetter.setAchievement("SOUND_ONE");
        }

        // Treble above 2 covers indices 11 and 12, and bass above 1 covers 13 and 14, so SOUND_ALL
        // needs all four sound sets.
        if ((GlobalVariables.localsave.progression_treble_awakenings > 2) && (GlobalVariables.localsave.progression_bass_awakenings > 1))
        {
            AchievementSetter.setAchievement("SOUND_ALL");
        }

        okbtn.SetActive(true);
        // The button starts at 1.75 scale and bounces down to normal size over 0.2 s.
        okbtn.transform.localScale = new Vector3(1.75f, 1.75f, 1f);
        LeanTween.scale(okbtn, new Vector3(1f, 1f, 1f), 0.2f).setEaseOutBounce();
    }

    


}
