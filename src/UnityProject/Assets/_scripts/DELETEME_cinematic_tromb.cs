using UnityEngine;

public class DELETEME_cinematic_tromb : MonoBehaviour {

    public GameObject tromb;

    private float spinspeed = 1.25f;
    private float stopcounter;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Turns by spinspeed degrees each frame, so speed depends on frame rate.
        tromb.transform.Rotate(new Vector3(0f, 0f, spinspeed));

        stopcounter += Time.deltaTime;

        if (stopcounter > 10f) {
            // After 10s the speed shrinks 1.24% per frame, nearing zero without reaching it.
            spinspeed *= 0.9876f;
        }
    }
}
