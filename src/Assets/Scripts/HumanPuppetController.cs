/*
 * Drives a skinned puppet each frame from one control value. doPuppetControl clamps vp to -1..1
 * and maps it to 0..1. It eases the shared normvp toward that value, then writes angles and
 * positions for pelvis, spine, neck, shoulder, arms and tube. Start and startPuppetBob launch
 * looping LeanTween values that keep spinex and bouncez swinging in the background, and each
 * frame's pose reads them. Trombone materials come from a sibling TromboneTextureRefs that
 * setTextures fetches half a second after Start, so applyTromboneTexture depends on that having
 * run.
 */
using UnityEngine;

public class HumanPuppetController : MonoBehaviour {

    /// <summary>
    /// Only read by startPuppetBob, where 30/tempo sets the sway duration; the 999 default is
    /// replaced before any tween uses it.
    /// </summary>
    private float tempo = 999f;

    /// <summary>
    /// Set in Start when chosen_vibe is 1. It damps vp in doPuppetControl and picks head_def_es as
    /// the idle face.
    /// </summary>
    private bool estudious = false;

    public float vibrato = 0f;

    /// <summary>
    /// Side sway in degrees, rewritten by the tween from startPuppetBob. It stays at -30 until that
    /// tween runs, and the out-of-breath pose forces it to 0.
    /// </summary>
    private float spinex = -30f;
    /// <summary>
    /// Smoothed pose value in 0..1; 0.5 is where vp 0 settles.
    /// </summary>
    private float normvp = 0.5f;

    public bool just_testing = false;

    public float swayamount = 25f;

    //SHOW PARTICLE MATSs
    public bool show_rainbow = false;

    //FACE TEXTURES //MOUTH OPEN OR CLOSED
    public Material head_def;
    public Material head_def_es;
    public Material head_act;
    public Material head_oob;

    //PARTICLES;
    public ParticleSystem p_rings;
    public ParticleSystem p_spit;
    public ParticleSystem p_rainbow;

    /// <summary>
    /// Phases in radians: sintimer gains 130 per second and drives the shaking neck jitter,
    /// sintimer2 gains 5 per second and drives the out-of-breath breathing; both reset to 0 past
    /// 2π.
    /// </summary>
    private float sintimer = 0f;
    private float sintimer2 = 0f;

    public bool shaking = false;

    /// <summary>
    /// Vertical bob from 0 to swayamount/4, tweened by startPuppetBob.
    /// </summary>
    private float bouncez = 0f;

    //PARTS
    public GameObject p_parent;
    public GameObject p_pelvis;
    public GameObject p_spine;
    public GameObject p_spine_upper;
    public GameObject p_neck;
    public GameObject p_leftshoulder;

    public GameObject p_upperarm;
    public float adj_upperarm = 0f;
    public float mult_upperarm = 1f;
    public GameObject p_lowerarm;
    public float adj_lowerarm = 0f;
    public float mult_lowerarm = 1f;
    public float adj_lowerarmZ = 0f;
    public float mult_lowerarmZ = 1f;

    public GameObject p_tube;

    public int trombone_texture_index = 0;
    /// <summary>
    /// Starts as eight null slots; setTextures replaces the whole array.
    /// </summary>
    private Material[] trombmaterials = new Material[8];

    //PARTS END


    public MeshRenderer bellmesh;
    public MeshRenderer tubemesh;
    public SkinnedMeshRenderer bodymesh;

    //DIFFERENT BODY TEXTURES
    public bool outofbreath;
    // Start is called before the first frame update
    void Start()
    {
        // Runs 0.5 s after Start, so a trombone material swap made before then reads the null
        // slots.
        Invoke("setTextures", 0.5f);

        if (just_testing) {
            startPuppetBob(60f);
            // In test mode the pose is fed from the mouse every 0.02 s.
            InvokeRepeating("testMovement", 0.5f, 0.02f);
        } 

        if (!just_testing) {
            if (GlobalVariables.chosen_vibe == 0) { //DEFAULT
                estudious = false;

                // Default vibe: parent yaw ping-pongs between 10 and -48 degrees, 7 s per leg; the
                // studious vibe narrows this to -38..-48.
                LeanTween.value(10f, -48f, 7f).setLoopPingPong().setEaseInOutQuart().setOnUpdate( (float val) =>
                {
                    p_parent.transform.localEulerAngles = new Vector3(0, val, 0);
                }
                );
            } else if (GlobalVariables.chosen_vibe == 1) { //eSTUDIOUS
                estudious = true;
                LeanTween.value(-38f, -48f, 7f).setLoopPingPong().setEaseInOutQuart().setOnUpdate( (float val) =>
                {
                    p_parent.transform.localEulerAngles = new Vector3(0, val, 0);
                }
                );
            }
        }

        applyFaceTex(); //in case we changed it preload
    }

    void setTextures() {
        // Expects TromboneTextureRefs on the parent's first child; without it ttps is null and the
        // next line throws.
        TromboneTextureRefs ttps = this.gameObject.transform.parent.gameObject.transform.GetChild(0).GetComponent<TromboneTextureRefs>();
        trombmaterials = ttps.trombmaterials;
        ttps = null;
        applyTromboneTexture(trombone_texture_index);
        applyFaceTex(); //in case we r loading this late.
    }

    //choose default(listening) sad shaking(performing) or oob (out of breath) body material
    public void applyFaceTex() {
        // Renderer.materials returns a copy of the array, so slot 1 (the face) is changed here and
        // the array is assigned back at the end.
        Material[] newmats = bodymesh.materials;

        // Priority is out of breath, then shaking, then the idle face; the final !shaking test is
        // always true when reached.
        if (outofbreath) {
            newmats[1] = head_oob;
        } else if (shaking) {
            newmats[1] = head_act;
        } else if (!shaking) {
            if (!estudious) {
                newmats[1] = head_def;
            } else {
                newmats[1] = head_def_es;
            }
        }

        bodymesh.materials = newmats;
        newmats = null;
    }

    public void startPuppetBob(float t) {

        Debug.Log("DANCE STARTING");
            
        tempo = t;

        if (GlobalVariables.chosen_vibe == 1) {
            // Studious vibe cuts sway to 7%, so 25 becomes 1.75; each further call multiplies
            // again.
            swayamount *= 0.07f;
        }

        // Each leg lasts 30/tempo seconds: at tempo 60, -25 to 25 takes 0.5 s and the full swing
        // back takes 1 s.
        LeanTween.value(-swayamount, swayamount, 30f / tempo).setLoopPingPong().setEaseInOutQuad().setOnUpdate( (float val) =>
        {
            spinex = val;
        }
        );

        // The bounce uses half the leg time and a quarter of the amplitude, e.g. 0..6.25 with
        // swayamount 25.
        LeanTween.value(0f, swayamount/4f, 30f/tempo * 0.5f).setLoopPingPong().setEaseInOutQuad().setOnUpdate( (float val) =>
        {
            bouncez = val;
        }
        );

    }

    /// <summary>
    /// Only records the index; applyTromboneTexture is what applies it.
    /// </summary>
    public void setTromboneTex(int texindex) {
        trombone_texture_index = texindex;
    }


    public void applyTromboneTexture(int texindex) {
        // texindex must be inside trombmaterials, which holds 8 entries by default.
        tubemesh.material = trombmaterials[texindex];
        bellmesh.material = trombmaterials[texindex];

        // Builds a fresh array with the bell's slot count. Below index 6, slot 1 keeps
        // trombmaterials[1]; from 6 up, every slot gets the chosen material. Example: texindex 3
        // with two slots gives [m3, m1].
        Material[] newmats = new Material[bellmesh.materials.Length];
        for (int i = 0; i < bellmesh.materials.Length; i++) {
            if (i == 1 && texindex < 6) {
                newmats[i] = trombmaterials[1];
            } else {
                newmats[i] = trombmaterials[texindex];
            }
        }
        bellmesh.materials = newmats;
        newmats = null;
    }

    public void doPuppetControl(float vp) {

        //so that they dont over-contort
        if (vp > 1f) {
            vp = 1f;
        } else if (vp < -1f) {
            vp = -1f;
        }

        //dampen them if estudious, theyre too contortion-happy
        if (estudious) {
            // Shifts and narrows the range: vp 1 becomes 0.55 and vp -1 becomes -0.35.
            vp *= 0.45f;
            vp += 0.1f;
        }

        //just gonna do this here instead of puppetcontroller script...
        sintimer += Time.deltaTime*130f;
        // Wraps to 0 once past a full turn, keeping the phase small.
        if (sintimer > 2f * Mathf.PI) {
            sintimer = 0f;
        }

        sintimer2 += Time.deltaTime*5f;
        if (sintimer2 > 2f * Mathf.PI) {
            sintimer2 = 0f;
        }

        float sint = 0f;
        
        var spit_em = p_spit.emission;
        var rings_em = p_rings.emission;
        var rainbow_em = p_rainbow.emission;
        
        if (shaking) {
            // Rates are rewritten every frame; acc_reduceflashing silences rings and rainbow while
            // spit still emits.
            spit_em.rateOverTime = 20f;
            if (!GlobalVariables.localsettings.acc_reduceflashing) {
                rings_em.rateOverTime = 10f;
                if (show_rainbow) {
                    rainbow_em.rateOverTime = 30f;
                }
            }
            
            // The neck X jitter of ±0.89 degrees exists only while shaking; otherwise sint stays
            // 0.
            sint = Mathf.Sin(sintimer)*0.89f;
        } else if (!shaking) {
            spit_em.rateOverTime = 0f;
            rings_em.rateOverTime = 0f;

            if (show_rainbow) {
                rainbow_em.rateOverTime = 0f;
            }
        }
        

        // Maps -1..1 to 0..1, then closes 10×deltaTime of the gap each frame; at 60 fps that is a
        // sixth of the remaining distance.
        float newvp = (vp + 1f) * 0.5f;
        normvp += (newvp - normvp) * Time.deltaTime * 10f;

        if (outofbreath) {
            spinex = 0f;
            bouncez = 0f;
            // Pins the pose near 0.8: normvp becomes 0.1×normvp+0.8, so 0.5 turns into 0.85, and
            // repeating this every frame keeps it roughly between 0.8 and 0.9.
            normvp *= 0.1f;
            normvp += 0.8f;
        }

        //BODY PARENT
        if (!just_testing) {
            // Fixed spot with only a Y bob; bouncez 6.25 lifts the body by 0.0375.
            p_parent.transform.localPosition = new Vector3(0.7f, bouncez*0.006f - 0.38f, 1.3f);
        }

        p_pelvis.transform.localEulerAngles = new Vector3(-90f - spinex * 0.04f, spinex * 0.04f, 90f);
        p_pelvis.transform.localScale = new Vector3(1f - bouncez*0.004f, 1f, 1f);

        //SPINE

        if (outofbreath) {
            float sintoOOB = Mathf.Sin(sintimer2);
            // Spine tilt runs from 15 degrees at normvp 0 to -15 at 1. Out of breath starts from
            // 10 instead and adds a ±5 (upper ±7) breathing wobble.
            p_spine.transform.localEulerAngles = new Vector3(0, 0f, 10 + normvp * -30f + sintoOOB*5f);
            p_spine_upper.transform.localEulerAngles = new Vector3(spinex * 0.35f, spinex * 0.5f, 10 + normvp * -30f + sintoOOB*7f);
        } else {
            p_spine.transform.localEulerAngles = new Vector3(0, 0f, 15 + normvp * -30f);
            p_spine_upper.transform.localEulerAngles = new Vector3(spinex * 0.35f, spinex * 0.5f, 15 + normvp * -30f);
        }
        

        //NECK
        if (outofbreath) {
            float sintoNeck = Mathf.Sin(sintimer) * 0.5f;
            p_neck.transform.localEulerAngles = new Vector3(sintoNeck, 0f, 20 + normvp * -40f + vibrato*2f);
        } else {
            p_neck.transform.localEulerAngles = new Vector3(sint, 0f, 20 + normvp * -40f + vibrato*2f);
        }
        

        p_leftshoulder.transform.localEulerAngles = new Vector3(58f + normvp*-34f, -83.4f, -166.8f);

        //ARM UPPER
        p_upperarm.transform.localEulerAngles = new Vector3(adj_upperarm + 5f - normvp*5f*mult_upperarm, 35 + normvp*13f, 23 - 7f*normvp);
        // The adj_ and mult_ fields offset and scale the normvp terms per rig. Each unit of
        // vibrato subtracts 5 degrees here and adds 2 degrees to the neck.
        p_lowerarm.transform.localEulerAngles = new Vector3(17f + adj_lowerarm + normvp*67f*mult_lowerarm - vibrato*5f, 90f-20f*normvp, 65 + adj_lowerarmZ - normvp * 5f * mult_lowerarmZ);
        
        // The tube slides along Z from 1.1 at normvp 0 to 2.6 at 1.
        p_tube.transform.localPosition = new Vector3(0.164f, -0.374f, 1.1f + 1.5f*normvp);

    }

    //only used for just_testing on home screen or whatever else.
    private void testMovement() {
        // Mouse height is clamped to 0..1, centred, and scaled by 2.75 to give -1.375..1.375.
        // doPuppetControl clamps it back to ±1, so the ends saturate. With the button up, the pose
        // is not updated at all.
        float newvp = Input.mousePosition.y / Screen.height;
        //clamp it
        if (newvp < 0f) {
            newvp = 0f;
        } else if (newvp > 1f) {
            newvp = 1f;
        }

        newvp -= 0.5f;
        newvp *= 2.75f;
        if (Input.GetMouseButton(0)) {
            doPuppetControl(newvp);
        }
    }
}
