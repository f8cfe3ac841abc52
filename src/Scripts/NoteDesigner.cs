using UnityEngine;
using UnityEngine.UI;

//on the note prefab: colours the note from its start colour to its end colour
public class NoteDesigner : MonoBehaviour
{
    public void setColorScheme(float r1, float g1, float b1, float r2, float g2, float b2)
    {
        Color startcolor = new Color(r1, g1, b1);
        Color endcolor = new Color(r2, g2, b2);
        foreach (LineRenderer lr in GetComponentsInChildren<LineRenderer>())
        {
            lr.startColor = startcolor;
            lr.endColor = endcolor;
        }
        transform.GetChild(0).GetComponent<Image>().color = startcolor;
    }
}
