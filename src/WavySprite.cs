using UnityEngine;

//a sprite that waves, coloured by its tint
public class WavySprite : MonoBehaviour
{
    public Color tint = Color.white;

    void Update()
    {
        GetComponent<SpriteRenderer>().color = tint;
        transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Sin(Time.time * 2f) * 4f);
    }
}
