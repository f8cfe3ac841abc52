/*
 * Plays a timed summoning sequence in which a pentagram glows, a demon rises and sinks, a ball is
 * lifted and shrunk, and a chest spins up and away before control passes to csc.showUnlockable.
 * Start hides and zeroes every piece so the scene starts blank. doAnim starts a chain of
 * Invoke-scheduled stages: animpt1, then animpt2 after 3s, hidePenta after 5s, shrinkBall after
 * 5s, endAnim after 2.01s and killAnim after 0.75s. Update reads the tick, pcounter and spinspeed
 * fields those stages set, flickering the glow and spinning the background. The reduce-flashing
 * setting swaps the flicker for a steady fade, skips the white bursts and slows the spin's
 * speed-up.
 */
using UnityEngine;

public class PentagramEffect : MonoBehaviour {

	public CardSceneController csc;

	public Animator demonanims1, demonanims2;
	public GameObject pentagram;
	public UnlockableBall ubc;
	public GameObject spinbg;
	private SpriteRenderer spinbgsprite;
	/// <summary>
	/// Set by showPenta and cleared by hidePenta; while true and flashing is allowed, Update
	/// overwrites pglow's colour every frame.
	/// </summary>
	private bool tick = false;
	/// <summary>
	/// Degrees added to spinbg's Z angle each frame; it starts at 0 and only decreases, so the spin
	/// keeps speeding up.
	/// </summary>
	private float spinspeed;
	private float pcounter = 0f;
	public GameObject demonbody2,demonbody1;

	public SpriteRenderer pglow, pshape, pentagramburst;
	public ParticleSystem p1, p2, ppuff;
	public GameObject ball;
	public GameObject chest;

	void Start () {
		demonbody2.transform.localPosition = new Vector3(0f,1.04f,0f);
		pshape.color = new Color(1f, 0.5f,0.5f, 0f);
		pglow.color = new Color(0f, 0f, 0f, 0f);
		spinbgsprite = spinbg.GetComponent<SpriteRenderer>();
		spinbgsprite.color = new Color(1f, 0f, 0f, 0f);
		spinbg.SetActive(false);
		ParticleSystem.EmissionModule em1 = p1.emission;
		ParticleSystem.EmissionModule em2 = p2.emission;
		em1.rateOverTime = 0f;
		em2.rateOverTime = 0f;
		demonbody1.SetActive(false);
		demonbody2.SetActive(false);
		chest.SetActive(false);
		ParticleSystem.EmissionModule em3 = ppuff.emission;
		em3.rateOverTime = 0f;
		ball.transform.localPosition = new Vector3(0f,200f,0f);
		pentagramburst.color = new Color(1f,1f,1f,0f);
		pentagram.SetActive(false);
	}
	
	public void doAnim () {
		animpt1();
	}

	void animpt1 () {
		spinspeed = 0f;
		spinbgsprite.color = new Color(1f, 0f, 0f, 0f);
		demonbody1.SetActive(true);
		pentagram.SetActive(true);
		demonanims1.Play("SummonFace1",1);
		// The glow fades in to half alpha over the 3 seconds before animpt2 runs.
		LeanTween.value(0f, 0.5f, 3f).setEaseInOutQuad().setOnUpdate( (float val)=>{
			pglow.color = new Color(1f,0f,0f, val);
		} );
		Invoke("animpt2", 3f);
	}

	void animpt2 () {
		spinbg.SetActive(true);
		LeanTween.alpha(spinbg, 0.5f,10f);
		demonbody1.SetActive(false);
		demonbody2.SetActive(true);
		demonbody2.transform.localPosition = new Vector3(0f,3.3f,0f);
		demonanims2.Play("SummonEyeLift",1);
		demonanims2.Play("SummonArmRaise",2);
		// The body starts squashed to 0.4 high and springs to 0.6 in 0.2s.
		demonbody2.transform.localScale = new Vector3(0.6f,0.4f,1f);
		LeanTween.scaleY(demonbody2, 0.6f, 0.2f).setEaseInOutQuart();
		showPenta();
		Invoke("hidePenta",5f);
	}

	void showPenta () {
		pcounter = 0f;
		tick = true;
		// Only with reduced flashing is the glow tweened here; otherwise flicker drives it from
		// Update.
		if (GlobalVariables.localsettings.acc_reduceflashing) {
			LeanTween.value(0f, 1f, 4f).setEaseInOutQuad().setOnUpdate( (float val)=>{
				pglow.color = new Color(1f,0f,0f, val);
			} );
		}
		// Over 4s val goes 0 to 100, so the shape alpha reaches 1 and the emission rates reach 20
		// and 25 particles per second.
		LeanTween.value(0f, 100f, 4f).setEaseInOutQuad().setOnUpdate( (float val)=>{
			pshape.color = new Color(1f,0.5f,0.5f, val*0.01f);
			ParticleSystem.EmissionModule em1 = p1.emission;
			ParticleSystem.EmissionModule em2 = p2.emission;
			em1.rateOverTime = val*0.2f;
			em2.rateOverTime = val*0.25f;
		} );
	}

	void hidePenta () {
		pentagramburst.transform.localPosition = new Vector3(0f,0f,0f);
		if (!GlobalVariables.localsettings.acc_reduceflashing) {
			pentagramburst.color = new Color(1f,1f,1f, 1f);
			LeanTween.alpha(pentagramburst.gameObject, 0f, 0.25f);
		}
		pcounter = 0f;
		// Clearing tick first stops flicker from overwriting the glow that is zeroed just below.
		tick = false;
		LeanTween.moveLocalY(csc.demonbg, -110f, 4f).setEaseInOutQuint();
		LeanTween.moveLocalY(demonbody2, -5f, 4f).setEaseInOutQuint();
		pshape.color = new Color(0f, 0f, 0f, 0f);
		pglow.color = new Color(0f, 0f, 0f, 0f);
		ParticleSystem.EmissionModule em1 = p1.emission;
		ParticleSystem.EmissionModule em2 = p2.emission;
		em1.rateOverTime = 0f;
		em2.rateOverTime = 0f;
		ppuff.transform.localPosition = new Vector3(0f,0f,0f);
		ParticleSystem.EmissionModule em3 = ppuff.emission;
		// A 2000-per-second burst runs for 0.15s until stopPuff sets the rate back to 0.
		em3.rateOverTime = 2000f;
		ppuff.Play();
		Invoke("stopPuff", 0.15f);
		ubc.unShrinkBall();
		ball.transform.localPosition = new Vector3(0f,0f,0f);
		LeanTween.moveLocalY(ball, 4f, 4f).setEaseInOutQuart();
		Invoke("shrinkBall", 5f);
	}

	void shrinkBall () {
		pentagramburst.transform.localPosition = new Vector3(0f,3.75f,0f);
		if (!GlobalVariables.localsettings.acc_reduceflashing) {
			pentagramburst.color = new Color(1f,1f,1f, 1f);
			LeanTween.alpha(pentagramburst.gameObject, 0f, 0.25f);
		}
		LeanTween.alpha(spinbg, 0f, 0.1f);
		ubc.shrinkBall();
		ppuff.transform.localPosition = new Vector3(0f,4f,0f);
		ParticleSystem.EmissionModule em3 = ppuff.emission;
		em3.rateOverTime = 2000f;
		ppuff.Play();
		Invoke("stopPuff", 0.15f);
		chest.SetActive(true);
		// Clears tweens left on the chest, including the endless ping-pong rotation from an
		// earlier run.
		LeanTween.cancel(chest);
		chest.transform.localScale = new Vector3(0.0001f,0.0001f,0.0001f);
		chest.transform.localPosition = new Vector3(0f,4f,-4f);
		chest.transform.localEulerAngles = new Vector3(0f,0f,0f);
		LeanTween.rotateZ(chest, 45f, 1f).setEaseInOutQuart().setLoopPingPong();
		// 90 × 12 = 1080 degrees, three full turns about local Y in 2 seconds.
		LeanTween.rotateAroundLocal(chest, new Vector3(0f,1f,0f), 90f*12f, 2f).setEaseOutQuint();
		LeanTween.scale(chest, new Vector3(2f,2f,2f), 2f).setEaseOutQuint();
		LeanTween.moveLocalY(chest, 3.4f, 2f).setEaseOutQuint();
		// Fires just after the 2-second chest tweens above have finished.
		Invoke("endAnim",2.01f);
	}

	void endAnim () {
		LeanTween.scale(chest, new Vector3(3f,3f,3f), 0.3f).setEaseOutQuint();
		LeanTween.moveLocal(chest, new Vector3(0f,12f,-4f), 0.3f).setEaseInQuint();
		LeanTween.rotateAroundLocal(chest, new Vector3(0f,1f,0f), 90f*12f, 0.3f).setEaseInQuint();
		csc.showUnlockable();
		Invoke("killAnim", 0.75f);
	}

	void killAnim () {
		spinbg.SetActive(false);
		chest.SetActive(false);
		demonbody1.SetActive(false);
		demonbody2.SetActive(false);
		pentagram.SetActive(false);
	}

	void stopPuff () {
		ParticleSystem.EmissionModule em3 = ppuff.emission;
		em3.rateOverTime = 0f;
	}

	void Update () {
		if (tick && !GlobalVariables.localsettings.acc_reduceflashing) {
			flicker();
		}
		if (pentagram.activeSelf) {
			// With spinspeed falling by 0.7 per second, after 3s the background turns about 2.1
			// degrees per frame in the negative direction.
			spinbg.transform.localEulerAngles = new Vector3(0f,0f,spinbg.transform.localEulerAngles.z+spinspeed);
			if (!GlobalVariables.localsettings.acc_reduceflashing) {
				spinspeed-=Time.deltaTime*0.7f;
			} else {
				spinspeed-=Time.deltaTime*0.05f;
			}
		}
	}

	void flicker () {
		// pcounter rises by 8 per second, and the Perlin value scaled by 0.6 gives a glow alpha of
		// roughly 0 to 0.6.
		pcounter+=Time.deltaTime * 8f;
		float noise = Mathf.PerlinNoise(pcounter, pcounter)*0.6f;
		Color gcol = new Color(1f, 0f, 0f, noise);
		pglow.color = gcol;
	}
}
