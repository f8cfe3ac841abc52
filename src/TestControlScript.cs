/*
 * Runs a live preview of mouse steering. startControlTest zeroes the position and takes the
 * current pointer as reference. Update then moves the object each frame until endControlTest stops
 * it and logs where it ended. The pointer gives a value clamped to -0.5..0.5, taken either from
 * where it sits (movement mode 0) or from its summed motion; that value is flipped for the
 * inverted modes, scaled by 350 and eased toward.
 */
using UnityEngine;

//the settings panel's try-out of the mouse controls: moves this object as the gameplay moves its pointer
public class TestControlScript : MonoBehaviour
{
    public int mouse_movementmode;
    public int mousecontrolmode;
    public float sensitivity = 1f;
    public float mouse_smoothing = 50f;

    private bool testing;
    private float mouseval;
    private Vector3 lastmouse;

    public void startControlTest()
    {
        testing = true;
        mouseval = 0f;
        lastmouse = Input.mousePosition;
        transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    public void endControlTest()
    {
        testing = false;
        Debug.Log("control test ended at: " + transform.localPosition.y);
    }

    void Update()
    {
        if (!testing)
            return;

        //0 default (up/down inverted), 1 up/down, 2 left to right, 3 right to left
        Vector3 mpos = Input.mousePosition;
        // Control modes 0 and 1 read height and modes 2 and 3 read width, each as a fraction of
        // the screen.
        float along = mousecontrolmode < 2 ? mpos.y / Screen.height : mpos.x / Screen.width;
        float lastalong = mousecontrolmode < 2 ? lastmouse.y / Screen.height : lastmouse.x / Screen.width;
        lastmouse = mpos;

        // Mode 0 is absolute: at sensitivity 1 with the pointer at 80% of the height, mouseval is
        // 0.3, and control mode 0 flips it to a target of -105.
        if (mouse_movementmode == 0)
            mouseval = Mathf.Clamp((Mathf.Clamp01(along) - 0.5f) * sensitivity, -0.5f, 0.5f);
        else
            mouseval = Mathf.Clamp(mouseval + (along - lastalong) * sensitivity, -0.5f, 0.5f);

        float dir = (mousecontrolmode == 0 || mousecontrolmode == 3) ? -1f : 1f;
        Vector3 target = new Vector3(0f, mouseval * dir * 350f, 0f);
        float smoothing = mouse_smoothing * 0.1f;
        // Covers 1/(1+smoothing) of the gap each frame. The default 50 gives a smoothing of 5, so
        // a sixth of the gap, which makes the glide depend on frame rate.
        transform.localPosition = transform.localPosition + (target - transform.localPosition) / (1f + smoothing);
    }
}
