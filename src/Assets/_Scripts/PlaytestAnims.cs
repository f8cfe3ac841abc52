/*
 * Runs the playtest info screen: it fades in from an opaque panel, slides the fact panel into view
 * and loops background motion. Pressing OK fades out, then nextScene reads
 * GlobalVariables.playtest_origin to pick what comes next.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class PlaytestAnims : MonoBehaviour {
	
	public RectTransform logo_trect, logo_crect, dotrect, trombonerect;
	public RectTransform factpanel;
	public CanvasGroup fadepanel;

	public AudioSource sfx_hover, sfx_ok;

	void Start () {
		fadepanel.alpha = 1f;
		fadepanel.gameObject.SetActive(true);
		// The panel is switched off once fully clear, and clickedOK turns it back on before fading
		// it in again.
		LeanTween.alphaCanvas(fadepanel, 0f, 1f).setOnComplete(hidefade);
		factpanel.anchoredPosition3D = new Vector3(0f,-600f, 0f);

		startBGAnims();
	}
	public void btnHover () {
		sfx_hover.Play();
	}


	public void clickedOK () {
		sfx_ok.Play();
		fadepanel.gameObject.SetActive(true);
		LeanTween.move(factpanel, new Vector3(0f,600f,0f), 1f).setDelay(0f).setEaseInOutQuint();
		LeanTween.alphaCanvas(fadepanel, 1f, 1.1f).setOnComplete(nextScene);
	}

	void nextScene () {
		// From "start" the origin is set to "end" and the save-slot scene loads, so a later OK
		// quits the app; pending tweens are cancelled before either exit.
		if (GlobalVariables.playtest_origin == "start") {
			GlobalVariables.playtest_origin = "end";
			LeanTween.cancelAll();
			SceneManager.LoadScene("saveslot");
		} else if (GlobalVariables.playtest_origin == "end") {
			LeanTween.cancelAll();
			Application.Quit();
		}
	}

	void hidefade () {
		fadepanel.gameObject.SetActive(false);
	}

	void startBGAnims () {
		LeanTween.move(factpanel, new Vector3(0f,0f,0f), 1.05f).setDelay(0f).setEaseInOutQuint();
		LeanTween.move(trombonerect, new Vector3(266f,180f,0f), 19f).setLoopClamp();
		LeanTween.move(dotrect, new Vector3(0f,13f,0f), 2f).setLoopClamp();
		LeanTween.move(logo_trect, new Vector3(-50f,290f,0f), 0.75f).setEaseInOutQuad().setLoopPingPong();
		LeanTween.move(logo_crect, new Vector3(-50f,-20f,0f), 0.75f).setEaseInOutQuad().setLoopPingPong();
	}
}
