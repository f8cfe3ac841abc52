/*
 * Shows the saving indicator: a panel flies in, a grave spins and wobbles, and after savetimer
 * seconds the panel flies out and fades.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveIconAnimator : MonoBehaviour
{
	private void Start()
	{
		this.savecanvas.alpha = 0f;
	}

	/// <summary>
	/// Cancelling first lets a repeated call restart. The grave makes three turns, then wobbles +5,
	/// -10, +5 degrees, so it ends where it started.
	/// </summary>
	public void animateSave()
	{
		LeanTween.cancel(this.grave);
		LeanTween.cancel(this.savecanvas.gameObject);
		LeanTween.cancel(this.fullpanel);
		// The raised 3.25s hold also applies to every later call.
		if (this.introsave)
		{
			this.savetimer = 3.25f;
			this.savetext.GetComponent<Text>().text = "If you see this icon, the game is saving.\nQuit the game and your save will die.";
		}
		this.fullpanel.transform.position = new Vector3(-900f, -900f, 0f);
		LeanTween.move(this.fullpanel, new Vector3(0f, 0f, 0f), 0.9f).setEaseOutQuint();
		LeanTween.alphaCanvas(this.savecanvas, 1f, 0.15f);
		LeanTween.rotateAround(this.grave, new Vector3(0f, 0f, 1f), 1080f, 0.9f).setEaseInOutQuad();
		LeanTween.rotateAround(this.grave, new Vector3(0f, 0f, 1f), 5f, 0.2f).setDelay(0.91f).setEaseInOutQuad();
		LeanTween.rotateAround(this.grave, new Vector3(0f, 0f, 1f), -10f, 0.2f).setDelay(1.12f).setEaseInOutQuad();
		LeanTween.rotateAround(this.grave, new Vector3(0f, 0f, 1f), 5f, 0.2f).setDelay(1.33f).setEaseInOutQuad();
		LeanTween.move(this.fullpanel, new Vector3(-900f, -900f, 0f), 0.45f).setDelay(this.savetimer).setEaseInQuint();
		LeanTween.alphaCanvas(this.savecanvas, 0f, 0.45f).setDelay(this.savetimer).setEaseInOutQuad();
	}

	private float savetimer = 1.45f;

	public bool introsave;

	public CanvasGroup savecanvas;

	public GameObject grave;

	public GameObject savetext;

	public GameObject fullpanel;
}
