/*
 * Replaces the system cursor with the assigned texture at startup, with its click point offset (2,
 * 2).
 */
using UnityEngine;

public class CustomCursor : MonoBehaviour {

    public Texture2D cursorTexture;
    public CursorMode cursorMode;
    private Vector2 hotSpot = new Vector2(2f, 2f);

    

    // Use this for initialization
    void Start () {
        Cursor.SetCursor(cursorTexture, hotSpot, cursorMode);
    }
}
