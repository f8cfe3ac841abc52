/*
 * Drives four edge strips, children 0 to 3 (bottom, top, left, right), that slide in from outside
 * offsets and then scroll along their edges in endless loops. Start hides them, both start methods
 * bring them in, and stopRainbow slides them out and hides them. With reduce-flashing on, the
 * start methods set champmode but show nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RainbowEffect : MonoBehaviour
{
	private void Start()
	{
		this.champmode = false;
		this.rainbowbottom = base.gameObject.transform.GetChild(0).gameObject;
		this.rainbowtop = base.gameObject.transform.GetChild(1).gameObject;
		this.rainbowleft = base.gameObject.transform.GetChild(2).gameObject;
		this.rainbowright = base.gameObject.transform.GetChild(3).gameObject;
		this.rainbowbottom.SetActive(false);
		this.rainbowtop.SetActive(false);
		this.rainbowleft.SetActive(false);
		this.rainbowright.SetActive(false);
	}

	/// <summary>
	/// champmode clears at once, while the strips take 0.25s to return to their starting offsets;
	/// the scroll loops keep running until killAnimation cancels them.
	/// </summary>
	public void stopRainbow()
	{
		this.champmode = false;
		LeanTween.moveLocalY(this.rainbowbottom, -1f, 0.25f).setEaseInOutQuint();
		LeanTween.moveLocalY(this.rainbowtop, 1f, 0.25f).setEaseInOutQuint();
		LeanTween.moveLocalX(this.rainbowleft, -2f, 0.25f).setEaseInOutQuint();
		// Only this tween has the completion callback; all four share the 0.25s duration.
		LeanTween.moveLocalX(this.rainbowright, 2f, 0.25f).setEaseInOutQuint().setOnComplete(this.killAnimation);
	}

	private void killAnimation()
	{
		this.cancelTweens();
		this.rainbowbottom.SetActive(false);
		this.rainbowtop.SetActive(false);
		this.rainbowleft.SetActive(false);
		this.rainbowright.SetActive(false);
	}

	private void cancelTweens()
	{
		LeanTween.cancel(this.rainbowbottom);
		LeanTween.cancel(this.rainbowtop);
		LeanTween.cancel(this.rainbowleft);
		LeanTween.cancel(this.rainbowright);
	}

	/// <summary>
	/// champmode is set before the reduce-flashing check, so it reads true even when nothing is
	/// shown.
	/// </summary>
	public void startRainbow()
	{
		this.champmode = true;
		if (GlobalVariables.localsettings.acc_reduceflashing)
		{
			return;
		}
		this.rainbowbottom.SetActive(true);
		this.rainbowtop.SetActive(true);
		this.rainbowleft.SetActive(true);
		this.rainbowright.SetActive(true);
		// This also cancels an unfinished stop animation whose callback would otherwise hide the
		// strips.
		this.cancelTweens();
		this.rainbowbottom.transform.localPosition = new Vector3(0f, -1f, 0f);
		LeanTween.moveLocalY(this.rainbowbottom, -0.35f, 0.45f).setEaseInOutQuint();
		// The bottom strip settles at y -0.35 over 0.45s, while its x runs linearly from 0 to
		// -5.12 every movespeed seconds and then jumps back.
		LeanTween.moveLocalX(this.rainbowbottom, -5.12f, this.movespeed).setLoopClamp().setEaseLinear();
		this.rainbowtop.transform.localPosition = new Vector3(0f, 1f, 0f);
		LeanTween.moveLocalY(this.rainbowtop, 0.35f, 0.45f).setEaseInOutQuint();
		LeanTween.moveLocalX(this.rainbowtop, 5.12f, this.movespeed).setLoopClamp().setEaseLinear();
		this.rainbowleft.transform.localPosition = new Vector3(-2f, 0f, 0f);
		LeanTween.moveLocalX(this.rainbowleft, -0.95f, 0.45f).setEaseInOutQuint();
		LeanTween.moveLocalY(this.rainbowleft, 2.3f, this.movespeed).setLoopClamp().setEaseLinear();
		this.rainbowright.transform.localPosition = new Vector3(2f, 0f, 0f);
		LeanTween.moveLocalX(this.rainbowright, 0.95f, 0.45f).setEaseInOutQuint();
		LeanTween.moveLocalY(this.rainbowright, -2.3f, this.movespeed).setLoopClamp().setEaseLinear();
	}

	/// <summary>
	/// Same as startRainbow, but the strips stop at ±0.5 and ±1.35, nearer their starting offsets.
	/// </summary>
	public void startRainbowLess()
	{
		this.champmode = true;
		if (GlobalVariables.localsettings.acc_reduceflashing)
		{
			return;
		}
		this.rainbowbottom.SetActive(true);
		this.rainbowtop.SetActive(true);
		this.rainbowleft.SetActive(true);
		this.rainbowright.SetActive(true);
		this.cancelTweens();
		this.rainbowbottom.transform.localPosition = new Vector3(0f, -1f, 0f);
		LeanTween.moveLocalY(this.rainbowbottom, -0.5f, 0.45f).setEaseInOutQuint();
		LeanTween.moveLocalX(this.rainbowbottom, -5.12f, this.movespeed).setLoopClamp().setEaseLinear();
		this.rainbowtop.transform.localPosition = new Vector3(0f, 1f, 0f);
		LeanTween.moveLocalY(this.rainbowtop, 0.5f, 0.45f).setEaseInOutQuint();
		LeanTween.moveLocalX(this.rainbowtop, 5.12f, this.movespeed).setLoopClamp().setEaseLinear();
		this.rainbowleft.transform.localPosition = new Vector3(-2f, 0f, 0f);
		LeanTween.moveLocalX(this.rainbowleft, -1.35f, 0.45f).setEaseInOutQuint();
		LeanTween.moveLocalY(this.rainbowleft, 2.3f, this.movespeed).setLoopClamp().setEaseLinear();
		this.rainbowright.transform.localPosition = new Vector3(2f, 0f, 0f);
		LeanTween.moveLocalX(this.rainbowright, 1.35f, 0.45f).setEaseInOutQuint();
		LeanTween.moveLocalY(this.rainbowright, -2.3f, this.movespeed).setLoopClamp().setEaseLinear();
	}

	private GameObject rainbowbottom;

	private GameObject rainbowtop;

	private GameObject rainbowleft;

	private GameObject rainbowright;

	private float movespeed = 0.65f;

	public bool champmode;
}
