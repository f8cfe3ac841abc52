/*
 * Calibrates an audio-to-visual latency offset on a repeating cycle. beat_timer gains 1.2 per
 * second; both sounds play at 0.5, and glow 0 flashes at 0.5 plus avg_latency/1000. Letter keys,
 * Space and the beat button flash glow 1 and fold the press's offset into avg_latency.
 * clickConfirm hands the value to HomeController.
 */
using UnityEngine;
using UnityEngine.UI;

public class LatencyController : MonoBehaviour
{
    public HomeController hc;

    /// <summary>
    /// Filled in Start: index 0 is the cycle glow, index 1 the player-press glow.
    /// </summary>
    private CanvasGroup[] beats = new CanvasGroup[2];
    public CanvasGroup beat_glow1;
    public CanvasGroup beat_glow2;

    /// <summary>
    /// Each fires once per cycle and is reset when beat_timer passes 1.
    /// </summary>
    private bool readyforvisualbeat = true;
    private bool readyforbeat = true;
    private float beat_timer = 0f;

    private bool btnhovering = false;

    public Text avg_latency_text;
    public Text btn_text;

    public AudioSource[] sfx = new AudioSource[0];

    public int avg_latency = 0;

    // Start is called before the first frame update
    void Start()
    {
        beats[0] = beat_glow1;
        beats[1] = beat_glow2;
    }

    // Update is called once per frame
    void Update()
    {
        if (gameObject.activeSelf) {
            // At 1.2 per second, a cycle of 1.0 lasts about 0.83 s and the 0.5 mark comes about
            // 0.42 s in.
            beat_timer += Time.deltaTime * 1.2f;

            if (beat_timer >= 0.5f && readyforbeat) {
                readyforbeat = false;
                playSfx(0);
                playSfx(1);
            }

            // With avg_latency 100 the flash comes at timer 0.6; a negative value shows it before
            // the sound.
            if (beat_timer >= 0.5f + avg_latency*0.001f && readyforvisualbeat) {
                readyforvisualbeat = false;
                doBeat(0);
            }

            // Sound 0 plays again at each cycle end, on top of the 0.5 mark.
            if (beat_timer > 1f) {
                
                readyforvisualbeat = true;
                readyforbeat = true;
                beat_timer = 0f;
                playSfx(0);
            }

            if (Input.GetKeyDown(KeyCode.A) ||
                Input.GetKeyDown(KeyCode.B) ||
                Input.GetKeyDown(KeyCode.C) ||
                Input.GetKeyDown(KeyCode.D) ||
                Input.GetKeyDown(KeyCode.E) ||
                Input.GetKeyDown(KeyCode.F) ||
                Input.GetKeyDown(KeyCode.G) ||
                Input.GetKeyDown(KeyCode.H) ||
                Input.GetKeyDown(KeyCode.I) ||
                Input.GetKeyDown(KeyCode.J) ||
                Input.GetKeyDown(KeyCode.K) ||
                Input.GetKeyDown(KeyCode.L) ||
                Input.GetKeyDown(KeyCode.M) ||
                Input.GetKeyDown(KeyCode.N) ||
                Input.GetKeyDown(KeyCode.O) ||
                Input.GetKeyDown(KeyCode.P) ||
                Input.GetKeyDown(KeyCode.Q) ||
                Input.GetKeyDown(KeyCode.R) ||
                Input.GetKeyDown(KeyCode.S) ||
                Input.GetKeyDown(KeyCode.T) ||
                Input.GetKeyDown(KeyCode.U) ||
                Input.GetKeyDown(KeyCode.V) ||
                Input.GetKeyDown(KeyCode.W) ||
                Input.GetKeyDown(KeyCode.X) ||
                Input.GetKeyDown(KeyCode.Y) ||
                Input.GetKeyDown(KeyCode.Z) ||
                Input.GetKeyDown(KeyCode.Space)
                ) 
                    {
                        // A key press is skipped only when it lands with a left click while the
                        // pointer is over the button.
                        if (!(btnhovering) || !(Input.GetMouseButtonDown(0))) {
                            doBeat(1);
                        }
                    }

            setLatencyText();
        }
    }

    public void clickBeatButton() {
        doBeat(1);
    }

    private void playSfx(int whichsound) {
        sfx[whichsound].Play();
    }

    public void setLatencyText() {
        avg_latency_text.text = avg_latency.ToString()+"ms";
        btn_text.text = "CONFIRM "+avg_latency.ToString()+"ms";
    }

    

    public void mouseOverButton() {
        btnhovering = true;
    }

    public void mouseOutButton() {
        btnhovering = false;
    }

    public void clickReset() {
        avg_latency = 0;
        setLatencyText();
    }

    public void clickPlus() {
        avg_latency += 1;
        setLatencyText();
    }

    public void clickMinus() {
        avg_latency -= 1;
        setLatencyText();
    }

    public void clickConfirm() {
        // Stores the value on HomeController and applies it there.
        hc.homescreen_latency = avg_latency;
        hc.applyLatency(avg_latency);
    }

    private void doBeat(int beatnum) {
        CanvasGroup b = beats[beatnum];
        // Cancels running tweens on this glow so a quick repeat restarts from full alpha and scale
        // 2.
        LeanTween.cancel(b.gameObject);
        b.alpha = 1f;
        b.gameObject.transform.localScale = new Vector3(2f, 2f, 1f);
        LeanTween.scale(b.gameObject, new Vector3(1.2f, 1.2f, 1f), 0.3f).setEaseOutQuart();
        LeanTween.alphaCanvas(b, 0f, 0.3f).setEaseOutQuart();

        if (beatnum == 1) {
            // Offset from the 0.5 mark, taken ×1000, is averaged with the old value. From 0, a
            // press at 0.58 gives 40; a second at 0.58 gives 60. Floor rounds negatives down:
            // -12.5 becomes -13.
            float timediff = beat_timer-0.5f;
            
            float newlatency = ( avg_latency + (timediff*1000f) ) * 0.5f;
            
            avg_latency = (int)(Mathf.Floor(newlatency));
            
        }
        setLatencyText();
    }


}
