using UnityEngine;

//on each background prefab: the beat pulse and the level's background events
public class BGController : MonoBehaviour
{
    public void tickbg()
    {
        LeanTween.cancel(gameObject);
        transform.localScale = new Vector3(1.02f, 1.02f, 1f);
        LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 0.2f).setEaseOutQuad();
    }

    public void bgMove(int eventnum)
    {
        GameObject bgpiece = transform.GetChild(eventnum - 1).gameObject;
        LeanTween.cancel(bgpiece);
        LeanTween.moveLocalY(bgpiece, bgpiece.transform.localPosition.y + 0.5f, 0.25f).setEaseInOutQuad().setLoopCount(2).setLoopPingPong();
    }
}
