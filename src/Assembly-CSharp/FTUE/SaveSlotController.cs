/*
 * Runs the three-slot save menu. Start finds each slot's widgets by fixed child indices, starts
 * the background tweens and the fade-in, then reads every slot through SaverLoader and fills the
 * boxes in initializeData. Clicking an empty slot opens a yes/no popup whose action is held in
 * popup_mode and save_popup_interacting until confirm or cancel. Clicking a filled slot loads it,
 * adds score rows for any new tracks and starts the exit animation. clickedasave locks out further
 * choices, and loadtime both delays the next scene and selects it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SaveSlotController : MonoBehaviour
{
	/// <summary>
	/// Widgets are found by position, so each box's child 2 must keep the empty marker at 0, the
	/// sticker groups at 1 (pre-champion at 0, champion at 1), stats at 2, labels at 3 and the
	/// delete button at 7; reordering scene children breaks these lookups.
	/// </summary>
	private void Start()
	{
		Application.targetFrameRate = 144;
		this.fullyesnoobj.SetActive(false);
		this.fadepanel.alpha = 1f;
		this.clickedasave = false;
		this.allsfx = this.sfxobj.GetComponents<AudioSource>();
		this.saveboxes[0] = this.boxes.transform.GetChild(0).gameObject;
		this.saveboxes[1] = this.boxes.transform.GetChild(1).gameObject;
		this.saveboxes[2] = this.boxes.transform.GetChild(2).gameObject;
		this.allempties[0] = this.boxes.transform.GetChild(0).GetChild(2).GetChild(0).gameObject;
		this.allempties[1] = this.boxes.transform.GetChild(1).GetChild(2).GetChild(0).gameObject;
		this.allempties[2] = this.boxes.transform.GetChild(2).GetChild(2).GetChild(0).gameObject;
		this.allTextLabels[0] = this.boxes.transform.GetChild(0).GetChild(2).GetChild(3).gameObject;
		this.allTextLabels[1] = this.boxes.transform.GetChild(1).GetChild(2).GetChild(3).gameObject;
		this.allTextLabels[2] = this.boxes.transform.GetChild(2).GetChild(2).GetChild(3).gameObject;
		this.allTextData[0] = this.boxes.transform.GetChild(0).GetChild(2).GetChild(2).gameObject;
		this.allTextData[1] = this.boxes.transform.GetChild(1).GetChild(2).GetChild(2).gameObject;
		this.allTextData[2] = this.boxes.transform.GetChild(2).GetChild(2).GetChild(2).gameObject;
		this.allDeleteButtons[0] = this.boxes.transform.GetChild(0).GetChild(2).GetChild(7).gameObject;
		this.allDeleteButtons[1] = this.boxes.transform.GetChild(1).GetChild(2).GetChild(7).gameObject;
		this.allDeleteButtons[2] = this.boxes.transform.GetChild(2).GetChild(2).GetChild(7).gameObject;
		this.allPreChampStickerGroups[0] = this.boxes.transform.GetChild(0).GetChild(2).GetChild(1).GetChild(0).gameObject;
		this.allPreChampStickerGroups[1] = this.boxes.transform.GetChild(1).GetChild(2).GetChild(1).GetChild(0).gameObject;
		this.allPreChampStickerGroups[2] = this.boxes.transform.GetChild(2).GetChild(2).GetChild(1).GetChild(0).gameObject;
		this.allChampStickerGroups[0] = this.boxes.transform.GetChild(0).GetChild(2).GetChild(1).GetChild(1).gameObject;
		this.allChampStickerGroups[1] = this.boxes.transform.GetChild(1).GetChild(2).GetChild(1).GetChild(1).gameObject;
		this.allChampStickerGroups[2] = this.boxes.transform.GetChild(2).GetChild(2).GetChild(1).GetChild(1).gameObject;
		this.allChampStickerImages[0] = this.allChampStickerGroups[0].transform.GetChild(3).GetComponent<Image>();
		this.allChampStickerImages[1] = this.allChampStickerGroups[1].transform.GetChild(3).GetComponent<Image>();
		this.allChampStickerImages[2] = this.allChampStickerGroups[2].transform.GetChild(3).GetComponent<Image>();
		LeanTween.moveLocal(this.dots, new Vector3(-1266f, 564f, 0f), 1f).setLoopClamp();
		LeanTween.rotateAround(this.tri1, new Vector3(0f, 0f, 1f), 360f, 40f).setLoopClamp();
		LeanTween.rotateZ(this.tri2, 35f, 5f).setEaseInOutQuad().setLoopPingPong();
		GameObject wave1 = this.bgwaves.transform.GetChild(0).gameObject;
		GameObject wave2 = this.bgwaves.transform.GetChild(1).gameObject;
		LeanTween.moveLocal(wave1, new Vector3(-133f, -28f, 0f), 2f).setLoopClamp();
		LeanTween.moveLocal(wave2, new Vector3(-68f, -28f, 0f), 0.65f).setLoopClamp();
		wave2 = null;
		LeanTween.moveLocal(this.titletext, new Vector3(-914f, -9f, 0f), 8f).setLoopClamp();
		LeanTween.alphaCanvas(this.fadepanel, 0f, 0.35f).setDelay(0.15f).setEaseOutQuart();
		// Level data and settings load before the slots are read, and a null tempLoad result is
		// what initializeData shows as an empty slot.
		SaverLoader.loadLevelData();
		SaverLoader.tryToLoadSettings(true);
		this.allsaves[0] = SaverLoader.tempLoad(0);
		this.allsaves[1] = SaverLoader.tempLoad(1);
		this.allsaves[2] = SaverLoader.tempLoad(2);
		this.initializeData();
	}

	/// <summary>
	/// Redraws all three boxes from allsaves and is rerun after a deletion. A null slot shows only
	/// its empty marker.
	/// </summary>
	private void initializeData()
	{
		for (int i = 0; i < 3; i++)
		{
			if (this.allsaves[i] == null)
			{
				this.allTextLabels[i].SetActive(false);
				this.allTextData[i].SetActive(false);
				this.allempties[i].SetActive(true);
				this.allDeleteButtons[i].SetActive(false);
				this.allPreChampStickerGroups[i].SetActive(false);
				this.allChampStickerGroups[i].SetActive(false);
			}
			else if (this.allsaves[i] != null)
			{
				this.allempties[i].SetActive(false);
				// Before the champion flag is set, each pre-champion sticker appears only once its
				// own progress flag is set; after that, the champion group replaces them and
				// Update tints it.
				if (!this.allsaves[i].progression_trombone_champ)
				{
					this.allPreChampStickerGroups[i].SetActive(true);
					this.allChampStickerGroups[i].SetActive(false);
					this.allPreChampStickerGroups[i].transform.GetChild(1).gameObject.SetActive(this.allsaves[i].baboons_bass_tootvessel_seen);
					this.allPreChampStickerGroups[i].transform.GetChild(2).gameObject.SetActive(this.allsaves[i].baboons_tootvessel_seen);
					this.allPreChampStickerGroups[i].transform.GetChild(3).gameObject.SetActive(this.allsaves[i].progression_demon_met);
				}
				else if (this.allsaves[i].progression_trombone_champ)
				{
					this.allPreChampStickerGroups[i].SetActive(false);
					this.allChampStickerGroups[i].SetActive(true);
				}
				Text playedtxt = this.allTextData[i].transform.GetChild(0).GetComponent<Text>();
				Text tootstxt = this.allTextData[i].transform.GetChild(1).GetComponent<Text>();
				Text turdstxt = this.allTextData[i].transform.GetChild(2).GetComponent<Text>();
				Text cardstxt = this.allTextData[i].transform.GetChild(3).GetComponent<Text>();
				Text progresstxt = this.allTextData[i].transform.GetChild(4).GetComponent<Text>();
				playedtxt.text = this.allsaves[i].tracks_played.ToString();
				tootstxt.text = this.allsaves[i].currency_toots.ToString();
				turdstxt.text = this.allsaves[i].currency_turds.ToString();
				// Only the first 50 of the 100 statuses are counted, and positive values and -1
				// count as owned, so 3, 0, -1, 0... gives "2 / 50".
				int cardsowned = 0;
				for (int j = 0; j < 50; j++)
				{
					if (this.allsaves[i].cardcollectionstatus[j] > 0 || this.allsaves[i].cardcollectionstatus[j] == -1)
					{
						cardsowned++;
					}
				}
				cardstxt.text = cardsowned.ToString() + " / 50";
				// For example, 2 demon sets plus 1 treble and 1 bass awakening shows 4.
				int progress = this.allsaves[i].progression_demon_sets + this.allsaves[i].progression_treble_awakenings + this.allsaves[i].progression_bass_awakenings;
				progresstxt.text = progress.ToString();
				playedtxt = null;
				tootstxt = null;
				cardstxt = null;
				progresstxt = null;
			}
		}
	}

	public void HoverOverBtn1()
	{
		this.hoverBtn(0);
	}

	public void HoverOverBtn2()
	{
		this.hoverBtn(1);
	}

	public void HoverOverBtn3()
	{
		this.hoverBtn(2);
	}

	public void clickBtn1()
	{
		this.clickBtn(0);
	}

	public void clickBtn2()
	{
		this.clickBtn(1);
	}

	public void clickBtn3()
	{
		this.clickBtn(2);
	}

	public void clickDel1()
	{
		this.clickDeleteSave(0);
	}

	public void clickDel2()
	{
		this.clickDeleteSave(1);
	}

	public void clickDel3()
	{
		this.clickDeleteSave(2);
	}

	/// <summary>
	/// Only opens the popup; the save is deleted in confirmDeleteSave.
	/// </summary>
	private void clickDeleteSave(int whichsave)
	{
		this.sfx(1);
		this.popup_mode = "deletesave";
		this.popup_prompt_text.text = "Are you SURE you want to delete this save? This cannot be undone. for real... think about what you're doing...";
		this.save_popup_interacting = whichsave;
		this.fullyesnoobj.SetActive(true);
		// The popup root is reset to full scale because a cancel shrinks it, and the inner window
		// restarts its pop-in from 0.01.
		this.fullyesnoobj.transform.localScale = new Vector3(1f, 1f, 1f);
		LeanTween.cancel(this.confirmwindow);
		this.confirmwindow.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
		LeanTween.scale(this.confirmwindow, new Vector3(1f, 1f, 1f), 0.15f).setEaseOutQuint();
	}

	private void clickNewSave(int whichsave)
	{
		this.popup_mode = "newsave";
		this.popup_prompt_text.text = "Are you sure you want to start a new game in slot #" + (whichsave + 1) + "?";
		this.save_popup_interacting = whichsave;
		this.fullyesnoobj.SetActive(true);
		this.fullyesnoobj.transform.localScale = new Vector3(1f, 1f, 1f);
		LeanTween.cancel(this.confirmwindow);
		this.confirmwindow.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
		LeanTween.scale(this.confirmwindow, new Vector3(1f, 1f, 1f), 0.15f).setEaseOutQuint();
	}

	/// <summary>
	/// Any other mode, including the initial empty string, does nothing.
	/// </summary>
	public void clickConfirmInPopUp()
	{
		Debug.Log(this.popup_mode);
		if (this.popup_mode == "deletesave")
		{
			this.confirmDeleteSave();
			return;
		}
		if (this.popup_mode == "newsave")
		{
			this.confirmCreateNewSave();
		}
	}

	/// <summary>
	/// A loadtime of 5 makes the exit wait 5 seconds, and because 5 is over 3, loadNextScene opens
	/// first_time_story.
	/// </summary>
	private void confirmCreateNewSave()
	{
		this.loadtime = 5f;
		this.sfx(5);
		Debug.Log("setting global save slot to " + this.save_popup_interacting);
		SaverLoader.global_saveindex = this.save_popup_interacting;
		SaverLoader.createNewSave();
		this.clickCancelPopUp();
		this.clickedasave = true;
		this.doEndingAnim(this.save_popup_interacting);
	}

	public void confirmDeleteSave()
	{
		this.sfx(4);
		SaverLoader.deleteSavedGame(this.save_popup_interacting);
		this.clickCancelPopUp();
		// Rereads the slot instead of setting it to null, then redraws every box.
		this.allsaves[this.save_popup_interacting] = SaverLoader.tempLoad(this.save_popup_interacting);
		this.initializeData();
	}

	public void clickCancelPopUp()
	{
		this.sfx(2);
		LeanTween.cancel(this.fullyesnoobj);
		LeanTween.scale(this.fullyesnoobj, new Vector3(0.001f, 0.0001f, 1f), 0.15f).setEaseOutQuint();
		// Fires just after the 0.15s shrink ends, restoring scale and deactivating the root so the
		// next open starts at normal size.
		base.Invoke("hideWindow", 0.16f);
	}

	private void hideWindow()
	{
		this.fullyesnoobj.transform.localScale = new Vector3(1f, 1f, 1f);
		this.fullyesnoobj.SetActive(false);
	}

	/// <summary>
	/// The other boxes collapse in Y and then X, staggered by index: box 2 starts at 0.12s and
	/// 0.27s. The chosen box spins once, and the fade covers the screen from 0.65s to 1.05s.
	/// </summary>
	private void doEndingAnim(int buttonindex)
	{
		this.allsfx[6].Stop();
		for (int i = 0; i < 3; i++)
		{
			if (i != buttonindex)
			{
				GameObject savebox = this.saveboxes[i];
				LeanTween.scaleY(savebox, 0.001f, 0.2f).setEaseInQuad().setDelay(i * 0.06f);
				LeanTween.scaleX(savebox, 0.001f, 0.2f).setEaseInQuad().setDelay(i * 0.06f + 0.15f);
			}
		}
		LeanTween.rotateAround(this.saveboxes[buttonindex], new Vector3(0f, 0f, 1f), 360f, 0.35f).setEaseOutQuart();
		LeanTween.alphaCanvas(this.fadepanel, 1f, 0.4f).setEaseInQuart().setDelay(0.65f);
		base.Invoke("loadNextScene", this.loadtime);
	}

	/// <summary>
	/// Loading an existing save keeps the 1.65 default and goes to titlescreen.
	/// </summary>
	private void loadNextScene()
	{
		if (this.loadtime > 3f)
		{
			SceneManager.LoadScene("first_time_story");
			return;
		}
		SceneManager.LoadScene("titlescreen");
	}

	private void clickBtn(int buttonindex)
	{
		// An empty slot doesn't lock the menu, because the popup can still be cancelled.
		if (this.allsaves[buttonindex] == null && !this.clickedasave)
		{
			this.sfx(1);
			this.clickNewSave(buttonindex);
			return;
		}
		if (this.allsaves[buttonindex] != null && !this.clickedasave)
		{
			this.clickedasave = true;
			this.sfx(3);
			Debug.Log("CHOSE " + buttonindex);
			SaverLoader.global_saveindex = buttonindex;
			SaverLoader.loadSavedGame();
			this.clickCancelPopUp();
			this.checkScores();
			AchievementSetter.checkAllCheevos();
			this.doEndingAnim(buttonindex);
		}
	}

	/// <summary>
	/// Adds a row for each data_trackrefs entry that has no row whose first string matches it. The
	/// first row with an empty or null name sets the insert point, and lastindex stays 0 if there
	/// is none. The first 100 rows are copied, the new rows are inserted, and the save is written
	/// only if at least one row was added.
	/// </summary>
	private void checkScores()
	{
		Debug.Log("checking scores...");
		int lastindex = 0;
		List<string> newtracks = new List<string>();
		for (int i = 0; i < GlobalVariables.localsave.data_trackscores.Length; i++)
		{
			Debug.Log(i.ToString() + ":" + GlobalVariables.localsave.data_trackscores[i][0]);
			if (GlobalVariables.localsave.data_trackscores[i][0] == "" || GlobalVariables.localsave.data_trackscores[i][0] == null)
			{
				Debug.Log("LAST INDEX IS " + i);
				lastindex = i;
				break;
			}
		}
		for (int j = 0; j < GlobalVariables.data_trackrefs.Length; j++)
		{
			string trackref = GlobalVariables.data_trackrefs[j];
			bool found = false;
			for (int k = 0; k < GlobalVariables.localsave.data_trackscores.Length; k++)
			{
				if (GlobalVariables.localsave.data_trackscores[k][0] == trackref)
				{
					Debug.Log("Track " + trackref + " found in slot " + k);
					found = true;
					break;
				}
			}
			if (!found)
			{
				Debug.Log("Track " + trackref + " was NOT found. Adding to list...");
				newtracks.Add(trackref);
			}
		}
		Debug.Log("All done! Tracks to add: " + newtracks.Count);
		if (newtracks.Count > 0)
		{
			Debug.Log("Let's add entries for the new tracks...");
			List<string[]> trackscores = new List<string[]>();
			for (int l = 0; l < 100; l++)
			{
				trackscores.Add(GlobalVariables.localsave.data_trackscores[l]);
			}
			for (int m = 0; m < newtracks.Count; m++)
			{
				string[] newentry = new string[]
				{
					newtracks[m],
					"-",
					"0",
					"0",
					"0",
					"0",
					"0"
				};
				Debug.Log("Inserting " + newtracks[m] + "at index " + lastindex + "...");
				// Every insert uses the same index, so inserting a and then b at 5 leaves b at 5
				// and a at 6.
				trackscores.Insert(lastindex, newentry);
			}
			GlobalVariables.localsave.data_trackscores = trackscores.ToArray();
			SaverLoader.updateSavedGame();
		}
	}

	/// <summary>
	/// Indices follow the AudioSource order on sfxobj: 0 hover, 1 click, 2 cancel, 3 load, 4
	/// delete, 5 new save; 6 is stopped at the exit.
	/// </summary>
	private void sfx(int whichsfx)
	{
		this.allsfx[whichsfx].Play();
	}

	/// <summary>
	/// Cancelling each box's tweens first stops an earlier hover from fighting the new scale.
	/// </summary>
	private void hoverBtn(int buttonindex)
	{
		if (!this.clickedasave)
		{
			this.sfx(0);
			for (int i = 0; i < 3; i++)
			{
				GameObject savebox = this.saveboxes[i];
				LeanTween.cancel(savebox);
				if (i == buttonindex)
				{
					LeanTween.scale(savebox, new Vector3(1f, 1f, 1f), 0.1f).setEaseOutQuart();
				}
				else
				{
					LeanTween.scale(savebox, new Vector3(0.95f, 0.95f, 1f), 0.1f).setEaseOutQuart();
				}
				savebox = null;
			}
		}
	}

	/// <summary>
	/// Hue rises 0.27 per second, a cycle of about 3.7s, and wraps to 0 above 1; the starting
	/// offsets keep the three slots' colours apart.
	/// </summary>
	private void Update()
	{
		for (int i = 0; i < 3; i++)
		{
			this.champstickerhues[i] += Time.deltaTime * 0.27f;
			if (this.champstickerhues[i] > 1f)
			{
				this.champstickerhues[i] = 0f;
			}
			if (this.allChampStickerGroups[i].activeSelf)
			{
				this.allChampStickerImages[i].color = Color.HSVToRGB(this.champstickerhues[i], 0.5f, 1f);
			}
		}
	}

	private bool clickedasave;

	private float loadtime = 1.65f;

	private GameObject[] saveboxes = new GameObject[3];

	private GameObject[] allTextLabels = new GameObject[3];

	private GameObject[] allTextData = new GameObject[3];

	private GameObject[] allempties = new GameObject[3];

	public GameObject sfxobj;

	private AudioSource[] allsfx;

	public GameObject bgwaves;

	public GameObject titletext;

	public GameObject dots;

	public GameObject tri1;

	public GameObject tri2;

	public GameObject boxes;

	public CanvasGroup fadepanel;

	public Text popup_prompt_text;

	private string popup_mode = "";

	public GameObject fullyesnoobj;

	public GameObject confirmwindow;

	/// <summary>
	/// The slot, 0 to 2, that the open popup acts on.
	/// </summary>
	private int save_popup_interacting;

	private GameObject[] allDeleteButtons = new GameObject[3];

	private GameObject[] allPreChampStickerGroups = new GameObject[3];

	private GameObject[] allChampStickerGroups = new GameObject[3];

	private Image[] allChampStickerImages = new Image[3];

	/// <summary>
	/// A null entry marks an empty slot.
	/// </summary>
	private SavedCardCollection[] allsaves = new SavedCardCollection[3];

	private float[] champstickerhues = new float[]
	{
		0f,
		0.33f,
		0.66f
	};
}
