/*
 * Loops a coin flip forever. Each 0.75 s Y rotation's completion callback starts the next one,
 * swapping the front and back faces at the edge-on 90° point, and each face shines briefly just
 * before it turns away.
 */
using UnityEngine;

public class CoinSpin : MonoBehaviour
{
    public GameObject cfront;
    public CanvasGroup shinef;
    public GameObject cback;
    public CanvasGroup shineb;
    void Start()
    {
        // The back starts edge-on, so only the front shows.
        LeanTween.rotateY(cback, 90.0f, 0.0f);
        pt1();
    }

    void pt1()
    {
        LeanTween.rotateY(cfront, 90.0f, 0.75f).setEaseInQuart().setOnComplete(pt2);
        LeanTween.alphaCanvas(shinef, 0.75f, 0.15f).setDelay(0.5f).setEaseOutQuart().setOnComplete(shinefoff);
    }

    void pt2()
    {
        LeanTween.rotateY(cback, 0.0f, 0.75f).setEaseOutQuart().setOnComplete(pt3);
    }

    void pt3()
    {
        LeanTween.rotateY(cback, 90.0f, 0.75f).setEaseInQuart().setOnComplete(pt4);
        LeanTween.alphaCanvas(shineb, 0.75f, 0.15f).setDelay(0.5f).setEaseOutQuart().setOnComplete(shineboff);
    }

    void pt4()
    {
        LeanTween.rotateY(cfront, 0.0f, 0.75f).setEaseOutQuart().setOnComplete(pt1);
    }

    void shinefoff()
    {
        LeanTween.alphaCanvas(shinef, 0.0f, 0.15f).setEaseOutQuart();
    }

        void shineboff()
    {
        LeanTween.alphaCanvas(shineb, 0.0f, 0.15f).setEaseOutQuart();
    }

}
