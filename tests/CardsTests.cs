/*
 * Runs the cards scene end to end through the player and checks what it prints and what it saves.
 * Each test builds a save with `save` and hands it to `cards`. `cards` writes the save to slot 0,
 * selects and loads that slot, enters the scene and plays the test's commands. It then returns the
 * output from the scene load onward, and the test reads the save back with `g.save(0)`. Tests that
 * need to tell stages apart insert "mark", which the player answers with "unknown command: mark",
 * and split the output on that text.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class CardsTests
{
    // a save (slot 0) with these toots, turds and card counts ("card=count"), already past the welcome
    static SavedCardCollection save(int toots, int turds, params string[] cards)
    {
        var s = Game.newSave();
        s.first_time_in_cards = false;
        s.currency_toots = toots;
        s.currency_turds = turds;
        foreach (var c in cards)
        {
            var p = c.Split('=');
            if (p[0] == "all") Array.Fill(s.cardcollectionstatus, int.Parse(p[1]), 0, 50);
            else s.cardcollectionstatus[int.Parse(p[0])] = int.Parse(p[1]);
        }
        return s;
    }

    /// <summary>
    /// Cards 0 to 11 at one copy each, so twelve distinct cards, which is enough for the candle to
    /// show; the first test shows that eleven hide it.
    /// </summary>
    static readonly string[] twelve = Enumerable.Range(0, 12).Select(i => i + "=1").ToArray();

    // loads slot 0, enters the cards scene and plays the commands
    static string cards(Game g, SavedCardCollection s, params string[] commands)
    {
        // Every command list starts by selecting slot 0 and loading it, so the scene reads the
        // save just written rather than one left by an earlier run of the same game.
        g.write(0, s);
        var output = g.run(new[] { "set SaverLoader.global_saveindex 0", "call SaverLoader.loadSavedGame", "scene cards", "wait 1" }.Concat(commands).ToArray());
        Assert.DoesNotContain("Exception", output);
        // If "scene: cards" never appears, `IndexOf` gives -1 and `Substring` throws, which fails
        // the test.
        return output.Substring(output.IndexOf("scene: cards"));
    }

    static string[] times(int n, string command) => Enumerable.Repeat(command, n).ToArray();
    /// <summary>
    /// Flattens single commands and command arrays in the order given; any other kind of part fails
    /// the string cast.
    /// </summary>
    static string[] all(params object[] parts) => parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();
    // the demon dialogue's buttons, in order ("1" or "2" each)
    static string[] btns(string seq) => seq.SelectMany(b => new[] { "call DemonDialogue.clickbtn" + b, "wait 1" }).ToArray();
    // the candle lights after a few clicks (set low here so that the four clicks summon exactly once)
    static readonly string[] summon = all("set CardSceneController.num_demon_summon 3", times(4, "call CardSceneController.clickSummonDemon"), "wait 3");
    /// <summary>
    /// The fifth sack click is the one that deals, as the sack-opening test shows. All four cards
    /// are then flipped and continue returns to the grid.
    /// </summary>
    static readonly string[] openSack = all("wait 3", times(5, "call CardSceneController.clickTheSack"), "wait 1",
        "click CardOpeningScript#0", "click CardOpeningScript#1", "click CardOpeningScript#2", "click CardOpeningScript#3",
        "wait 0.5", "call CardSceneController.clickedContinue", "wait 1");

    [Fact]
    public void enter_shows_the_grid_currencies_candle_and_the_first_visit_welcome()
    {
        using var g = new Game();
        var s = save(1234, 56, twelve);
        s.cardcollectionstatus[7] = 3;
        s.first_time_in_cards = true;
        var output = cards(g, s, "show", "call CardSceneController.clickConfirmationOK", "click GridCardScript#49", "show");
        Assert.Contains("SHOWING candle button", output);
        // 1,234 toots buy 2 sacks at 499 each (998), leaving 236, too few for a third.
        Assert.Contains("tootcounter: 1,234 Toots\nturdcounter: 56 Turds\nnum_sacks_afford: (You can afford 2 sacks)", output);
        Assert.Contains("confirmwarningtext: Welcome to your collection!", output);
        Assert.Contains("mynum: 3", output);
        Assert.Contains("popupbtncounter: You do not own this card.", output);
        // Dismissing the welcome is saved to slot 0, so it does not show again.
        Assert.False(g.save(0).first_time_in_cards);

        // Cards 1 to 11 only: eleven distinct, one short of the twelve the candle needs, and no
        // toots.
        output = cards(g, save(0, 0, twelve.Skip(1).ToArray()), "show");
        Assert.Contains("Player has 11 cards (<12). Hiding candle button.", output);
        Assert.Contains("(You can't afford any sacks!)", output);
        Assert.DoesNotContain("Welcome", output);
    }

    [Fact]
    public void look_at_a_card_zooms_it_and_close_or_escape_closes_it()
    {
        using var g = new Game();
        // Card 0 has one copy, card 1 has two, card 2 has none and card 5 is at -1, which covers
        // all four popup texts asserted below.
        var output = cards(g, save(0, 0, "0=1", "1=2", "5=-1"),
            "click GridCardScript#1", "show", "call CardSceneController.clickCloseButton",
            "click GridCardScript#0", "show", "key Escape",
            "click GridCardScript#2", "show", "key Escape",
            "click GridCardScript#5", "show", "key Escape", "wait 1.5");
        Assert.Contains("popupbtncounter: You own 2 copies of this card.", output);
        Assert.Contains("popupbtncounter: You own 1 copy of this card.", output);
        Assert.Contains("popupbtncounter: You do not own this card.", output);
        Assert.Contains("popupbtncounter: You used to own this card.", output);
        Assert.DoesNotContain("scene: home", output); // Escape on a zoomed card only closes it
    }

    [Fact]
    public void buy_one_sack_is_refused_under_499_toots_and_confirmed_above()
    {
        using var g = new Game();
        // 498 is one toot short of a 499-toot sack. 997 buys one and leaves 498.
        var output = cards(g, save(498, 0), "call CardSceneController.buyPack", "show", "call CardSceneController.clickConfirmationOK", "wait 3");
        Assert.Contains("You don't have enough toots to buy a sack.", output);
        Assert.DoesNotContain("CARD_SACK", output);

        output = cards(g, save(997, 0), all("call CardSceneController.buyPack", "show", "call CardSceneController.clickConfirmationOK", openSack));
        Assert.Contains("Are you sure you want to spend 499 toots to purchase a sack of cards?", output);
        Assert.Contains("steam: achievement CARD_SACK", output);
        Assert.Equal(498, g.save(0).currency_toots);
        Assert.Equal(4, g.save(0).cardcollectionstatus.Sum());
    }

    [Fact]
    public void buy_several_sacks_up_to_ten_in_the_multi_buy_panel()
    {
        using var g = new Game();
        // 6000 toots would buy 12 sacks (12 × 499 = 5988), but the panel only counts to ten. Two
        // sacks are bought and each `openSack` deals four cards, eight in all.
        var output = cards(g, save(6000, 0), all("call CardSceneController.buyPack",
            "call CardSceneController.clickMultiPurchaseMinus", "show",
            "call CardSceneController.clickMultiPurchasePlus", "call CardSceneController.clickMultiPurchasePlus", "show",
            "call CardSceneController.clickMultiPurchaseOK", openSack, openSack));
        Assert.Contains("You can afford 12 packs.", output);
        Assert.Contains("multipurchase_text: 10\n", output); // minus from one wraps to the most, ten
        Assert.Contains("multipurchase_text: 2\n", output); // plus from ten wraps to one, then two
        Assert.Equal(8, Regex.Matches(output, "Player got card").Count);
        Assert.Equal(6000 - 2 * 499, g.save(0).currency_toots);
        Assert.Equal(8, g.save(0).cardcollectionstatus.Sum());
    }

    [Fact]
    public void open_a_sack_deals_four_distinct_cards_each_revealed_once()
    {
        using var g = new Game();
        // Exactly 499 toots, so one sack and nothing left. The marks split the output into four
        // parts: the first four sack clicks; the fifth click and a flip tried too early; three
        // flips, with card 0 clicked twice; and the last flip, continue and Escape.
        var output = cards(g, save(499, 0), all("call CardSceneController.buyPack", "call CardSceneController.clickConfirmationOK", "wait 3",
            times(4, "call CardSceneController.clickTheSack"), "mark",
            "call CardSceneController.clickTheSack", "wait 0.6", "click CardOpeningScript#1", "mark", "wait 1",
            "click CardOpeningScript#0", "click CardOpeningScript#0", "click CardOpeningScript#1", "click CardOpeningScript#2",
            "call CardSceneController.clickedContinue", "mark", "click CardOpeningScript#3",
            "wait 0.5", "call CardSceneController.clickedContinue", "wait 1", "key Escape", "wait 1.5"));
        var parts = output.Split("unknown command: mark");
        Assert.DoesNotContain("Player got card", parts[0]);
        // The message numbers cards from 1, so one is taken off to index the collection.
        var got = Regex.Matches(parts[1], @"Player got card #(\d+) from sack!").Select(m => int.Parse(m.Groups[1].Value) - 1).ToArray();
        Assert.Equal(4, got.Distinct().Count());
        Assert.DoesNotContain("flipped", parts[1]); // not ready while the deal goes on
        Assert.Contains("3 flipped", parts[2]);
        Assert.DoesNotContain("4 flipped", parts[2]); // a flipped card counts once
        Assert.Contains("4 flipped", parts[3]);
        var status = g.save(0).cardcollectionstatus;
        Assert.All(got, c => Assert.Equal(1, status[c]));
        Assert.Equal(4, status.Sum());
        Assert.Equal(0, g.save(0).currency_toots);
        Assert.DoesNotContain("CARD_CHAMP", output);
        Assert.Contains("scene: home", parts[3]); // back on the grid, where Escape leaves
    }

    [Fact]
    public void turd_one_copy_refused_when_not_owned_and_mozzie_gone_unlocks_turd_mozart()
    {
        using var g = new Game();
        // Card 2 has no copy, so turding is refused. Card 46 has one, so the game warns first,
        // then leaves it at -1 and adds 100 to 199 turds to the ten held, hence 110 to 209.
        var output = cards(g, save(0, 10, "46=1"),
            "click GridCardScript#2", "call CardSceneController.clickTurdButton", "show", "call CardSceneController.clickConfirmationOK", "key Escape",
            "click GridCardScript#46", "call CardSceneController.clickTurdButton", "show", "call CardSceneController.clickConfirmationOK", "wait 4", "show");
        Assert.Contains("Buddy! You don't own this card,", output);
        Assert.Contains("You only have one copy of this card!", output);
        Assert.Contains("steam: achievement TURD_MOZART", output);
        Assert.Contains("popupbtncounter: You used to own this card.", output);
        var s = g.save(0);
        Assert.Equal(-1, s.cardcollectionstatus[46]);
        Assert.Equal(0, s.cardcollectionstatus[2]);
        Assert.InRange(s.currency_turds, 110, 209);
    }

    [Fact]
    public void turd_duplicates_just_one_or_all_of_them_with_the_large_card_button()
    {
        using var g = new Game();
        // The added `GenericBtnScript` with whichbtn 1 acts as the zoomed card's turd button. Card
        // 1 starts with four copies: "Just one" turds one (4 to 3). Then Cancel, the second choice
        // "All duplicates", turds the other two extras and keeps one.
        var output = cards(g, save(0, 0, "1=4"), "add GenericBtnScript", "set GenericBtnScript.whichbtn 1",
            "click GridCardScript#1", "click GenericBtnScript", "show", "call CardSceneController.clickConfirmationOK", "wait 4",
            "click GenericBtnScript", "call CardSceneController.clickConfirmationCancel", "wait 4", "show");
        Assert.Contains("confirmationbuttons0: Just one\nconfirmationbuttons1: All duplicates", output);
        var turded = Regex.Matches(output, @"turding (\d+) cards for (\d+) turds\.").Select(m => (n: int.Parse(m.Groups[1].Value), t: int.Parse(m.Groups[2].Value))).ToArray();
        Assert.Equal(new[] { 1, 2 }, turded.Select(x => x.n));
        // Each turding pays the same whole amount per card, between 100 and 199.
        Assert.All(turded, x => { Assert.Equal(0, x.t % x.n); Assert.InRange(x.t / x.n, 100, 199); });
        Assert.Contains("popupbtncounter: You own 1 copy of this card.", output);
        Assert.Equal(1, g.save(0).cardcollectionstatus[1]);
        Assert.Equal(turded.Sum(x => x.t), g.save(0).currency_turds);
    }

    [Fact]
    public void build_a_card_for_399_turds_and_the_fiftieth_unlocks_card_champ()
    {
        using var g = new Game();
        // 798 turds pay for exactly two 399-turd builds. Building card 49 (from 0) and card 48
        // (from -1) makes all fifty owned, and the third build finds 0 turds.
        var output = cards(g, save(0, 798, "all=1", "48=-1", "49=0"),
            "click GridCardScript#49", "call CardSceneController.clickBuyCard", "show", "call CardSceneController.clickConfirmationOK", "wait 7", "key Escape",
            "click GridCardScript#48", "call CardSceneController.clickBuyCard", "call CardSceneController.clickConfirmationOK", "wait 7",
            "call CardSceneController.clickBuyCard", "show");
        Assert.Contains("Are you sure you want to spend 399 turds\\nto build this card?", output);
        Assert.Contains("steam: achievement CARD_CHAMP", output);
        Assert.Contains("skipped 0 state", output); // a card used to own comes back as one copy
        Assert.Contains("Sadly, you don't have enough turds.", output);
        var s = g.save(0);
        Assert.Equal(0, s.currency_turds);
        Assert.Equal(1, s.cardcollectionstatus[48]);
        Assert.Equal(1, s.cardcollectionstatus[49]);
    }

    [Fact]
    public void the_demon_first_meeting_and_giving_the_three_asked_cards()
    {
        using var g = new Game();
        var s = save(0, 0, twelve);
        s.cardcollectionstatus[1] = 2;
        // Card 1 has two copies. Once the demon's ask for cards 0, 1 and 2 is met, cards 0 and 2
        // drop to -1 and card 1 keeps one.
        var output = cards(g, s, all(summon, btns("22211122212"), "wait 3", "show", btns("112")));
        Assert.Contains("steam: achievement CARD_FRIEND", output);
        Assert.Contains("txtbox: I currently require one ''Caraveezy,'' one ''Watrous,'' and one ''Glennie.'' Can you give me these cards?", output);
        Assert.Contains("DOES PLAYER HAVE THE 3 DEMON CARDS?: True", output);
        s = g.save(0);
        Assert.True(s.progression_demon_met);
        Assert.Equal(new[] { -1, 1, -1 }, s.cardcollectionstatus.Take(3));
        Assert.Equal(3, s.demonask.Distinct().Count());
        Assert.All(s.demonask, a => Assert.InRange(a, 3, 49));
    }

    [Fact]
    public void the_demon_refuses_missing_cards_and_changes_the_ask_for_100_turds()
    {
        using var g = new Game();
        // Cards 3 to 11 and 20 to 22, so none of the asked cards 0, 1 and 2. 150 turds cover one
        // 100-turd change of ask, leaving 50, and the collection stays as it was.
        var s = save(0, 150, twelve.Skip(3).Append("20=1").Append("21=1").Append("22=1").ToArray());
        s.progression_demon_met = true;
        s.progression_demon_sets = 1;
        var output = cards(g, s, all(summon, btns("21"), "show", btns("21211"), "show"));
        Assert.Contains("Hey! You don't actually have these cards!", output);
        Assert.Contains("txtbox: Done! Thank you, friend!", output);
        var after = g.save(0);
        Assert.Equal(50, after.currency_turds);
        Assert.Empty(after.demonask.Intersect(new[] { 0, 1, 2 }));
        Assert.Equal(s.cardcollectionstatus, after.cardcollectionstatus);

        // The same `s` is written again as it stood before the first run, now with 99 turds, one
        // short of the price, so the ask stays at cards 0, 1 and 2.
        s.currency_turds = 99;
        output = cards(g, s, all(summon, btns("212121"), "show"));
        Assert.Contains("Oh... but... you have 99 turds... I need 100...", output);
        Assert.Equal(new[] { 0, 1, 2 }, g.save(0).demonask);
    }

    [Fact]
    public void the_reward_chest_opens_after_99_clicks()
    {
        using var g = new Game();
        var s = save(0, 0, twelve);
        s.progression_demon_met = true;
        // After 98 clicks the counter shows 1 and no achievement has appeared; the 99th click
        // opens the chest.
        var output = cards(g, s, all(summon, btns("12212112"), "wait 20", times(98, "call ChestOpening.clickChest"), "show", "mark",
            "call ChestOpening.clickChest", "wait 9", "show", "call ChestOpening.clickOK", "wait 1", "click GridCardScript#5", "show"));
        var parts = output.Split("unknown command: mark");
        Assert.Contains("itemnametxt: ''Silver Trombone''", parts[1]);
        Assert.Contains("clickcount1: 1\n", parts[0]);
        Assert.DoesNotContain("COLOR_ONE", parts[0]);
        Assert.Contains("steam: achievement COLOR_ONE", parts[1]);
        Assert.Contains("popupbtncounter: You own 1 copy of this card.", parts[1]); // back on the grid
        s = g.save(0);
        Assert.Equal(1, s.progression_demon_sets);
        Assert.True(s.lore_dump_demon);
    }

    [Fact]
    public void at_six_sets_the_demon_takes_all_fifty_and_the_chest_takes_10_clicks_with_reducechestclicks()
    {
        using var g = new Game();
        // These settings are read by the `tryToLoadSettings` call at the start of the commands,
        // before the demon is summoned, so the chest needs 10 clicks instead of 99.
        g.write(new SavedSettings { acc_reducechestclicks = true, sensitivity = 1 });
        // At six sets the demon asks for all fifty cards. Every card ends at -1 except card 5,
        // which had two and keeps one.
        var s = save(0, 0, "all=1", "5=2");
        s.progression_demon_met = true;
        s.progression_demon_sets = 6;
        var output = cards(g, s, all("call SaverLoader.tryToLoadSettings false", summon, btns("22"), "show", btns("112"), "wait 20",
            times(10, "call ChestOpening.clickChest"), "wait 9", "show"));
        Assert.Contains("I need one of every single card. All fifty!", output);
        Assert.Contains("itemnametxt: ''Champ Trombone''", output);
        Assert.Contains("steam: achievement COLOR_ALL", output);
        s = g.save(0);
        Assert.Equal(7, s.progression_demon_sets);
        Assert.Equal(Enumerable.Range(0, 50).Select(i => i == 5 ? 1 : -1), s.cardcollectionstatus.Take(50));
    }

    [Fact]
    public void ten_secret_knocks_on_card_22_load_the_tootvessel_and_on_card_45_the_lock()
    {
        using var g = new Game();
        var knocks = times(10, "call CardSceneController.clickSecretButton");
        // With both cards owned, ten knocks on zoomed card 22 load tootvessel, and ten on card 45
        // load the lock.
        var output = cards(g, save(0, 0, "22=1", "45=1"), all("click GridCardScript#22", knocks, "wait 5"));
        Assert.Contains("scene: tootvessel", output);
        Assert.Contains("bass awakenings", output); // tootscene "bass"

        output = cards(g, save(0, 0, "22=1", "45=1"), all("click GridCardScript#45", knocks, "wait 5"));
        Assert.Contains("scene: lock", output);

        // Here card 22 is not owned: nine knocks on card 45 come before Escape and ten on card 22
        // follow, and neither scene loads.
        output = cards(g, save(0, 0, "45=1"), all("click GridCardScript#45", times(9, "call CardSceneController.clickSecretButton"), "wait 5",
            "key Escape", "click GridCardScript#22", knocks, "wait 5"));
        Assert.DoesNotContain("scene: lock", output);
        Assert.DoesNotContain("scene: tootvessel", output);
    }

    [Fact]
    public void back_or_escape_loads_home()
    {
        using var g = new Game();
        // Both ways out are checked on fresh runs, each waiting 1.5 seconds for the home scene to
        // load.
        Assert.Contains("scene: home", cards(g, save(0, 0), "call CardSceneController.clickBack", "wait 1.5"));
        Assert.Contains("scene: home", cards(g, save(0, 0), "key Escape", "wait 1.5"));
    }
}
