/*
 * Serializable player settings, defaulting to 1920×1080, full volume and sensitivity, jumpscare
 * on, smoothing 50 and a 512 buffer.
 */
using System;

[Serializable]
public class SavedSettings
{
	public int pref_player;

	public int pref_trombone;

	public int pref_sfx;

	public int fullscreenmode;

	public bool vsync;

	public int baboonqty;

	public int baboonpref;

	public int mousecontrolmode;

	public int latencyadjust;

	/// <summary>
	/// When true, RainbowEffect's start methods show no strips.
	/// </summary>
	public bool acc_reduceflashing;

	public bool acc_reducechestclicks;

	public bool acc_disablesongbgs;

	public bool acc_unlockhatches;

	public int mouse_movementmode;

	public bool calibrationscreen;

	public int res_w = 1920;

	public int res_h = 1080;

	public float maxvolume = 1f;

	public float sensitivity = 1f;

	public bool jumpscare = true;

	public float mouse_smoothing = 50f;

	public int aud_buffersize = 512;
}
