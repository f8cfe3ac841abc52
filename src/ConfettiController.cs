/*
 * Unity component that exposes five public float fields and defines no methods of its own.
 */
using UnityEngine;

public class ConfettiController : MonoBehaviour
{
    public float xs;
    public float ys;
    public float rs;
    public float flips;
    public float sincounter;

    
}
