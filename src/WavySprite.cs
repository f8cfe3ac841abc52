using UnityEngine;

//a sprite that waves, coloured by its tint
public class WavySprite : MonoBehaviour
{
    public Color tint = Color.white;

    private float wavetimer;

    void Update()
    {
        wavetimer += Time.deltaTime;
        GetComponent<SpriteRenderer>().color = tint;
        transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Sin(wavetimer * 2f) * 4f);
    }
}
