/*
 * Animates a ball built from two spinning sprites and a particle emitter, taken as the object's
 * first three children. Emission is off at start; unShrinkBall restores full size and emits 120
 * particles per second, while shrinkBall tweens both sprites to zero scale in a quarter second and
 * stops emission.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Security.Policy;
public class UnlockableBall : MonoBehaviour {

	GameObject ballsprite, ballsprite2;
	ParticleSystem ps;
	// Use this for initialization
	void Start () {
		ballsprite = this.transform.GetChild (0).gameObject;
		ballsprite2 = this.transform.GetChild (1).gameObject;

		ps = this.transform.GetChild (2).gameObject.transform.GetComponent<ParticleSystem>();
		ballsprite.transform.localScale = new Vector3 (1f, 1f, 1f);
		ballsprite2.transform.localScale = new Vector3 (0.75f, 0.75f, 1f);
		var emission = ps.emission;
		emission.rateOverTime = 0f;
	}

	public void unShrinkBall(){
		// Cancels any running shrink so it cannot overwrite the scale reset just below.
		LeanTween.cancel (ballsprite);
		LeanTween.cancel (ballsprite2);
		ballsprite.transform.localScale = new Vector3 (1f, 1f, 1f);
		ballsprite2.transform.localScale = new Vector3 (0.75f, 0.75f, 1f);
		var emission = ps.emission;
		emission.rateOverTime = 120f;
	}

	public void shrinkBall(){


		LeanTween.scale (ballsprite, new Vector3 (0f, 0f, 1f), 0.25f).setEaseInQuint();
		LeanTween.scale (ballsprite2, new Vector3 (0f, 0f, 1f), 0.25f).setEaseInQuint();

		var emission = ps.emission;
		emission.rateOverTime = 0f;
	}
	// Update is called once per frame
	void Update () {
		// Spins clockwise about Z at 1000 and 800 degrees per second, independent of frame rate.
		ballsprite.transform.Rotate(new Vector3(0,0,-1000f*Time.deltaTime));
		ballsprite2.transform.Rotate(new Vector3(0,0,-800f*Time.deltaTime));

	}
}
