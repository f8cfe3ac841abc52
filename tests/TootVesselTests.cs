/*
 * Drives the Tootvessel room through scripted command strings run by a Game, then checks the
 * printed output and the save read back from slot 0. Each test writes a save and settings through
 * the save and game helpers before running anything. It then enters the room through room, which
 * reloads slot 0 and picks the treble or bass vessel by tootscene. rep, knocks and seq only repeat
 * and concatenate command groups into the one array that run takes.
 */
using System.Linq;
using Xunit;

public class TootVesselTests
{
    const string tsc = "call TootVesselSceneScript.";
    static readonly string cont = tsc + "click_btn_cont_diag";

    /// <summary>
    /// Loads slot 0 and its settings before setting tootscene, so the room opens on the save
    /// written by game; the commands in then run after the one-second wait.
    /// </summary>
    static string[] room(string tootscene, params string[] then) => new[] {
        "set SaverLoader.global_saveindex 0", "call SaverLoader.loadSavedGame", "call SaverLoader.tryToLoadSettings false",
        "set GlobalVariables.tootscene " + tootscene, "scene tootvessel", "wait 1" }.Concat(then).ToArray();

    /// <summary>
    /// Flattens n copies of the group in order, so rep(2, a, b) yields a, b, a, b.
    /// </summary>
    static string[] rep(int n, params string[] cmds) => Enumerable.Repeat(cmds, n).SelectMany(c => c).ToArray();
    static string[] knocks(int n) => rep(n, tsc + "clickHatch");
    static string[] seq(params string[][] parts) => parts.SelectMany(p => p).ToArray();

    /// <summary>
    /// Writes the save to slot 0 and the settings once, before the caller runs any command; the
    /// three flags map to the settings fields set here.
    /// </summary>
    static Game game(SavedCardCollection save, bool jumpscare = false, bool fewclicks = false, bool unlockhatches = false)
    {
        var g = new Game();
        g.write(0, save);
        g.write(new SavedSettings { jumpscare = jumpscare, acc_reducechestclicks = fewclicks, acc_unlockhatches = unlockhatches });
        return g;
    }

    /// <summary>
    /// S gives the first S track score entries the rank "S" at index 1; the treble and bass seen
    /// flags are always set together.
    /// </summary>
    static SavedCardCollection save(int toots = 0, int turds = 0, bool latch = true, bool seen = false, int S = 0)
    {
        var s = Game.newSave();
        s.currency_toots = toots;
        s.currency_turds = turds;
        s.baboons_latch_unlocked = latch;
        s.baboons_tootvessel_seen = s.baboons_bass_tootvessel_seen = seen;
        for (int i = 0; i < S; i++) s.data_trackscores[i][1] = "S";
        return s;
    }

    [Fact]
    public void treble_room_from_home_shows_the_toots_and_reads_the_vessel_fill()
    {
        var s = save(toots: 3000);
        // 2600 donated is above the 2,500 maximum the room reports, so this starts with an
        // overfull vessel.
        s.baboons_treble_tootsdonated = 2600;
        s.progression_treble_awakenings = 2;
        using var g = game(s);
        // Entering through home's btnclick5 rather than room covers the normal way in, and Escape
        // is expected to lead back to home.
        var output = g.run("set SaverLoader.global_saveindex 0", "call SaverLoader.loadSavedGame", "scene home", "wait 1",
            "call HomeController.btnclick5", "wait 2", "show", "key Escape", "wait 4");
        Assert.Contains("scene: tootvessel\ntreb awakenings: 2", output);
        Assert.Contains("toottext: 3,000 toots", output);
        Assert.Contains("txt_maxtoots: 2,500", output);
        Assert.Contains("scene: home", output.Substring(output.IndexOf("scene: tootvessel")));
        Assert.Equal(2499, g.save(0).baboons_treble_tootsdonated); // a full vessel is kept one toot short
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void four_S_ranks_open_the_five_latches_in_order_and_the_fifth_unlocks_the_hatch()
    {
        using var g = game(save(latch: false, S: 4));
        // Latch 4 is clicked first, out of order; the contiguous expected text shows it logs
        // nothing, while latches 0 to 4 clicked in order each log "n, 4".
        var output = g.run(room("treble", tsc + "clickHatch", "wait 1.2",
            "call LatchController.clickLatch4", "call LatchController.clickLatch0", "call LatchController.clickLatch1",
            "call LatchController.clickLatch2", "call LatchController.clickLatch3", "call LatchController.clickLatch4",
            "wait 2", "key Escape", "wait 4"));
        Assert.Contains("Player has 4 S's\n1, 4\n2, 4\n3, 4\n4, 4\n5, 4\n", output);
        Assert.True(g.save(0).baboons_latch_unlocked);
    }

    [Fact]
    public void latches_past_the_players_count_are_refused_and_unlockhatches_counts_tracks_played()
    {
        var s = save(latch: false, S: 4);
        s.tracks_played = 9;
        // With unlockhatches on, the count comes from tracks_played: nine tracks give 2 despite
        // the four S ranks in the save.
        using var g = game(s, unlockhatches: true);
        // Latches 0 and 1 log, but latch 2 is past the count of 2, so no "3, 2" line appears and
        // the unlocked flag stays false.
        var output = g.run(room("treble", tsc + "clickHatch", "wait 1.2",
            "call LatchController.clickLatch0", "call LatchController.clickLatch1", "call LatchController.clickLatch2",
            "call LatchController.clickLatch4", "call LatchController.hideLatchCanvas", "wait 1", "key Escape", "wait 4"));
        Assert.Contains("9 tracks played\nPlayer has 2 S's\n1, 2\n2, 2\n", output);
        Assert.DoesNotContain("3, 2", output);
        Assert.False(g.save(0).baboons_latch_unlocked);
    }

    [Fact]
    public void knocking_brings_up_the_baboon_whose_first_meeting_unlocks_tootmaster_and_talks()
    {
        using var g = game(save());
        // An unseen baboon comes up after four knocks; each show reprints the current dialogue, so
        // lines are deduplicated before their order is compared.
        var output = g.run(seq(room("treble"), knocks(4), new[] { "wait 3", "show", cont, "wait 3", "show", cont, "wait 2", "show",
            tsc + "clickPopUpNo", "wait 3", "show" }));
        Assert.Contains("steam: achievement TOOTMASTER", output);
        var lines = output.Split('\n').Where(l => l.StartsWith("diagsub:") || l.StartsWith("btn")).Distinct().ToArray();
        Assert.Equal(new[] { "diagsub: Hark! ", "diagsub: Are'st thou the one who hath been a-knocking on my little hatch? ",
            "btn1txt: Yes!", "btn2txt: Not me!", "diagsub: Harth! Thine answers are false, methinks't! " }, lines);
        Assert.DoesNotContain("Exception", output);

        // The same game runs again for the bass room; room reloads slot 0 first, and four knocks
        // there grant BASSMASTER.
        var bass = g.run(seq(room("bass"), knocks(4), new[] { "wait 3" }));
        Assert.Contains("steam: achievement BASSMASTER", bass);
    }

    [Fact]
    public void the_baboon_needs_fewer_knocks_once_seen_and_many_with_jumpscares()
    {
        using var seen = game(save(seen: true));
        // With both seen flags set, three knocks reach the vessel's instruction line, and the
        // first-meeting achievement is not granted.
        var output = seen.run(seq(room("treble"), knocks(3), new[] { "wait 5", "show" }));
        Assert.Contains("diagsub: ''Fill the Vessel with Toots, so that the Treble Clef may awaken!''", output);
        Assert.DoesNotContain("TOOTMASTER", output);

        using var scary = game(save(), jumpscare: true);
        // With jumpscares on, even thirteen knocks on an unseen baboon do not grant TOOTMASTER
        // within the five-second wait.
        Assert.DoesNotContain("TOOTMASTER", scary.run(seq(room("treble"), knocks(13), new[] { "wait 5" })));
    }

    [Fact]
    public void holding_the_vessel_donates_fifty_a_tick_until_released_or_out_of_toots()
    {
        using var g = game(save(toots: 220, seen: true));
        // The six-second wait lets the baboon appear before the vessel is held. The 0.1-second
        // hold gives two ticks, so 220 - 100 = 120. The one-second hold then takes 50, 50 and the
        // last 20, leaving 0 toots and 220 donated.
        var output = g.run(seq(room("treble"), knocks(3), new[] { "wait 6",
            tsc + "tootBtnDown", "wait 0.1", tsc + "tootBtnUp", "wait 1", "show",
            tsc + "tootBtnDown", "wait 1", tsc + "tootBtnUp", "show", "key Escape", "wait 4" }));
        Assert.Contains("toottext: 120 toots", output);
        Assert.Contains("toottext: 0 toots", output);
        Assert.Equal(new[] { "DONATING 50", "DONATING 50", "DONATING 50", "DONATING 50", "DONATING 20" },
            output.Split('\n').Where(l => l.StartsWith("DONATING")));
        var s = g.save(0);
        Assert.Equal(0, s.currency_toots);
        Assert.Equal(220, s.baboons_treble_tootsdonated);
    }

    [Fact]
    public void filling_the_tootvessel_awakens_it_and_the_chest_adds_an_awakening()
    {
        var s = save(toots: 3000, seen: true);
        s.baboons_treble_tootsdonated = 2450;
        s.progression_treble_awakenings = 1;
        // A 0.2-second hold on top of 2450 donated awakens the vessel, and fewclicks lets ten
        // chest clicks open the chest.
        using var g = game(s, fewclicks: true);
        var output = g.run(seq(room("treble"), knocks(3), new[] { "wait 6",
            tsc + "tootBtnDown", "wait 0.2", tsc + "tootBtnUp", "key Escape", "wait 4", "show", cont, "wait 8" },
            rep(10, "call ChestOpening.clickChest"), new[] { "wait 9", "call ChestOpening.clickOK", "wait 3", "show" }));
        // The awakening and chest take over after Escape, so home is never reached and the second
        // awakening is recorded.
        Assert.DoesNotContain("scene: home", output);
        Assert.Contains("diagsub: The Tootvessel Awakens!", output);
        var after = g.save(0);
        Assert.Equal(2, after.progression_treble_awakenings);
        Assert.True(after.lore_dump_baboon_treble);
        Assert.Contains("steam: achievement SOUND_ONE", output);
        Assert.Contains("itemnametxt: ''Sound Set: Muted''", output);
        Assert.Contains("diagsub: Ah yes! Well done, Tromboner... a second chest...", output);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void the_turdvessel_takes_five_turds_a_tick_and_its_room_leaves_to_cards()
    {
        var s = save(turds: 10, seen: true);
        // 740 donated plus two ticks of 5 from ten turds awakens the turdvessel; without fewclicks
        // the chest is given 99 clicks.
        s.baboons_bass_turdsdonated = 740;
        s.progression_bass_awakenings = 1;
        // Treble awakenings are set to 3 alongside the bass awakening this run adds, and SOUND_ALL
        // is expected from that state.
        s.progression_treble_awakenings = 3;
        using var g = game(s);
        var output = g.run(seq(room("bass"), knocks(3), new[] { "wait 6",
            tsc + "tootBtnDown", "wait 0.2", tsc + "tootBtnUp", "wait 4", "show", cont, "wait 8" },
            rep(99, "call ChestOpening.clickChest"), new[] { "wait 9", "call ChestOpening.clickOK", "wait 3", "show",
            tsc + "returnToHome", "wait 4" }));
        Assert.Equal(new[] { "DONATING 5", "DONATING 5" }, output.Split('\n').Where(l => l.StartsWith("DONATING")));
        Assert.Contains("diagsub: The Turdvessel Awakens!", output);
        Assert.Contains("itemnametxt: ''Sound Set: Gassy''", output);
        Assert.Contains("steam: achievement SOUND_ALL", output);
        Assert.Contains("diagsub: Well done, lad...", output);
        Assert.Contains("scene: cards", output);
        var after = g.save(0);
        Assert.Equal(2, after.progression_bass_awakenings);
        Assert.True(after.lore_dump_baboon_bass);
        Assert.Equal(0, after.currency_turds);
        // After the awakening, the donated turd count reads back as 0 rather than the 750 total
        // given.
        Assert.Equal(0, after.baboons_bass_turdsdonated);
    }
}
