/*
 * Runs a five-slide tutorial before gameplay. Start shrinks a full-screen cover away, sets
 * background pieces swaying and scaling on endless loops, and shows slide 0 with the back button
 * dimmed. nextSlide and prevSlide move slidenum and call setSlide, which slides the new text and
 * image in from the side matching the direction. Advancing past the last slide locks the buttons,
 * stops the music, grows the cover back over the screen and loads the gameplay scene.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class TutorialController : MonoBehaviour {

    bool buttons_clickable = true;

    /// <summary>
    /// Indexed by slidenum together with tutorial_images, so both must hold an entry for every
    /// slide.
    /// </summary>
    string[] tutorial_text=new string[] {
        "<color=#FFFF00>Move the MOUSE forward and back</color> to move the SLIDE. Line up the DOT with the NOTE LINES!",
        "<color=#FFFF00>Press the LEFT MOUSE BUTTON or ANY LETTER KEY to TOOT!</color>\n(Using the keyboard may be easier on your wrist!)",
        "If you play well, you build combos and increase your <color=#FFFF00>CHAMP meter</color>! This is how you get big points!",
        "Watch the <color=#FFFF00>BREATH METER!</color> If you hold a note for too long, you'll run out of breath.",
        "Most of all, <color=#FFFF00>have fun</color> and enjoy the beautiful, succulent music you will soon create!"
    };
    public Sprite[] tutorial_images= new Sprite[5];
	public GameObject[] bgobjects = new GameObject[4];
	public Image backbtn;
	
	
	public GameObject nextbtn,fadeout;
	public Text nextbtntext, tutorial_textfield;
	public Image tutorial_imagefield;

	// AUDIO

	public AudioSource music,sfx;

	public AudioClip[] audioclips;

	int slidenum = 0;
// Use this for initialization
void Start () {

		fadeout.SetActive (true);
		LeanTween.scaleY (fadeout, 0.00001f, 0.5f).setEaseInQuart();
		// Fires just after the 0.5 s shrink tween ends, so the cover is already flat when it is
		// deactivated.
		Invoke ("hideFadeOut", 0.51f);

 
		LeanTween.rotateZ (bgobjects [0], 15, 11f).setEaseInOutQuad ().setLoopPingPong ();
		LeanTween.rotateZ (bgobjects [1], 35, 7f).setEaseInOutQuad ().setLoopPingPong ();
		LeanTween.rotateZ (bgobjects [2], 35, 10f).setEaseInOutQuad ().setLoopPingPong ();
		LeanTween.scale (bgobjects [3], new Vector3 (0.97f, 0.97f, 1f), 0.75f).setEaseInOutQuart ().setLoopPingPong ();

		activateBack (false);
		setSlide (0);
       
    }


	void hideFadeOut(){
		fadeout.SetActive (false);
	}
    public void prevSlide(){
   
        // On slide 0 a press only plays clip 0 instead of the usual clip 1, and nothing moves.
        if(slidenum > 0 && buttons_clickable){
            slidenum--;
			playSFX (1);
            if (slidenum < tutorial_text.Length-1)
            {
                // Shrinks the next button back to normal size, undoing the enlargement it gets on
                // the last slide.
                LeanTween.scale(nextbtn, new Vector3(1f, 1f, 1f), 0.1f).setEaseOutQuart();
            }
            nextbtntext.text = "NEXT";
            if (slidenum < 0)
            {
                slidenum = 0;
            }
            if (slidenum < 1)
            {
				activateBack (false);
            }
            // With anim -1 the content starts 50 units (text) and 25 units (image) to the left and
            // eases back to x 0.
            setSlide(-1);
        }else if(slidenum==0 && buttons_clickable){
			playSFX (0);
		}
    }

	void playSFX(int whichclip){
		sfx.clip = audioclips[whichclip];
		sfx.Play ();
	}




	void activateBack(bool activated){
		if (activated == false) {
			backbtn.color = new Color (1f, 1f, 1f, .2f);
		} else {
			backbtn.color = new Color (1f, 1f, 1f, 1f);
		}
	}

    private void setSlide(int anim){

        // anim 0 sets content in place with no motion, as on the first slide at Start.
        if(anim!=0){
            // Cancelling first stops a half-finished slide from fighting the new one when buttons
            // are pressed quickly.
            LeanTween.cancel(tutorial_textfield.gameObject);
            tutorial_textfield.gameObject.transform.GetComponent<RectTransform>().anchoredPosition3D=new Vector3(50*anim,-235,0);
            LeanTween.moveLocalX(tutorial_textfield.gameObject, 0, 0.5f).setEaseOutQuart();


            LeanTween.cancel(tutorial_imagefield.gameObject);
            tutorial_imagefield.gameObject.transform.GetComponent<RectTransform>().anchoredPosition3D=new Vector3(25*anim,40,0);
            LeanTween.moveLocalX(tutorial_imagefield.gameObject, 0, 0.5f).setEaseOutQuart();
        }

        tutorial_textfield.text=tutorial_text[slidenum];
        tutorial_imagefield.sprite = tutorial_images[slidenum];
    }

    public void nextSlide(){
        if(buttons_clickable){
			activateBack (true);
            slidenum++;
			playSFX (1);
            // With five texts this is index 4, where the button reads START! and bounces larger.
            if(slidenum== tutorial_text.Length-1){
                nextbtntext.text="START!";
                LeanTween.scale(nextbtn, new Vector3(1.35f, 1.5f, 1f), 0.18f).setEaseOutBounce();
                Debug.Log("LAST SLIDE!");
            }
            // Reached on the press after START!; buttons_clickable stays false, so no later press
            // can fire this again before the scene loads.
            if(slidenum > tutorial_text.Length-1){
                buttons_clickable = false;
                Debug.Log("ENDED");
                fadeout.SetActive(true);
				music.Stop ();
				playSFX (2);
                LeanTween.scaleY(fadeout, 1f, 0.5f).setEaseInOutQuart();
                // Waits past the 0.5 s cover tween so the screen is fully covered before the scene
                // changes.
                Invoke("loadNextScene", 1.25f);
            }else{
                setSlide(1);
            }
        }
        
    }



    public void loadNextScene(){
        SceneManager.LoadScene("gameplay");
    }

}
