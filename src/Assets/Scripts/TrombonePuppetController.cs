/*
 * Poses a 3D trombone puppet. Start borrows the material array from a TromboneTextureRefs
 * component on the parent's first child, begins a slow nine-second side-to-side sway, and skins
 * the tube and bell with the material at textureindex. startPuppetBob adds a vertical body bob
 * timed to a tempo. doPuppetControl is called with a position value that it clamps to -1..1, then
 * uses that value to place the slide and tilt the body and parent, adding a roll wobble while
 * shaking is true.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Security.Policy;
public class TrombonePuppetController : MonoBehaviour
{

	float tempo = 999f; //gets set in start

	public int textureindex=0;
	Material[] trombmaterials = new Material[5];

	void Start(){
		TromboneTextureRefs tex =  this.gameObject.transform.parent.GetChild(0).GetComponent<TromboneTextureRefs>();
		trombmaterials = tex.trombmaterials;
		tex = null;

		//start resting position

		p_fullparent.transform.localEulerAngles = new Vector3 (0, 20, 0);
		LeanTween.rotate (p_fullparent, new Vector3 (0, -20, 0), 9f).setEaseInOutQuart().setLoopPingPong();

		applyTromboneTexture (textureindex);
	}

	float sintimer = 0f;


	/// <summary>
	/// Only stores the index; the meshes change when applyTromboneTexture runs, or at Start if this
	/// is called first.
	/// </summary>
	public void setTromboneTex(int texindex){
		textureindex = texindex;
	}

	public void applyTromboneTexture(int texindex){
		tubemesh.material = trombmaterials [texindex];
		bellmesh.material = trombmaterials [texindex];
	}
	public void startPuppetBob(float t){

		tempo = t;

		float currbob = 0.08f;
		// Each leg of the bob lasts (30/tempo)/2 seconds, so tempo 120 gives 0.125 s up and 0.125
		// s down, reaching 0.08 units.
		LeanTween.value (0f, currbob, (30f/tempo)/2f).setLoopPingPong ().setEaseOutQuart ().setOnUpdate (

			(float val) =>
			{

				p_body.transform.localPosition = new Vector3(0, val, 0);

			}
		);

	}

	public bool shaking = false;
	public void doPuppetControl(float vp){

		if(vp>1f){
			vp = 1f;
		}
		if(vp<-1f){
			vp = -1f;
		}
			
		// The phase advances 120 radians per second and resets to 0 once past one full turn (2π).
		sintimer+=Time.deltaTime*120f;
		if(sintimer>(6.2831855f)){
			sintimer = 0f;
		}
			
			

		float insetdist=0;
		if(shaking){
			insetdist = Mathf.Sin (sintimer)*0.75f;
		}

		// Maps vp from -1..1 to 0..1; vp 0 gives 0.5, putting the tube at z = 1.2 + 0.84 = 2.04.
		float modval = (vp+1f)*0.5f;

		p_tube.transform.localPosition = new Vector3(0.164f,-0.374f,1.2f+1.68f*modval);
		p_body.transform.localEulerAngles = new Vector3(-90f+(vp)*-15f, 64f, 0);
		p_parent.transform.localEulerAngles = new Vector3(vp*-21f,0,insetdist);

	 
	}

	public GameObject p_fullparent;
	public GameObject p_parent;
	public GameObject p_body;
	public GameObject p_tube;
	public MeshRenderer bellmesh;
	public MeshRenderer tubemesh;



}
