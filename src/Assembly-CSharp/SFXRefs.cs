/*
 * Holds four AudioSource references set in the Unity inspector.
 */
using UnityEngine;

public class SFXRefs : MonoBehaviour
{
	public AudioSource ahorn5;

	public AudioSource slidedown;

	public AudioSource outofbreath;

	public AudioSource backfromfreeplay;
}
