/*
 * Tints every child sprite with thiscolor at start and repeatedly slides waveholder along local X,
 * restarting from its start position each loop; setColor later recolors the same sprites.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
public class WaveController : MonoBehaviour {

	SpriteRenderer[] wavesprites = new SpriteRenderer[3];
	public Color thiscolor;
	public bool reversedirection = false;
	public GameObject waveholder;
	public float movespeed = 1f;
	// Use this for initialization
	void Start () {
		wavesprites = new SpriteRenderer[3];
		wavesprites = transform.GetComponentsInChildren<SpriteRenderer>();
		foreach (var sprite in wavesprites)
		{
			sprite.color = thiscolor;
		}
		int dir = 1;
		if(reversedirection==true){
			dir = -1;
		}

		// dir turns the 1.255 target into -1.255 when reversedirection is set, so the slide runs
		// the other way at the same speed.
		LeanTween.moveLocalX (waveholder, 1.255f*dir, movespeed).setLoopClamp().setEaseLinear();
	}

	public void setColor(Color32 targcolor){
		foreach (var sprite in wavesprites)
		{
			sprite.color = targcolor;
		}
	}


}
