/*
 * Forwards mouse enter, exit and release on this object's collider to the scene controller, tagged
 * with this button's whichbtn index.
 */
using UnityEngine;

public class GenericBtnScript : MonoBehaviour
{

    public int whichbtn;

    public CardSceneController csc;

    private void OnMouseEnter()
    {
        csc.mouseOverGenericBtn(whichbtn, true);
    }

    private void OnMouseExit()
    {

        csc.mouseOutGenericBtn(whichbtn, false);

    }

    private void OnMouseUp()
    {

        csc.clickGenericBtn(whichbtn);

    }
}
