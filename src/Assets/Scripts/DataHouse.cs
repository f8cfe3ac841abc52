/*
 * Holds one track's display text, genre, numeric difficulty, tempo and length, plus its index and
 * reference string.
 */
using UnityEngine;

public class SingleTrackData
{
    public string trackname_long;
    public string trackname_short;
    public string year;
    public string artist;
    public string desc;
    public string genre;
    public int difficulty;
    public int tempo;
    public int length;
    public int trackindex;
    public string trackref;
}
