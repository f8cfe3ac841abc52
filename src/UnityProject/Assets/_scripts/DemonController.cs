/*
 * Drives a character's Animator by pose name. Shortly after start it shows the asking pose, and
 * doPose plays a body state on layer 0 and a face state on layer 1 together.
 */
using UnityEngine;

public class DemonController : MonoBehaviour {

    private Animator danims;

	// Use this for initialization
	void Start () {
        danims = this.gameObject.GetComponent<Animator>();
        Invoke("initiatePose", 0.15f);
    }

    void initiatePose() {
        doPose("asking");
    }
	
	//"asking", "sad", "thinking", "idea", "happy", "evil", "thinkingatplayer"
    public void doPose(string pose) {
        if (pose=="happy") {
            danims.Play("IdleDefault", 0);
            danims.Play("FaceHappy", 1);
        }
        else if (pose == "asking") {
            danims.Play("IdleIdea", 0);
            danims.Play("FaceAsking", 1);
        }
        else if (pose == "sad") {
            danims.Play("IdleSad", 0);
            danims.Play("FaceSad", 1);
        }
        else if (pose == "idea") {
            danims.Play("IdleIdea", 0);
            danims.Play("FaceIdea", 1);
        }
        else if (pose == "evil") {
            danims.Play("IdleIdea", 0);
            danims.Play("FaceEvil", 1);
        }
        else if (pose == "thinking") {
            danims.Play("IdleDefault", 0);
            danims.Play("FaceThinking", 1);
        }
        else if (pose == "thinkingatplayer") {
            danims.Play("IdleSad", 0);
            danims.Play("FaceThinkingAtPlayer", 1);
        }
    }
}
