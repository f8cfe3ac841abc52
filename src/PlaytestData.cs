/// <summary>
/// Reduced song catalogue used in playtest mode: seven keys with seven matching title rows.
/// loadLevelData deserializes this type instead of SongData when GlobalVariables.playtest_mode is
/// set.
/// </summary>
[System.Serializable]

public class SongDataPlaytest
{
    /// <summary>
    /// Every key here also appears in the full list, so score rows keyed from either list use the
    /// same tags. Rows stop at difficulty, seven strings each, so the tempo and length columns at
    /// indices 7 and 8 do not exist in this mode.
    /// </summary>
    public string[] data_trackrefs = { "warmup", "ballgame", "mare", "blowfly", "alsosprach", "skiptomylou", "einefinal" };
    //titlelong, titleshort, year, artist, genre, songdesc, difficulty (from 1-10)
    public string[][] data_tracktitles = new string[][]
    {
    new string[] { "Warm-Up", "Warm-Up","n/a","n/a", "Warm-Up", "Warm up your trombone with this simple warm-up. Perfect for first-timers!","1"},
        new string[] { "Take Me Out To The Ball Game", "Ball Game", "1908", "Norworth & Von Tilzer", "Singalong", "This has become the theme song of North American baseball, although neither of the song's authors had attended a game at the time of its writing.","3"},
        new string[] { "Old Gray Mare", "Old Gray Mare", "1887", "Thomas F. McNulty ", "Folk", "Written by the seven-time Mayor of Baltimore, Maryland, some believe this song is about the horse Lady Suffolk.","4"},
        new string[] { "Trombone Skyze", "Trombone Skyze", "2021", "Brass Foundry", "House", "This electronic track is an attempt to capture what it feels like to play the trombone.","4"},
        new string[] { "Also Sprach Zarathustra", "Zarathustra", "1896", "Richard Strauss", "Tone Poem", "The first part of this piece, titled ''Sunrise,'' became famous after being used in the film 2001: A Space Odyssey.","1"},
        new string[] { "Skip To My Lou", "Skip To My Lou", "1840s", "Unknown", "Squaredance", "Possibly derived from a Creole folk song, this dance was popular during Abraham Lincoln's youth in southern Indiana.","5"},
        new string[] { "Eine Kleine (CHAMP MIX)", "Eine (CHAMP MIX)", "1787", "Wolfgang Amadeus Mozart", "Remix", "The Trombone Champ played this so badly, while reeking of hot dogs so horrendously, that Music as we know it was destroyed and reborn.","10"}
    };
}
