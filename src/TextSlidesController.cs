using UnityEngine;

//the ending story's captions: its children, shown one at a time
public class TextSlidesController : MonoBehaviour
{
    private int slideindex = -1;

    public void advanceStoryFrame()
    {
        if (slideindex >= 0)
            transform.GetChild(slideindex).gameObject.SetActive(false);
        slideindex++;
        transform.GetChild(slideindex).gameObject.SetActive(true);
        Debug.Log("story frame " + slideindex);
    }
}
