/*
 * Serializable chart data for a level: float-array lists for notes, backgrounds and lyric
 * positions, plus lyric text and timing, with defaults of tempo 60, time signature 2 and spacing
 * 120.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SavedLevel
{
	public List<float[]> savedleveldata = new List<float[]>();

	public List<float[]> bgdata = new List<float[]>();

	public int savednotespacing = 120;

	public List<float[]> lyricspos = new List<float[]>();

	public List<string> lyricstxt = new List<string>();

	public float endpoint;

	public float tempo = 60f;

	public int timesig = 2;

	public float[] note_color_start = new float[3];

	public float[] note_color_end = new float[3];
}
