/*
 * Poses a rigged trombone player each frame. Start reads the trombone materials from the parent's
 * first child, applies textureindex and sets p_parent swaying forever. startPuppetBob adds endless
 * tweens that write spinex and bouncez. doPuppetControl clamps its input, turns it into joint
 * angles and the slide's reach, and mixes in those values plus a neck wobble while shaking.
 * applyFaceTex picks the head material from the same shaking flag.
 */
using UnityEngine;

public class puppetcontroller_mk22 : MonoBehaviour
{
	void Start()
	{
		// The parent's first child must carry TromboneTextureRefs or Start throws.
		TromboneTextureRefs trefs = transform.parent.GetChild(0).GetComponent<TromboneTextureRefs>();
		trombmaterials = trefs.trombmaterials;
		trefs = null;
		
		// Uses textureindex as it stands before Start; setTromboneTex afterwards only records an
		// index, so applyTromboneTexture must be called to show it.
		applyTromboneTexture(textureindex);
		
		// Turns p_parent on Y between 10 and -68 degrees, six seconds each way.
		LeanTween.value(10,-68,6).setLoopPingPong().setEaseInOutQuart().setOnUpdate((float val) => {
			p_parent.transform.localEulerAngles = new Vector3(-90,val,0);
		});
	}

	public int skintex_index = 0;

	public int textureindex = 0;

	float spinex = -30;

	float sintimer = 0;

	public bool shaking = false;

	public void initializeTextures(int chosen_index)
	{
		skintex_index = chosen_index;
		// Only index 0 assigns head materials; any other index leaves head_def and head_act as
		// they were, null at first.
		if (skintex_index == 0)
		{
			head_def = girl1a;
			head_act = girl1b;
		}
		
		applyFaceTex();
	}

	

	public void doPuppetControl(float vp)
	{
		if (vp > 1)
		{
			vp = 1;
		}
		else
		if (vp < -1)
		{
			vp = -1;
		}

		// Advances 130 radians a second and wraps to 0 past 2π, driving the neck wobble.
		sintimer += Time.deltaTime*130;
		if (sintimer > Mathf.PI*2)
		{
			sintimer = 0;
		}
		
		float neckagain = 0;
		if (shaking == true)
		{
			neckagain = Mathf.Sin(sintimer)*0.85f;
		}

		// Maps vp from -1..1 to 0..1. For example, vp 0.5 gives nv 0.75, so the spine's Z is 15 -
		// 22.5 = -7.5 and the slide sits at 1.1 + 1.125 = 2.225.
		float nv = (vp+1)*0.5f;

		p_pelvis.transform.localEulerAngles = new Vector3(-90-spinex*0.04f,
			spinex*0.04f,
			90);

		// bouncez runs from 0 to 10, squeezing the X scale from 1 to 0.95.
		p_pelvis.transform.localScale = new Vector3(1-bouncez*0.005f,1,1);

		
		p_spine.transform.localEulerAngles = new Vector3(0,
			0,
			15 + nv*-30);
		
		p_spine_upper.transform.localEulerAngles = new Vector3(spinex*0.35f,
			spinex*0.5f,
			15 + nv*-30);

		p_neck.transform.localEulerAngles = new Vector3(neckagain,
			0,
			20 + nv*-40);
		
		p_leftshoulder.transform.localEulerAngles = new Vector3(79 + nv*-24,
			-67.2f,
			-179.37f);

		p_upperarm.transform.localEulerAngles = new Vector3(5-nv*5,
																35+nv*13,
																29-12*nv);
		
		p_lowerarm.transform.localEulerAngles = new Vector3(17+nv*67,
															85-20*nv,
															65-nv*5);

		p_tube.transform.localPosition = new Vector3(0.164f,
													-0.374f,
													1.1f + 1.5f*nv);
		
	}
	
	float tempo = 999;
	
	public void applyFaceTex()
	{
		Material[] ms = bodymesh.materials;

		if (shaking == true)
		{
			// bodymesh needs at least two material slots, since slot 1 takes the head.
			ms[1] = head_act;
		}
		else
		if (shaking == false)
		{
			ms[1] = head_def;
		}
		bodymesh.materials = ms;
		ms = null;
	}
	
	
	public void startPuppetBob(float t)
	{
		Debug.Log("DANCE STARTING");
		tempo = t;

		// Each sway leg lasts 30/tempo seconds and each bounce leg half that, so tempo 120 gives
		// 0.25 s and 0.125 s. Until this runs, spinex stays -30 and bouncez stays 0.
		LeanTween.value(-30,30,30/tempo).setLoopPingPong().setEaseInOutQuad().setOnUpdate((float val) => {
			spinex = val;
		});

		LeanTween.value(0,10,30/tempo*0.5f).setLoopPingPong().setEaseInOutQuad().setOnUpdate((float val) => {
			bouncez = val;
		});
	}
	
	public GameObject p_parent;
	public GameObject p_pelvis;
	public GameObject p_spine;
	public GameObject p_spine_upper;
	public GameObject p_neck;
	public GameObject p_leftshoulder;
	public GameObject p_upperarm;
	public GameObject p_lowerarm;
	public GameObject p_tube;
	
	
	
	
	public MeshRenderer bellmesh;
	public MeshRenderer tubemesh;
	
	
	Material[] trombmaterials = new Material[5];

	public void setTromboneTex(int texindex)
	{
		textureindex = texindex;
	}
	
	public void applyTromboneTexture(int texindex)
	{
		// texindex must lie within trombmaterials.
		tubemesh.material = trombmaterials[texindex];
		bellmesh.material = trombmaterials[texindex];
	}
	
	
	

	float bouncez = 0;
	
	public SkinnedMeshRenderer bodymesh;
	public Material girl1a;
	public Material girl1b;
	
	Material head_def;
	Material head_act;
}
