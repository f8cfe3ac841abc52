/*
 * A dealt card that reports hover and click to csc, naming itself by its slot among csc.opencard1
 * to opencard4. A click counts once, only after ready_for_interaction is set, and turns the card
 * from its face-down Y of 180 to 0. resetFlippyCard must run before the next deal to turn the card
 * back and disarm it.
 */
using UnityEngine;

//on opencard1..4: a dealt card that flips face up when clicked
public class CardOpeningScript : MonoBehaviour
{

    public bool ready_for_interaction;

    public CardSceneController csc;

    private bool flipped;

    public void resetFlippyCard()
    {
        ready_for_interaction = false;
        flipped = false;
        transform.localEulerAngles = new Vector3(0f, 180f, 0f);
    }

    private int myindex()
    {
        GameObject[] opencards = { csc.opencard1, csc.opencard2, csc.opencard3, csc.opencard4 };
        // Gives -1 when this object is none of the four cards.
        return System.Array.IndexOf(opencards, gameObject);
    }

    private void OnMouseEnter()
    {
        if (ready_for_interaction && !flipped)
            csc.mouseOverOpeningCard(myindex(), true);
    }

    private void OnMouseExit()
    {
        // Sent whatever the state, so a highlight turned on before the flip or reset still gets
        // turned off.
        csc.mouseOverOpeningCard(myindex(), false);
    }

    private void OnMouseDown()
    {
        if (!ready_for_interaction || flipped)
            return;

        flipped = true;
        LeanTween.rotateLocal(gameObject, new Vector3(0f, 0f, transform.localEulerAngles.z), 0.3f).setEaseOutQuart();
        csc.clickOpeningCard(myindex());
    }
}
