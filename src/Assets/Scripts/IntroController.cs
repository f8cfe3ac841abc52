/*
 * Plays the title intro. Start fades in from black, swings and zooms the camera, loops the
 * background waves, pops in both buttons and slides the title pieces in from off-screen. introtext
 * then starts their idle bob, and Update spins the trombone and spirals. clickStart, guarded by
 * clickedsomething, runs the exit animation once and finally loads the "home" scene after every
 * tween is cancelled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroController : MonoBehaviour
{
    public Camera trombonecam;
    public GameObject camfade;
    public GameObject camflash;
    

    public GameObject bgspiral1;
    public GameObject bgspiral2;
    public GameObject bgpattern;
    public GameObject trombone;

    public GameObject topwave;
    public GameObject bottomwave;

    public GameObject titletop;
    public GameObject titlebottom;
    public GameObject btn_start;
    public GameObject btn_quit;

    private bool clickedsomething = false;


    void Start()
    {
        camfade.SetActive(true);
        clickedsomething = false;
        // camfade is activated first so that fading its alpha to 0 reveals the scene.
        LeanTween.alpha(camfade, 0f, 1f).setEaseInOutQuart();

        LeanTween.value(-16f, 0f, 1f).setEaseInOutQuint().setOnUpdate( (float val) =>
        {
            trombonecam.transform.eulerAngles = new Vector3(0f, val, 0f);
        }
        );
        // Field of view widens from 19 to 70 over 2 s while the yaw settles from -16 to 0 in 1 s.
        LeanTween.value(19f, 70f, 2f).setEaseInOutQuint().setOnUpdate( (float val) =>
        {
            trombonecam.fieldOfView = val;
        }
        );


        // setLoopClamp restarts each move from its starting point, so the waves and pattern scroll
        // and snap back without end.
        LeanTween.moveLocal(topwave, new Vector3(617f, 129f, 0f), 1f).setLoopClamp();
        LeanTween.moveLocal(bottomwave, new Vector3(-811f, -197f, 0f), 1.5f).setLoopClamp();
        LeanTween.moveLocal(bgpattern, new Vector3(-408.9f, -358f, 0f), 15f).setEaseLinear().setLoopClamp();

        RectTransform ttop = titletop.GetComponent<RectTransform>();
        RectTransform tbottom = titlebottom.GetComponent<RectTransform>();

        // The titles start off-screen at the same coordinates doLeaveAnimation sends them back to.
        ttop.anchoredPosition3D = new Vector3(1540f, 760f, 0f);
        tbottom.anchoredPosition3D = new Vector3(1661f, 102f, 0f);
        tbottom = null;

        // Near-zero scale, not zero; the ease-out-back tweens below overshoot into a pop, with
        // quit 0.2 s after start.
        btn_start.transform.localScale = new Vector3(0.0001f, 0.0001f, 1f);
        btn_quit.transform.localScale = new Vector3(0.0001f, 0.0001f, 1f);

        LeanTween.scale(btn_start, new Vector3(1f, 1f, 1f), 0.25f).setDelay(0.75f).setEaseOutBack();
        LeanTween.scale(btn_quit, new Vector3(1f, 1f, 1f), 0.25f).setDelay(0.95f).setEaseOutBack();
        
        

        LeanTween.moveLocal(titletop, new Vector3(0f, 0f, 0f), 1f).setEaseInOutQuart();
        LeanTween.moveLocal(titlebottom, new Vector3(56f, -288f, 0f), 1f).setEaseInOutQuart();

        // Fires just after the 1 s slide-in finishes, so the ping-pong bob (titletop between 0,0
        // and 24,11) doesn't overlap the entry moves.
        Invoke("introtext", 1.01f);
    }
    
    public void hoverStart() {
        hvrbtn(btn_start, true);
    }

    public void hoverOutStart() {
        hvrbtn(btn_start, false);
    }

    public void hoverQuit() {
        hvrbtn(btn_quit, true);
    }

    public void hoverOutQuit() {
        hvrbtn(btn_quit, false);
    }

    private void hvrbtn(GameObject btn, bool over) {
        // After a click, hovering is ignored so it can't fight the shrink tweens.
        if (!clickedsomething) {
            if (!over) {
                LeanTween.scale(btn, new Vector3(1f, 1f, 1f), 0.12f).setEaseOutBack();
            } else {
                LeanTween.scale(btn, new Vector3(1.2f, 1.2f, 1f), 0.12f).setEaseOutBack();
            }
        }
    }

    private void introtext() {
        LeanTween.moveLocal(titletop, new Vector3(24f, 11f, 0f), 1f).setEaseInOutQuart().setLoopPingPong();
        LeanTween.moveLocal(titlebottom, new Vector3(46f, -301f, 0f), 1f).setDelay(0.1f).setEaseInOutQuart().setLoopPingPong();
    }

    // Update is called once per frame
    void Update()
    {
        // Degrees per second, scaled by frame time.
        trombone.transform.Rotate(new Vector3(0f, 0f, 55f*Time.deltaTime));
        bgspiral1.transform.Rotate(new Vector3(0f, 0f, 180f*Time.deltaTime));
        bgspiral2.transform.Rotate(new Vector3(0f, 0f, 283f*Time.deltaTime));
    }

    public void clickStart() {
        if (!clickedsomething) {
            clickedsomething = true;
            doLeaveAnimation();
        }
    }

    private void doLeaveAnimation() {
        //flash
        LeanTween.alpha(camflash, 1f, 0f);
        // The zero-length tween just before this sets the flash fully opaque at once; this one
        // fades it out over 0.1 s, twice.
        LeanTween.alpha(camflash, 0f, 0.1f).setEaseInQuint().setLoopClamp().setLoopCount(2);

        LeanTween.scale(btn_start, new Vector3(0.001f, 0.001f, 1f), 0.25f).setEaseInOutQuart();
        LeanTween.scale(btn_quit, new Vector3(0.001f, 0.001f, 1f), 0.25f).setDelay(0.15f).setEaseInOutQuart();

        // Stops the looping bob first; otherwise it would keep moving the titles during the exit
        // slide.
        LeanTween.cancel(titletop);
        LeanTween.cancel(titlebottom);

        LeanTween.moveLocal(titletop, new Vector3(1540f, 760f, 0f), 0.45f).setEaseInQuart();
        LeanTween.moveLocal(titlebottom, new Vector3(1661f, 102f, 0f), 0.45f).setEaseInQuart();

        LeanTween.move(trombone, new Vector3(1.75f, 4.25f, -2.5f), 0.5f).setEaseInQuart();

        LeanTween.alpha(camfade, 1f, 0.25f).setDelay(0.5f);
        // The fade starts at 0.5 s and lasts 0.25 s, so the screen is black by 0.75 s, before this
        // call.
        Invoke("goToTitle", 0.8f);
    }

    private void goToTitle() {
        // Stops the endless looping tweens before the scene switch.
        LeanTween.cancelAll();
        SceneManager.LoadScene("home");
    }
}
