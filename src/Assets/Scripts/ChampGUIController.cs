/*
 * Drives a five-letter word on screen that fills in as a counter rises from zero to ten. On Start,
 * startAnim takes two pip objects from each letter's first child, hides them and sets the letters
 * and their backings bobbing. advanceCounter shows or hides pips and pops the letter that owns
 * them. At ten it calls doRainbow so the repeating timer cycles the colours.
 */
using UnityEngine;

using UnityEngine.UI;

public class ChampGUIController : MonoBehaviour
{
    /// <summary>
    /// Each letter needs an Image, plus a first child that has an Image and two children used as
    /// pips.
    /// </summary>
    public GameObject[] letters = new GameObject[5];

    /// <summary>
    /// Filled by startAnim, so letter i owns pips 2i and 2i+1, which makes the owning letter the
    /// counter halved and floored.
    /// </summary>
    private GameObject[] champlvl = new GameObject[10];

    /// <summary>
    /// Runs from 0 to 10, and is also the index of the next pip to show.
    /// </summary>
    public int healthcounter = 0;

    private float[] rainbowcounter = new float[5];

    private bool rainbowing = false;

    void Start()
    {
        startAnim();

        // The first tick comes after 1s, then one every 0.05s, but ticks do nothing until
        // rainbowing is set.
        InvokeRepeating("rainbowEffect", 1f, 0.05f);
    }


    public void hideChampText()
    {
        letters[0].transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only a change of 1 or -1 does anything, and +1 at ten or -1 at zero also does nothing.
    /// </summary>
    public void advanceCounter(int change)
    {
        if (healthcounter < 10 && change == 1)
        {
            champlvl[healthcounter].SetActive(true);
            champlvl[healthcounter].transform.localScale = new Vector3(3f, 2f, 1f);
            // Cancels any running tween on the pip so a quick repeat restarts the pop from the 3x2
            // scale.
            LeanTween.cancel(champlvl[healthcounter]);
            LeanTween.scale(champlvl[healthcounter], new Vector3(1f, 1f, 1f), 0.2f).setEaseOutQuart();

            // For example, a counter of 3 scales letter 1, which owns pip 3.
            letters[Mathf.FloorToInt(healthcounter * 0.5f)].transform.localScale = new Vector3(3f, 3f, 1f);
            LeanTween.scale(letters[Mathf.FloorToInt(healthcounter * 0.5f)], new Vector3(1f, 1f, 1f), 0.15f).setEaseOutQuart();


            healthcounter += 1;

            if (healthcounter == 10)
            {
                doRainbow(true);

                rainbowing = true;
            }
        }
        else if (healthcounter > 0 && healthcounter < 10 && change == -1)
        {
            healthcounter -= 1;
            champlvl[healthcounter].SetActive(false);

            letters[Mathf.FloorToInt(healthcounter * 0.5f)].transform.localScale = new Vector3(1f, 0.25f, 1f);
            LeanTween.scale(letters[Mathf.FloorToInt(healthcounter * 0.5f)], new Vector3(1f, 1f, 1f), 0.15f).setEaseOutQuart();
        }
        else if (healthcounter > 0 && healthcounter == 10 && change == -1)
        {
            doRainbow(false);

            healthcounter = 0;

            foreach (GameObject per in champlvl)
            {
                per.SetActive(false);
            }

            foreach (GameObject letter in letters)
            {
                letter.transform.localScale = new Vector3(1f, 3.5f, 1f);
                LeanTween.scale(letter, new Vector3(1f, 1f, 1f), 0.11f).setEaseOutQuart();
            }
        }
    }

    private void rainbowEffect()
    {
        if (rainbowing)
        {
            int counter = 0;
            int backcounter = 1;
            foreach (GameObject letter in letters)
            {
                Image letterimage = letter.transform.GetComponent<Image>();
                Image backimage = letter.transform.GetChild(0).GetComponent<Image>();
                float tempnum = rainbowcounter[counter];

                // Each tick adds 0.14, and a value past 1 wraps to 0, so 0.98 becomes 1.12 and
                // then resets to 0.
                tempnum += 0.14f;

                if(tempnum > 1f)
                {
                    tempnum = 0f;
                }

                rainbowcounter[counter] = tempnum;

                letterimage.color = Color.HSVToRGB(tempnum, 0.77f, 0.95f);
                // The backing takes the next letter's hue, and the last letter wraps round to
                // letter 0.
                backimage.color = Color.HSVToRGB(rainbowcounter[backcounter], 0.77f, 0.95f);

                letterimage = null;

                counter++;
                backcounter++;
                if(backcounter > 4)
                {
                    backcounter = 0;
                }
            }
        }
    }

    private void doRainbow(bool onoroff)
    {
        if (onoroff)
        {
            for(int i = 0; i < 5; i++)
            {
                // The starting hues 1, 0.88, 0.76, 0.64 and 0.52 stagger the colours across the
                // five letters.
                rainbowcounter[i] = 1f - (i * 0.12f);
            }
        }
        else if(!onoroff) {
            foreach(GameObject letter in letters)
            {
                Image letterimage = letter.transform.GetComponent<Image>();
                Image backimage = letter.transform.GetChild(0).GetComponent<Image>();

                // Restores the idle look: faint white letters over mostly opaque black backings.
                letterimage.color = new Color(1f, 1f, 1f, 0.25f);
                backimage.color = new Color(0f, 0f, 0f, 0.75f);

                letterimage = null;
            }
        }

        rainbowing = onoroff;
    }

    private void startAnim()
    {
        int interCounter = 0;
        foreach (GameObject letter in letters)
        {

            // This must run before advanceCounter, which indexes champlvl.
            champlvl[interCounter] = letter.transform.GetChild(0).GetChild(0).gameObject;
            interCounter++;
            champlvl[interCounter] = letter.transform.GetChild(0).GetChild(1).gameObject;
            interCounter++;
        }


        float counter = 0f;
        foreach (GameObject letter in letters)
        {
            float tempdouble = counter;
            LeanTween.moveLocalY(letter, letter.transform.localPosition.y + 10f, 0.2f).setEaseInOutQuad().setLoopPingPong().setDelay(tempdouble);

            GameObject back = letter.transform.GetChild(0).gameObject;
            LeanTween.moveLocalY(back, back.transform.localPosition.y + 20f, 0.4f).setEaseInOutQuad().setLoopPingPong().setDelay(tempdouble);

            // Each letter starts bobbing 0.24s after the one before it, which makes a wave.
            counter += 0.24f;
        }

        // Pips start hidden to match a counter of zero.
        foreach(GameObject per in champlvl)
        {
            per.SetActive(false);
        }
    }
}
