using UnityEngine;

//plays babble sounds one after another while a line of dialogue types
public class BabbleController : MonoBehaviour
{
    private int babblesleft;

    public void doBabbles(int numbabbles)
    {
        CancelInvoke("babble");
        babblesleft = numbabbles;
        if (babblesleft > 0)
            InvokeRepeating("babble", 0f, 0.12f);
    }

    void babble()
    {
        if (babblesleft <= 0)
        {
            CancelInvoke("babble");
            return;
        }
        babblesleft--;
        AudioSource[] babbles = GetComponents<AudioSource>();
        babbles[Random.Range(0, babbles.Length)].Play();
    }
}
