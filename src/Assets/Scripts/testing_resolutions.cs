/*
 * Reads the supported screen resolutions at start and compares the width of the last listed one
 * with 1920.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class testing_resolutions : MonoBehaviour {
// Use this for initialization
void Start () {
		Resolution[] d = new Resolution[0];
	
		Resolution[] allResolutions = Screen.resolutions;
		 
		int highestPossibleWidth = allResolutions[allResolutions.Length-1].width;
		if (highestPossibleWidth >= 1920) {
		} else {
		}



	}
	 
}
