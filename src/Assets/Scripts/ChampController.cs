/*
 * Attaches an empty component whose Start and Update do nothing.
 */
using UnityEngine;



public class ChampController : MonoBehaviour {
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
