/*
 * Relays hover and press events on one grid card to the scene controller by its index, and toggles
 * the card's pentagram marker and number badge from saved progress and a given count.
 */
using UnityEngine;

public class GridCardScript : MonoBehaviour
{

    public int myindex;

    public CardSceneController csc;

    public GameObject numcircle, penta;
    public TextMesh mynum;

    private void OnMouseEnter()
    {
        csc.mouseOverGridCard(myindex, true);
    }


    private void OnMouseExit()
    {

        csc.mouseOverGridCard(myindex, false);


    }

    private void OnMouseDown()
    {

        csc.clickCard(myindex);

    }

    public void setPenta()
    {
        if (GlobalVariables.localsave.progression_demon_met == true)
        {
            // At exactly six demon sets every card shows the pentagram, above six none does, and
            // below six only cards whose index matches one of the first three demonask entries do.
            if (GlobalVariables.localsave.progression_demon_sets == 6)
            {
                penta.SetActive(true);
            }
            else if (GlobalVariables.localsave.progression_demon_sets > 6)
            {
                penta.SetActive(false);
            }
            else
            {
                if (GlobalVariables.localsave.demonask[0] == myindex || GlobalVariables.localsave.demonask[1] == myindex || GlobalVariables.localsave.demonask[2] == myindex)
                {
                    penta.SetActive(true);
                }
                else
                {
                    penta.SetActive(false);
                }
            }
        }
        else
        {
            penta.SetActive(false);
        }
    }

    public void setCircle(int num)
    {
        // Zero hides the badge, while negative numbers leave both the badge and its text
        // unchanged.
        if (num == 0)
        {
            numcircle.SetActive(false);
        }
        else if (num > 0)
        {
            numcircle.SetActive(true);
            mynum.text = num.ToString();
        }
    }
}
