using UnityEngine;

//the baboon's face and mouth, shown through its Animator as DemonController shows its poses
public class NewBaboonController : MonoBehaviour
{
    public void makeBaboonFace(string face)
    {
        gameObject.GetComponent<Animator>().Play(face, 0);
    }

    public void mouthopen()
    {
        gameObject.GetComponent<Animator>().Play("BabMouthOpen", 1);
    }

    public void talk(float talktime)
    {
        gameObject.GetComponent<Animator>().Play("BabMouthTalk", 1);
        CancelInvoke("stopTalking");
        Invoke("stopTalking", talktime);
    }

    void stopTalking()
    {
        gameObject.GetComponent<Animator>().Play("BabMouthClosed", 1);
    }
}
