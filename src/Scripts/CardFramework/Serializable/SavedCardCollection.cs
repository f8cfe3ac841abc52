/*
 * Serializable save data for one slot; the slot menu reads its counters, flags and card statuses.
 */
using System;

[Serializable]
public class SavedCardCollection
{
	public int currency_toots;

	public int currency_turds;

	/// <summary>
	/// The slot menu counts only the first 50 entries, treating positive values and -1 as owned.
	/// </summary>
	public int[] cardcollectionstatus = new int[100];

	public int tracks_played;

	public bool first_time_in_tracklist = true;

	public bool first_time_in_homescreen = true;

	public bool first_time_in_cards = true;

	/// <summary>
	/// Rows are keyed by the track reference in entry 0, and an empty or null name marks the first
	/// free row.
	/// </summary>
	public string[][] data_trackscores = new string[100][];

	public int[] demonask = new int[3];

	public int progression_demon_sets;

	public bool progression_demon_met;

	public int baboons_treble_tootsdonated;

	public int baboons_bass_turdsdonated;

	public bool baboons_latch_unlocked;

	public bool baboons_tootvessel_seen;

	public bool baboons_bass_tootvessel_seen;

	public int progression_bass_awakenings;

	public int progression_treble_awakenings;

	public bool progression_trombone_champ;

	public int loading_fact;

	public bool lore_dump_demon;

	public bool lore_dump_baboon_treble;

	public bool lore_dump_baboon_bass;
}
