/*
 * Runs the curtain and spotlight transitions that open and close a stage scene. On start the
 * screen begins black, the spotlight sweeps and grows out of view, the curtains part, and then
 * every curtain object is hidden and doneanimating is set. doTutAnimation instead shows the
 * controller panel with a trombone intro, and openCurtains later parts the curtains from that
 * state. closeCurtain reverses the opening and, when asked, fades the screen out, unloads bundles
 * through gamec and picks the next scene. All timing comes from LeanTween durations and Invoke
 * delays, so the two sets of numbers must stay in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CurtainController : MonoBehaviour {

    public GameObject spotobj;

    public GameObject curtainl;
    public GameObject curtainr;

    public CanvasGroup fullfadeblack;
    public CanvasGroup fullfadewhite;

    public CanvasGroup fullspotfadeout;

    public GameController gamec;

    public GameObject controllerpanel;

    public GameObject tromb_body;
    public GameObject tromb_slide;
    public GameObject tromb_burst;
    private Image tromb_burst_img;
    public GameObject tromb_arrows;

    public GameObject curtainsfxobj;
    /// <summary>
    /// Filled in the order the components sit on curtainsfxobj: index 0 plays as the scene opens, 1
    /// when the curtains part, 2 when they close, so at least three AudioSources are needed.
    /// </summary>
    public AudioSource[] curtainsounds;


    public bool doneanimating;

    public bool doing_controller_anim;
    /// <summary>
    /// Set to 1 when the tutorial burst fires and to 2 once openCurtains runs.
    /// </summary>
    public int controller_ready_state;

    // Use this for initialization
    void Start () {
        curtainsounds = curtainsfxobj.transform.GetComponents<AudioSource>();
        tromb_burst_img = tromb_burst.transform.GetComponent<Image>();


        doneanimating = false;
        fullfadeblack.alpha = 1f;
        fullfadewhite.alpha = 0f;

        spotobj.SetActive(true);
        curtainl.SetActive(true);
        curtainr.SetActive(true);

        // Start the spotlight at -20 on both axes so the ping-pong tweens toward +20 sweep it
        // across the centre.
        spotobj.transform.localPosition = new Vector3(-20f, -20f, 0f);
        fullspotfadeout.alpha = 0.75f;
        doSpotLightAnim();
	}



    public void doTutAnimation() {
        StartCoroutine(startTutAnim());
    }

    IEnumerator startTutAnim() {
        // Waits one frame, so the tweens start on the frame after Start.
        yield return 0;
        doing_controller_anim = true;
        controllerpanel.SetActive(true);
        curtainsounds[0].PlayDelayed(0.1f);
        LeanTween.alphaCanvas(fullfadeblack, 0f, 1.5f).setEaseInOutQuint();

        fullspotfadeout.alpha = 1f;
        LeanTween.alphaCanvas(fullspotfadeout, 0.85f, 1f).setEaseInOutQuint();
        LeanTween.moveLocal(tromb_slide, new Vector3(130f, -4f, 0f), .75f).setDelay(0.95f).setEaseOutBounce();
        LeanTween.moveLocal(tromb_arrows, new Vector3(55f, -81f, 0f), .65f).setDelay(0.95f).setEaseInOutBack();
        
        // Fires the burst 1.45 s in, while the slide and arrow tweens, which start at 0.95 s, are
        // still moving.
        Invoke("littleBurst", 1.45f);
    }

    public void openCurtains() {
        controller_ready_state = 2;
        Invoke("opencurtainsfx", 0.1f);
        LeanTween.moveLocalY(controllerpanel, -900f, 1f).setEaseInQuint();
        LeanTween.moveLocalX(curtainl, -16f, 1f).setEaseInQuint();
        LeanTween.moveLocalX(curtainr, 16f, 1f).setEaseInQuint();
        LeanTween.rotateZ(curtainl, -6f, 1f).setEaseInOutQuint();
        LeanTween.rotateZ(curtainr, 6f, 1f).setEaseInOutQuint();
        
        LeanTween.scale(spotobj, new Vector3(4.5f, 4.5f, 1f), 0.75f).setEaseInQuint();
        LeanTween.alphaCanvas(fullspotfadeout, 0f, 1f).setEaseInQuint();
        // 1.01 s lands just after the 1 s curtain and spotlight tweens finish, so the objects are
        // hidden only once they are fully out of view.
        Invoke("hideEverything", 1.01f);

    }

    void littleBurst() {
        controller_ready_state = 1;
        // Scale and alpha are reset on every call, so a repeated burst starts from the same state
        // instead of from the last tween's end values.
        tromb_burst.transform.localScale = new Vector3(1f, 1f, 1f);
        tromb_burst_img.color = new Color(1f, 1f, 1f, 1f);
        // rotateZ targets an absolute angle of 10 degrees, not an extra 10 each call.
        LeanTween.rotateZ(tromb_burst, 10f, 1f).setEaseOutQuart();
        LeanTween.scale(tromb_burst, new Vector3(1.5f, 1.5f, 1f), 1f).setEaseOutQuint();
        // A value tween from 1 to 0 over 1 s writes its value into the image alpha, fading the
        // burst as it grows.
        LeanTween.value(1f, 0f, 1f).setOnUpdate((float val) => {
            tromb_burst_img.color = new Color(1f, 1f, 1f, val);
        });
    }


    public void doLoopingSpotlightAnim() {
        LeanTween.moveLocalX(spotobj, 20f, 1f).setEaseInOutQuad().setLoopPingPong();
        LeanTween.moveLocalY(spotobj, 20f, 1f).setDelay(0.5f).setEaseInOutQuad().setLoopPingPong();
    }

    public void doSpotLightAnim() {
        StartCoroutine(startAnim());
    }

    IEnumerator startAnim() {
        yield return 0;
        curtainsounds[0].PlayDelayed(0.1f);
        LeanTween.alphaCanvas(fullfadeblack, 0f, 1.5f).setEaseInOutQuint();

        controllerpanel.SetActive(false);
        fullspotfadeout.alpha = 1f;
        LeanTween.alphaCanvas(fullspotfadeout, 0.85f, 1f).setEaseInOutQuint();
        LeanTween.moveLocalX(spotobj, 20f, 1f).setLoopCount(2).setEaseInOutQuad().setLoopPingPong();
        LeanTween.moveLocalY(spotobj, 20f, 1f).setDelay(0.5f).setLoopCount(2).setEaseInOutQuad().setLoopPingPong();
        // Scaling and fading start at 1.5 s, the same moment the curtains begin to part and sound
        // 1 plays.
        LeanTween.scale(spotobj, new Vector3(4.5f, 4.5f, 1f), 0.75f).setDelay(1.5f).setEaseInQuint();
        LeanTween.alphaCanvas(fullspotfadeout, 0f, 1f).setDelay(1.5f).setEaseInQuint();
        
        Invoke("opencurtainsfx", 1.5f);

        LeanTween.moveLocalX(curtainl, -16f, 1f).setDelay(1.5f).setEaseInQuint();
        LeanTween.moveLocalX(curtainr, 16f, 1f).setDelay(1.5f).setEaseInQuint();
        LeanTween.rotateZ(curtainl, -6f, 1f).setDelay(1.5f).setEaseInOutQuint();
        LeanTween.rotateZ(curtainr, 6f, 1f).setDelay(1.5f).setEaseInOutQuint();
        // 2.51 s is the 1.5 s delay plus the 1 s curtain tweens, plus a small margin.
        Invoke("hideEverything", 2.51f);
    }

    void opencurtainsfx() {
        curtainsounds[1].Play();
    }

    public void closeCurtain(bool loadscene) {
        curtainsounds[2].Play();
        // Tweens still running on these objects are cancelled first, so a looping spotlight or an
        // unfinished opening cannot fight the closing tweens.
        LeanTween.cancel(fullspotfadeout.gameObject);
        LeanTween.cancel(spotobj);
        LeanTween.cancel(curtainl);
        LeanTween.cancel(curtainr);
        // Reactivates the objects, since hideEverything turns them off after opening.
        curtainl.SetActive(true);
        curtainr.SetActive(true);
        spotobj.SetActive(true);
        LeanTween.scale(spotobj, new Vector3(1f, 1f, 1f), 1f).setEaseInOutQuint();
        LeanTween.alphaCanvas(fullspotfadeout, 0.85f, 1f).setEaseInOutQuint();
        LeanTween.moveLocalX(curtainl, -4.9f, 1f).setEaseInOutQuint();
        LeanTween.moveLocalX(curtainr, 4.9f, 1f).setEaseInOutQuint();

        LeanTween.rotateZ(curtainl, 0f, 1f).setEaseInOutQuint();
        LeanTween.rotateZ(curtainr, 0f, 1f).setEaseInOutQuint();
        LeanTween.moveLocal(spotobj, new Vector3(0f, 0f, 0f), 1f).setEaseInOutQuad();

        if (loadscene) {
            // Reduce-flashing swaps the white fade for a black one; either way the fade starts at
            // 0.6 s and ends at 1.1 s, when the bundles are unloaded.
            if (!GlobalVariables.localsettings.acc_reduceflashing) {
                LeanTween.alphaCanvas(fullfadewhite, 1f, 0.5f).setDelay(0.6f).setEaseInOutQuint();
            }
            else {
                LeanTween.alphaCanvas(fullfadeblack, 1f, 0.5f).setDelay(0.6f).setEaseInOutQuint();
            }
            Invoke("unloadAssets", 1.1f);
            // The scene loads 0.1 s after the unload, so the bundles are released before the
            // switch.
            Invoke("loadNextScene", 1.2f);
        }
    }


    public void transitionOut() {
        LeanTween.alphaCanvas(fullfadeblack, 1f, 0.5f).setDelay(0.6f).setEaseInOutQuint();
        Invoke("unloadAssets", 1.1f);
        Invoke("loadNextScene", 1.2f);
    }

    void unloadAssets() {
        gamec.unloadBundles();
    }

    void loadNextScene() {
        // All tweens are stopped before the switch, so none keep targeting objects of the scene
        // being left.
        LeanTween.cancelAll();
        Cursor.lockState = CursorLockMode.None;
        // Branches are tried in order: quitting without retry goes to levelselect, quitting with
        // retry reloads gameplay, and a freeplay destination goes home. Only after those does the
        // last-track check run. For example, with 10 track refs, levelnum 9 and the champ flag
        // unset lead to finallevel_fail; otherwise the scene is points.
        if (gamec.quitting && !gamec.retrying && GlobalVariables.scene_destination != "freeplay") {
            SceneManager.LoadScene("levelselect");
        }
        else if (gamec.quitting && gamec.retrying) {
            SceneManager.LoadScene("gameplay");
        }
        else if (GlobalVariables.scene_destination == "freeplay") {
            SceneManager.LoadScene("home");
        }
        else if (gamec.levelnum == GlobalVariables.data_trackrefs.Length - 1 && !GlobalVariables.localsave.progression_trombone_champ) {
            SceneManager.LoadScene("finallevel_fail");
        }
        else {
            SceneManager.LoadScene("points");
        }
    }


    void hideEverything() {
        doneanimating = true;
        spotobj.SetActive(false);
        curtainl.SetActive(false);
        curtainr.SetActive(false);
    } 
}
