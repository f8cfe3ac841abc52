/// <summary>
/// Serializable catalogue of the full song list. data_trackrefs holds short keys, and
/// data_tracktitles holds one row of display strings per key at the same index. loadLevelData
/// deserializes this type from songdata.tchamp and copies both arrays into GlobalVariables when
/// playtest mode is off. BinaryFormatter does not run field initializers when deserializing, so the
/// values written here only take effect on instances built with new; a loaded game sees whatever
/// the file holds.
/// </summary>
[System.Serializable]
public class SongData
{
    /// <summary>
    /// Thirty keys in the same order as the thirty title rows, so data_trackrefs[3] and
    /// data_tracktitles[3] describe the same song, and reordering one array without the other
    /// mismatches them. genBlankScores copies these keys into column 0 of the first thirty score
    /// rows, and score lookups match by key, so renaming a key leaves saved rows under the old name
    /// unmatched. Each title row has nine strings; difficulty, tempo and length are text that
    /// readers must parse, and the year column also holds values such as n/a and 1840s.
    /// </summary>
    public string[] data_trackrefs = { "warmup", "ballgame", "mare", "eine", "birthday", "blowfly", "sugarplum",
        "baboons", "alsosprach", "tundra", "entertainer", "skiptomylou", "anthem",
        "killbots", "gladiators", "havanagila","williamtell","bluedanube","areuready","starsandstripes",
        "skabone","beethovensfifth","godsave","rosamunde","ode","ocanada",
        "merengue","auld","jarabe","einefinal"};
    //titlelong, titleshort, year, artist, genre, songdesc, difficulty (from 1-10), tempo, length in seconds
    public string[][] data_tracktitles = new string[][]
    {
        new string[] { "Warm-Up", "Warm-Up","n/a","n/a", "Warm-Up", "Warm up your trombone with this simple warm-up. Perfect for first-timers!","1", "72","100"},
        new string[] { "Take Me Out To The Ball Game", "Ball Game", "1908", "Norworth & Von Tilzer", "Singalong", "This has become the theme song of North American baseball, although neither of the song's authors had attended a game at the time of its writing.","3", "86","60"},
        new string[] { "Old Gray Mare", "Old Gray Mare", "1887", "Thomas F. McNulty ", "Folk", "Written by the seven-time Mayor of Baltimore, Maryland, some believe this song is about the horse ''Lady Suffolk.''","5", "77","162"},
        new string[] { "Eine Kleine Nachtmuzik (Trap Mix)", "Eine Kleine", "1787", "Wolfgang Amadeus Mozart", "Serenade", "This serenade was written for strings, but we've added trombone and ''trap drums.'' Mozart would have approved.","5", "115","140"},
        new string[] { "Happy Birthday to You (Ska Mix)", "Happy Birthday", "1893", "Patty & Mildred Hill", "Traditional", "The most recognized song in the English language. We've all sung this one before... but now you can play it on the trombone!","5", "84","185"},
        new string[] { "Trombone Skyze", "Trombone Skyze", "2021", "Brass Foundry", "House", "This electronic track is an attempt to capture what it feels like to play the trombone.","4", "144","130"},
        new string[] { "Dance of the Sugar Plum Fairy", "Sugar Plum Fairy", "1892", "Pyotr Ilyich Tchaikovsky", "Ballet", "This piece, from the second act of The Nutcracker ballet, is instantly recognizable and has earned enormous popularity.","5", "98","120"},
        new string[] { "Baboons!", "Baboons!", "2021", "Brass Foundry", "Baboonstep", "Baboons! Baboons! Baboons! Baboons! Baboons! Baboons! Baboons! Baboons! Baboons! Baboons! Baboons! Baboons! Baboons! Baboons! Baboons! Baboons! Baboons!","6", "96","130"},
        new string[] { "Also Sprach Zarathustra", "Zarathustra", "1896", "Richard Strauss", "Tone Poem", "The first part of this piece, titled ''Sunrise,'' became famous after being used in the film 2001: A Space Odyssey.","1", "86","50"},
        new string[] { "Long-Tail Limbo", "Long-Tail Limbo", "2020", "Max Tundra", "Electronic", "An original electronic piece written by the legendary maximalist MAX TUNDRA.","5", "89","155"},
        new string[] { "The Entertainer", "Entertainer", "1902", "Scott Joplin", "Piano Rag", "This piece, performed solo or sold as rolls for automated player pianos, sounds much better with the addition of a trombone.","7", "77","140"},
        new string[] { "Skip To My Lou", "Skip To My Lou", "1840s", "Unknown", "Squaredance", "Possibly derived from a Creole folk song, this dance was popular during Abraham Lincoln's youth in southern Indiana.","5", "73","140"},
        new string[] { "The Star-Spangled Banner", "Star-Spangled", "1773", "Smith & Key", "Anthem", "Later given new lyrics and adopted as the National Anthem of the United States, this song was originally written in 1780 for the London's Anacreontic Society.","5", "72","90"},
        new string[] { "Martian Killbots!!!", "Martian Killbots", "2008", "Brass Foundry", "Rock", "Martians attack in this remaster of a track from an old Brass Foundry album, titled ''Choose Your Own Adventure!''","4", "120","112"},
        new string[] { "Entry of the Gladiators", "Gladiators", "1897", "Julius Fucik", "March", "Named because of Fucik's personal interest in the Roman Empire, this has become one of the most widely-known pieces of circus music.","8", "83","115"},
        new string[] { "Hava Nagila", "Hava Nagila", "1800", "Abraham Zevi Idelsohn", "Folk", "One of the first modern folk songs in the Hebrew language, this has become a staple at Jewish weddings and bar/bat mitzvah celebrations.","5", "123","150"},
        new string[] { "William Tell Overture", "William Tell", "1829", "Gioachino Rossini", "Overture", "Originally the overture for an opera, this piece has been widely used, and widely parodied, over time.","8", "112","145"},
        new string[] { "The Blue Danube Waltz", "Blue Danube", "1866", "Johann Strauss II", "Waltz", "Originally considered only a mild success, this Austrian waltz has become of the most popular pieces of music in the classical repertoire.","5", "138","62"},
        new string[] { "Are U Ready 4 Thiz?", "Are U Ready", "2022", "Brass Foundry", "Doomcore", "An extremely dark, edgy, and cool electronic track. Are U Ready... to take on these clutch beats?","7", "112","150"},
        new string[] { "Stars and Stripes Forever", "Stars & Stripes", "1896", "John Philip Sousa", "March", "After a 1987 act of the U.S. Congress, this became the official National March of the United States of America.","8", "154","126"},
        new string[] { "SkaBIRD", "SkaBIRD", "2020", "Brass Foundry", "Ska", "A ska song, because everyone online seemed to want one. Are you happy now? Please leave me alone.","6", "167","165"},
        new string[] { "Beethoven's Fifth Symphony", "Beethoven's Fifth", "1808", "Ludwig Von Beethoven", "Symphony", "One of the most famous classical pieces of all time. Beethoven really killed it with this one.","7", "101","84"},
        new string[] { "God Save the King", "God Save the King", "1744", "Unknown", "Anthem", "The royal anthem in most Commonwealth realms and their territories, this is also known as ''Our Country Tis Of Thee'' in the United States.","2", "67","80"},
        new string[] { "Rosamunde (Beer Barrel Polka)", "Rosamunde", "1927", "Jaromir Vejvoda", "Polka", "This polka, originally written by a Czech musician, swept the world in popularity throughout World War II.","6", "101","128"},
        new string[] { "Ode to Joy", "Ode to Joy", "1824", "Beethoven", "Symphony", "Loosely based on a ode by Friedrich Schiller, this heavenly piece was adopted as the ''Anthem of Europe'' in 1972.","2", "103","120"},
        new string[] { "O Canada", "O Canada", "1880", "Calixa Lavallée", "Anthem", "Originally commissioned for the Saint-Jean-Baptiste Day banquet in 1880, this didn't become the de facto anthem until 1939.","3", "68","105"},
        new string[] { "Trombone Fuerte", "Trombone Fuerte", "2021", "Brass Foundry", "Merengue", "Our sad attempt at composing a merengue song, a fast paced Latin American dance originating in the Dominican Republic.","9", "85","165"},
        new string[] { "Auld Lang Syne (CHAMP MIX)", "Auld Lang Syne", "1788", "Robert Burns", "Folk Song", "Classic folk song commonly sung on New Years, with lyrics from a Scottish poem and music based on a traditional Scots folk melody.","7", "124","145"},
        new string[] { "Jarabe Tapatío (Mexican Hat Dance)", "Jarabe Tapatío", "1800s", "Jesús González Rubio", "Dance", "Commonly performed by mariachi bands, this is the national dance of Mexico. The dance represents a courtship ritual and absolutely slaps.","9", "81","130"},
        new string[] { "Eine Kleine (CHAMP MIX)", "Eine (CHAMP MIX)", "1787", "Wolfgang Amadeus Mozart", "Remix", "The Trombone Champ played this so badly, while reeking of hot dogs so horrendously, that Music as we know it was destroyed and reborn.","10", "101","190"},
    };
}
