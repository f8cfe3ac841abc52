/*
 * Plays a full-screen banner for a stage result. The win and fail entry points reset the camera
 * size, color both wave controllers, write the same word to both text meshes, and then share
 * doAnimation. doAnimation puts every part back at its start position and tweens them into place
 * over 0.7 s. Invoke then runs camerabump at 0.6 s and endAnim at 2.25 s.
 */
using UnityEngine;

public class FailPopupController : MonoBehaviour
{
	void Start()
	{
	}

	public Camera failcam;
	public WaveController wc1;
	public WaveController wc2;

	public GameObject failtext1;
	public GameObject failtext2;

	public TextMesh textt;
	public TextMesh textb;

	public GameObject topwave;
	public GameObject bottomwave;
	public GameObject middlewave;

	public GameObject redbg;

	public void doWinAnimation()
	{
		// camerabump changes this size, so each run resets it to 5 first.
		failcam.orthographicSize = 5;
		Color32 col = new Color32(255,255,255,255);
		
		wc1.setColor(col);
		wc2.setColor(col);
		
		textt.text = "COMPLETE";
		textb.text = "COMPLETE";
		
		doAnimation();
	}

	public void doFailAnimation()
	{
		failcam.orthographicSize = 5;
		Color32 col = new Color32(0,0,0,255);
		
		wc1.setColor(col);
		wc2.setColor(col);
		
		textt.text = "FAILURE";
		textb.text = "FAILURE";
		
		doAnimation();
	}
	
	void doAnimation()
	{
		// Resetting every start position lets the animation replay from the same state however
		// often it runs.
		failtext1.transform.localPosition = new Vector3(0,6,4);
		failtext2.transform.localPosition = new Vector3(0,-7,4);
		
		// The red background starts almost zero-width and is stretched to an x scale of 25, so it
		// opens horizontally.
		redbg.transform.localScale = new Vector3(0.01f,2.5f,1);
		redbg.transform.localPosition = new Vector3(0,0,6);
		
		topwave.transform.localPosition = new Vector3(8,8,5);
		bottomwave.transform.localPosition = new Vector3(-8,-8,5);
		middlewave.transform.localPosition = new Vector3(-6.5f,-8,5);
		
		LeanTween.scaleX(redbg, 25, 0.7f).setEaseInQuart();
		LeanTween.moveLocalY(failtext1, -0.12f, 0.7f).setEaseInQuart();
		LeanTween.moveLocalY(failtext2, -0.24f, 0.7f).setEaseInQuart();
		
		LeanTween.moveLocalY(topwave, 3.66f, 0.7f).setEaseInQuart();
		LeanTween.moveLocalY(bottomwave, -3.66f, 0.7f).setEaseInQuart();
		LeanTween.moveLocalY(middlewave, -2.43f, 0.7f).setEaseInQuart();
		
		Invoke("endAnim",2.25f);
		
		// The bump starts at 0.6 s, just before the 0.7 s tweens settle.
		Invoke("camerabump",0.6f);
	}

	void camerabump()
	{
		// Swings the camera size from 5.2 to 4.6 in 0.06 s, looped five times, for about 0.3 s of
		// shake.
		LeanTween.value(5.2f,4.6f,0.06f).setLoopCount(5).setEaseInOutQuart().setOnUpdate((float val) => {
			failcam.orthographicSize = val;
		});
	}

	void endAnim()
	{
		// The waves stretch vertically while both texts collapse to zero height, which clears the
		// banner.
		LeanTween.scaleY(topwave, 1.75f, 0.6f).setEaseInQuint();
		LeanTween.scaleY(bottomwave, 1.75f, 0.6f).setEaseInQuint();
		
		LeanTween.scaleY(failtext1, 0, 0.5f).setEaseInQuint();
		LeanTween.scaleY(failtext2, 0, 0.5f).setEaseInQuint();
	}
}
