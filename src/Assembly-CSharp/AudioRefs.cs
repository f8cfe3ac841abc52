using UnityEngine;

//the note sounds the gameplay plays, one per note line
public class AudioRefs : MonoBehaviour
{
	public AudioSource c1;

	public AudioSource d1;

	public AudioSource e1;

	public AudioSource f1;

	public AudioSource g1;

	public AudioSource a1;

	public AudioSource b1;

	public AudioSource c2;

	public AudioSource d2;

	public AudioSource e2;

	public AudioSource f2;

	public AudioSource g2;

	public AudioSource a2;

	public AudioSource b2;

	public AudioSource c3;
}
