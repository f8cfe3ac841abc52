/*
 * Passes sort choices from the dropdown's buttons to the LevelSelectController on the GameObject
 * named LOADER, and shows the current sort mode when it starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class Songselect_Sort : MonoBehaviour
{
    private LevelSelectController ldrctrl;

    // Start is called before the first frame update
    void Start()
    {
        // Looks up the controller only once, in Start.
        GameObject whee = GameObject.Find("LOADER");
        ldrctrl = whee.GetComponent<LevelSelectController>();
        ldrctrl.sortlabel.text = "Sort: " + GlobalVariables.sortmode;
    }

    public void clickSortDefault()
    {
        ldrctrl.clickSortDefault();
    }
    public void clickSortDiff()
    {
        ldrctrl.clickSortDiff();
    }
    public void clickSortAlpha()
    {
        ldrctrl.clickSortAlpha();
    }
    public void clickSortLength()
    {
        ldrctrl.clickSortLength();
    }


    void Update()
    {
        
    }
}
