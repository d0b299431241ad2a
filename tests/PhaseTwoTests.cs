/*
 * Tests drive a running game through the Game harness: they click named UI objects, advance game
 * time with Wait, and check the text from Show, the log files in the data path and the collected
 * Errors. Most tests go through PhaseTwo. It starts a game, lets a beforeStart callback such as
 * Logs write files first, and can swap the phase-two card file for one built from Card strings. It
 * then applies settings to the static GameSettings.GameConfig and clicks Phase2Button. Because
 * that config is shared static state, DDoS still changes it after launch. Seeding
 * UnityEngine.Random makes card draws repeatable, and Private reads non-public fields by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameConfiguration;
using SerializableData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PhaseTwoTests
{
    /// <summary>
    /// Solution ids for SolutionsLog.txt, passed through Logs by the two security-leak tests; with
    /// this log the leak card shows up after about 14.5 s.
    /// </summary>
    private static readonly string[] SelfCheckLog = { "S_Select_Provider_Meso", "S_Find_Hosting_Model_Provider", "S_Hosting_Provider_Service_Model_Shared", "S_Security_Check_Select_Contractor_Self" };

    /// <summary>
    /// Holds the title and text that JsonUtility reads from an end-screen file; JsonUtility needs
    /// the class marked Serializable and the fields public.
    /// </summary>
    [Serializable]
    private class EndScreen { public string title, text; }

    /// <summary>A started game whose settings (and cards file, if given) are set before the Phase2Button launches phase two.</summary>
    private static Game PhaseTwo(Action<GameSettings> settings = null, Action<string> beforeStart = null, string events = null)
    {
        // beforeStart goes to the Game constructor with the data path, so files it writes exist
        // before the game reads them.
        Game game = new Game(beforeStart);
        game.Wait(1.1f);
        game.Click("StartScreenClose");
        game.Click("Aufgaben");
        game.Wait(0.5f);
        if (events != null)
        {
            // The card path is changed on the shared static config before Phase2Button is clicked,
            // so phase two reads this file with no incidents and only the given events.
            GameSettings.GameConfig.PATH_P2_STORY = Path.Combine(game.DataPath, "cards.jsonc");
            File.WriteAllText(GameSettings.GameConfig.PATH_P2_STORY, "{'incidents': [], 'events': [" + events + "]}");
        }
        // Settings run after the card file is written and just before launch, so a seed set here
        // is the one in force for the first draws.
        settings?.Invoke(GameSettings.GameConfig);
        game.Click("Phase2Button");
        return game;
    }

    /// <summary>Phase two with the DDoS incident drawn first (seed 3) and no further draws.</summary>
    private static Game DDoS()
    {
        // With frequency 2 and seed 3 the first draw is the DDoS incident; raising the frequency
        // to 1000 right after launch keeps any other card from being drawn, and the 2.1 s wait
        // covers that first draw.
        Game game = PhaseTwo(c => { c.INCIDENT_FREQUENCY = 2; UnityEngine.Random.InitState(3); });
        GameSettings.GameConfig.INCIDENT_FREQUENCY = 1000;
        game.Wait(2.1f);
        return game;
    }

    /// <summary>
    /// Builds one event with id E_Test whose prereq text is inserted raw, so it can carry extra
    /// fields: Card("'EVENT_CARD', 'probability': 0.9", e) gives the prereq {'typeString':
    /// 'EVENT_CARD', 'probability': 0.9}.
    /// </summary>
    private static string Card(string prereq, string effects) =>
        $"{{'id': 'E_Test', 'prereqs': [{{'typeString': {prereq}}}], 'effects': [{effects}]}}";

    /// <summary>
    /// Returns a beforeStart callback that writes one solution id per line to SolutionsLog.txt and
    /// one trait per line to TraitsLog.txt.
    /// </summary>
    private static Action<string> Logs(string[] solutions, params string[] traits) => dataPath =>
    {
        File.WriteAllLines(Path.Combine(dataPath, "SolutionsLog.txt"), solutions);
        File.WriteAllLines(Path.Combine(dataPath, "TraitsLog.txt"), traits);
    };

    /// <summary>
    /// GetField returns null for an unknown name, so a misspelt field fails here with
    /// NullReferenceException, and a wrong T fails with InvalidCastException.
    /// </summary>
    private static T Private<T>(object script, string field) =>
        (T)script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(script);

    /// <summary>
    /// Counts occurrences as pieces minus one: "ab ab" split on "ab" gives three pieces, so 2;
    /// overlapping matches are not counted.
    /// </summary>
    private static int Count(string text, string part) => text.Split(part).Length - 1;

    [Fact]
    public void FinishingPhaseOneLogsTheDecisionsAndItsEndScreenOpensTheOverviewAndPhaseTwo()
    {
        using (Game game = Game.Started())
        {
            // Each solution is chosen from the task list and confirmed with Yes_Button, in this
            // order.
            foreach (string solution in new[] { "Green Hills", "Cloud-Hosting", "Public Cloud", "Selbst prüfen" })
            {
                game.Click("Aufgaben");
                game.Wait(0.5f);
                game.Click(solution);
                game.Click("Yes_Button");
                game.Wait(0.5f);
            }
            // The solution log is sorted ordinally before comparing, so only its contents are
            // checked; the traits log is compared in file order.
            Assert.Equal(new[] { "S_Cloud_Hosting_Model_Public", "S_Find_Hosting_Model_Cloud", "S_Security_Check_Select_Contractor_Self", "S_Select_Provider_GreenHills" },
                File.ReadAllLines(Path.Combine(game.DataPath, "SolutionsLog.txt")).OrderBy(s => s, StringComparer.Ordinal));
            Assert.Equal(new[] { "Nachhaltig", "Cloud" }, File.ReadAllLines(Path.Combine(game.DataPath, "TraitsLog.txt")));
            // Title and text come from the streaming asset itself, so editing the end-screen texts
            // does not break the test.
            EndScreen end = JsonUtility.FromJson<EndScreen>(Helper.ReadStreamingAssetFile("phaseOneEndScreen.jsonc"));
            string show = game.Show();
            Assert.Contains("Title: " + end.title, show);
            Assert.Contains("Text: " + end.text, show);

            game.Click("summary_button");
            Assert.Contains("decision_title_value: Anbieter auswählen", game.Show());
            game.Click("OverviewClose");
            game.Click("phase2_button");
            game.Wait(0.5f);
            show = game.Show();
            // The phase2_button is gone from the shown UI once phase two has launched.
            Assert.DoesNotContain("[phase2_button]", show);
            Assert.Contains("[PauseButton]", show);
            Assert.True(StoryPhaseTwo.IsActive);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void PhaseTwoReplacesTheDashboardAndRunsDaysWithUsersIncomeAndTimeControls()
    {
        // A frequency of 1000 keeps cards from being drawn during the test.
        using (Game game = PhaseTwo(c => c.INCIDENT_FREQUENCY = 1000))
        {
            game.Wait(1f);
            StoryPhaseTwo p2 = Game.Global<StoryPhaseTwo>();
            string show = game.Show();
            Assert.Null(Game.Find("Dashboard"));
            Assert.Contains("[Monitoring_Button]", show);
            Assert.Contains("[Anleitung Phase2]", show);
            Assert.Contains("Cycle: 0", show);
            Assert.Contains("Money: 0", show);
            Assert.Contains($"Users: {p2.Users}", show);
            // Income is shown as two per user per day.
            Assert.Contains($"Income: + {2 * p2.Users} / Tag", show);

            Slider progress = Game.Get<Slider>("ProgressBar");
            float before = progress.value;
            int users = p2.Users;
            // While paused, neither the user count nor the day progress may move during 3 s.
            game.Click("PauseButton");
            game.Wait(3f);
            Assert.Equal(users, p2.Users);
            Assert.Equal(before, progress.value);
            game.Click("PauseButton");
            // In 3.7 s of fast forward one day ends and the date advances, leaving the progress
            // bar just into the next day.
            game.Click("FastForwardButton");
            game.Wait(3.7f);
            show = game.Show();
            Assert.Contains("Cycle: 1", show);
            Assert.Contains("Date: 19.08.2025", show);
            Assert.True(p2.Money > 0);
            Assert.InRange(progress.value, 0.01f, 0.2f);
            game.Click("FastForwardButton");

            // users leave one by one, |UsersPerCycle| a day, when the rating tester sets a rating under the threshold
            game.Click("RatingTesterToggle");
            // A value of 0.2 shows a user rate of -1 a day.
            Game.Get<Slider>("RatingTester").value = 0.2f;
            game.Wait(0.1f);
            Assert.Contains("UserRate: -1 / Tag", game.Show());
            users = p2.Users;
            game.Wait(4f);
            Assert.Equal(users - 1, p2.Users);

            game.Click("Browser_Button");
            game.Wait(0.5f);
            show = game.Show();
            // In phase two the browser no longer offers any of the provider sites.
            foreach (string site in new[] { "Meso", "Green Hills", "FCorp", "Suspicious Enterprises", "MBI" })
                Assert.DoesNotContain($"[{site}_Button]", show);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void FullRamSlowsTheServersAndFullStorageStopsNewUsers()
    {
        // The RAM and storage are small enough that after 12 s the servers are slow and the user
        // count stops at 11.
        using (Game game = PhaseTwo(c => { c.INCIDENT_FREQUENCY = 1000; c.SERVER_RAM_INITIAL_CAPACITY_GB = 4; c.SERVER_STORAGE_INITIAL_CAPACITY_GB = 60; }))
        {
            game.Wait(12f);
            StoryPhaseTwo p2 = Game.Global<StoryPhaseTwo>();
            Assert.Contains("Text: servers slow - ", game.Show());
            Assert.Equal(11, p2.Users);
            game.Click("E-Mail_Button");
            game.Wait(0.5f);
            string show = game.Show();
            // Each warning mail must appear exactly once, not once per day.
            Assert.Equal(1, Count(show, "Warnung: Arbeitsspeicher fast voll"));
            Assert.Equal(1, Count(show, "Warnung: Speicherplatz fast voll"));
            game.Wait(5f);
            // Ratings[0] counts ratings of 1.
            Assert.True(p2.Ratings[0] > 0); // refused users rate 1
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void AnIncidentPausesOffersItsAffordableResponsesAndStaysPendingWhenMinimised()
    {
        using (Game game = DDoS())
        {
            StoryPhaseTwo p2 = Game.Global<StoryPhaseTwo>();
            string show = game.Show();
            Assert.Contains("Title: DDoS-Angriff", show);
            Assert.Contains("RemainingTime: 15", show);
            Assert.Contains("[Abwarten_Button] Abwarten (0€)", show);
            // The protection service costs 5€ and is locked while money is still below that; after
            // minimising, 9 s of income unlock it.
            Assert.Contains("[Schutzdienst_Button] Schutzdienst <color=#E21E79>(5€)</color> (gesperrt)", show);
            Assert.True(p2.TimePaused);

            // Minimising resumes time and leaves the incident as a pending timer, and the user
            // count stays still meanwhile.
            game.Click("MinimizeButton");
            Assert.False(p2.TimePaused);
            int users = p2.Users;
            game.Wait(9f);
            Assert.Equal(users, p2.Users);
            TimerObject pending = p2.activeTimers.Single(t => t.type == TimerObjectType.PENDING_INCIDENT);
            // Clicking the pending timer by its id reopens the incident, showing its remaining
            // duration rounded to whole seconds.
            game.Click(pending.id);
            show = game.Show();
            Assert.Contains($"RemainingTime: {Mathf.RoundToInt(pending.duration)}", show);
            Assert.Contains("[Schutzdienst_Button] Schutzdienst (5€)", show);
            int money = p2.Money, refused = p2.Ratings[1];
            game.Click("Schutzdienst_Button");
            Assert.Equal(money - 5, p2.Money);
            Assert.Contains("Text: Schutzdienst - 3s", game.Show());
            // 6.5 s covers the 3 s task; the chosen response is then recorded in the phase-one
            // event history and the pending timer is gone.
            game.Wait(6.5f);
            Assert.Contains("R_DDoS_Schutzdienst", Game.Global<StoryPhaseOne>().EventHistory);
            Assert.DoesNotContain(p2.activeTimers, t => t.type == TimerObjectType.PENDING_INCIDENT);
            Assert.Equal(refused, p2.Ratings[1]); // answered: users join or leave again, none is refused
            Assert.NotEqual(users, p2.Users);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void AnUnansweredIncidentRunsOutToItsFirstResponse()
    {
        using (Game game = DDoS())
        {
            game.Click("MinimizeButton");
            StoryPhaseTwo p2 = Game.Global<StoryPhaseTwo>();
            int users = p2.Users;
            game.Wait(15f);
            Assert.Contains("R_DDoS_Abwarten", Game.Global<StoryPhaseOne>().EventHistory);
            // Users drop to about 80%; the range allows for truncation, so 11 users give 8.8,
            // truncated to 8, accepting 8 or 9.
            Assert.InRange(p2.Users, (int)(users * 0.8f), (int)(users * 0.8f) + 1);
            Assert.True(p2.Ratings[1] > 0); // users who could not join rate 2
            string show = game.Show();
            Assert.Contains("Text: Plattform überlastet - ", show);
            Assert.Contains("Reaktionszeit für \"DDoS-Angriff\" abgelaufen", show);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void EventEffectsChangeTheirStatsSendTheMailAndTimedOnesRevert()
    {
        // Effects run in list order: MONEY +5 then *3 turns 0 into 15, and MONEY_RATE *1.5 then +7
        // acts on the income. The timed effects last 2 s, and USER_RATE starts 1 s after the draw.
        string effects = "{'typeString': 'USER', 'parameters': ['*', '2'], 'duration': 2}, {'typeString': 'MONEY', 'parameters': ['+', '5']}, "
            + "{'typeString': 'MONEY', 'parameters': ['*', '3']}, {'typeString': 'MONEY_RATE', 'parameters': ['*', '1.5'], 'duration': 2}, "
            + "{'typeString': 'MONEY_RATE', 'parameters': ['+', '7'], 'duration': 2}, "
            + "{'typeString': 'RATING_SET', 'parameters': ['9'], 'duration': 2}, {'typeString': 'USER_RATE', 'parameters': ['*', '2'], 'timeUntilActive': 1, 'duration': 2}";
        // Adds an emailId field before the effects key, so drawing the card also sends that mail.
        string card = Card("'EVENT_CARD'", effects).Replace("'effects'", "'emailId': 'P2_Presseartikel.html', 'effects'");
        // Frequency 1 draws the card at about 1 s, and a cycle length of 1000 keeps the day from
        // ending during the test.
        using (Game game = PhaseTwo(c => { c.INCIDENT_FREQUENCY = 1; c.CYCLE_LENGTH = 1000; }, events: card))
        {
            StoryPhaseTwo p2 = Game.Global<StoryPhaseTwo>();
            game.Wait(0.5f);
            // Snapshot taken before the draw.
            int users = p2.Users, rate = p2.UsersPerCycle;
            game.Wait(0.6f);
            Assert.Equal(2 * users, p2.Users);
            Assert.Equal(15, p2.Money);
            // Doubled users double the base income of two per user, then *1.5 and +7 apply: for 5
            // users, 20 becomes 30 and then 37.
            Assert.Equal((int)(1.5f * 2 * 2 * users) + 7, p2.IncomePerCycle);
            // With RATING_SET 9 active, newUserRating reads 5; it reads 3 once the 2 s end.
            Assert.Equal(5, Private<int>(p2, "newUserRating"));
            Assert.Contains("[E-Mail_Button] 4", game.Show());
            // USER_RATE is not yet active because of its one-second delay; the later range allows
            // rounding by one.
            Assert.Equal(rate, p2.UsersPerCycle);
            game.Wait(1f);
            Assert.InRange(p2.UsersPerCycle, 2 * rate - 1, 2 * rate + 1);
            game.Wait(1f);
            // About 2 s after the draw the timed user, income and rating effects have reverted.
            Assert.Equal(users, p2.Users);
            Assert.Equal(2 * users, p2.IncomePerCycle);
            Assert.Equal(3, Private<int>(p2, "newUserRating"));
            game.Wait(1f);
            // The USER_RATE effect reverts one second later than the others, because it started
            // one second later.
            Assert.Equal(rate, p2.UsersPerCycle);
            Assert.Empty(game.Errors);
        }
    }

    /// <summary>
    /// Each bad effect must report exactly one ArgumentException with this message once the card is
    /// drawn at about 1 s.
    /// </summary>
    [Theory]
    [InlineData("USER", "'-', '5'", "Unsupported operator -")]
    [InlineData("MONEY", "'+', 'x5'", "Argument x5 can't convert to float.")]
    [InlineData("RATING_SET", "'hoch'", "Argument hoch is unsupported for RATING_SET.")]
    public void AnEffectWithABadOperatorOrNumberThrowsArgumentException(string type, string parameters, string message)
    {
        using (Game game = PhaseTwo(c => c.INCIDENT_FREQUENCY = 1, events: Card("'EVENT_CARD'", $"{{'typeString': '{type}', 'parameters': [{parameters}]}}")))
        {
            game.Wait(1.2f);
            Assert.Equal(new[] { "ArgumentException: " + message }, game.Errors);
        }
    }

    [Fact]
    public void APerpetualCardSetsItsRatingAgainEachTimeItIsDrawn()
    {
        // A perpetual card whose rating lasts 0.5 s: drawn at 1 s, reverted to 3 by 1.7 s, then
        // drawn again at 2 s so the rating is 1 at 2.2 s.
        string card = Card("'EVENT_CARD'", "{'typeString': 'RATING_SET', 'parameters': ['1'], 'duration': 0.5}").Replace("'effects'", "'perpetual': true, 'effects'");
        using (Game game = PhaseTwo(c => { c.INCIDENT_FREQUENCY = 1; c.CYCLE_LENGTH = 1000; }, events: card))
        {
            game.Wait(1.7f);
            StoryPhaseTwo p2 = Game.Global<StoryPhaseTwo>();
            Assert.Equal(3, Private<int>(p2, "newUserRating"));
            game.Wait(0.5f);
            Assert.Equal(1, Private<int>(p2, "newUserRating"));
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void OnlyCardsWithValidPrerequisitesThatPassTheirProbabilityAreDrawn()
    {
        // Checks that the first two values from seed 7 lie between 0.1 and 0.9; the same seed is
        // set again at launch so the game gets these values.
        UnityEngine.Random.InitState(7);
        float first = UnityEngine.Random.value, second = UnityEngine.Random.value;
        Assert.InRange(first, 0.1f, 0.9f); // so the 0.9 card passes and the 0.1 card does not
        Assert.InRange(second, 0.1f, 0.9f);
        // The first card's prereq type EVENT_KARTE is not a valid one, so only the 0.9 card's +10
        // ever reaches the money.
        string cards = Card("'EVENT_KARTE'", "{'typeString': 'MONEY', 'parameters': ['+', '100']}") + ", "
            + Card("'EVENT_CARD', 'probability': 0.9", "{'typeString': 'MONEY', 'parameters': ['+', '10']}") + ", "
            + Card("'EVENT_CARD', 'probability': 0.1", "{'typeString': 'MONEY', 'parameters': ['+', '1000']}");
        using (Game game = PhaseTwo(c => { c.INCIDENT_FREQUENCY = 1; UnityEngine.Random.InitState(7); }, events: cards))
        {
            game.Wait(3.5f);
            Assert.Equal(10, Game.Global<StoryPhaseTwo>().Money);
        }
    }

    [Fact]
    public void RatingIsTheAverageOfAllRatingsAndSetsHowManyUsersJoinOrLeave()
    {
        using (Game game = PhaseTwo(c => c.INCIDENT_FREQUENCY = 1000))
        {
            game.Wait(3f);
            StoryPhaseTwo p2 = Game.Global<StoryPhaseTwo>();
            int[] r = p2.Ratings;
            // Ratings[i] counts ratings of i+1, so the rating is their weighted mean: counts
            // {0,0,2,2,0} give (6+8)/4 = 3.5; the check uses four decimal places.
            Assert.Equal((r[0] + 2 * r[1] + 3 * r[2] + 4 * r[3] + 5 * r[4]) / (float)r.Sum(), p2.Rating, 4);
            game.Click("RatingTesterToggle");
            Slider tester = Game.Get<Slider>("RatingTester");
            // The tester value sets the users per cycle directly: 0.5 gives 10 and 0.3 gives 3.
            tester.value = 0.5f;
            Assert.Equal(10, p2.UsersPerCycle);
            tester.value = 0.3f;
            Assert.Equal(3, p2.UsersPerCycle);
            tester.value = 0.25f;
            game.Wait(0.1f);
            Assert.Contains("UserRate: -1 / Tag", game.Show());
            int users = p2.Users;
            game.Wait(3f);
            Assert.Equal(users - 1, p2.Users);

            // a rating whose rate rounds to 0 still changes a user a cycle, so a better one takes over again
            tester.value = 0.22f;
            game.Wait(10.5f);
            tester.value = 0.5f;
            users = p2.Users;
            game.Wait(10.5f);
            Assert.True(p2.Users > users);
        }
    }

    [Fact]
    public void IgnoringTheSecurityLeakEndsInDefeatAndRevealsAndSavesItsLesson()
    {
        using (Game game = PhaseTwo(beforeStart: Logs(SelfCheckLog)))
        {
            game.Wait(14.5f); // first card check after 11 s, then the trigger's 3 s
            Assert.Contains("Title: Sicherheitslücke entdeckt", game.Show());
            // Ignoring the leak pauses time, shows Game Over, disables phase2_button and writes
            // DEFEAT_Datenleck to RevealedDefeats.txt.
            game.Click("Ignorieren_Button");
            string show = game.Show();
            Assert.True(Game.Global<StoryPhaseTwo>().TimePaused);
            Assert.Contains("Title: Game Over", show);
            Assert.Contains("Text: Die Sicherheitslücke wurde ausgenutzt", show);
            Assert.False(Game.Get<Button>("phase2_button").interactable);
            Assert.Equal("DEFEAT_Datenleck", File.ReadAllText(Path.Combine(game.DataPath, "RevealedDefeats.txt")).Trim());
            // The lesson entry only exists once the summary is opened.
            Assert.Null(Game.Find("DEFEAT_Datenleck"));
            game.Click("summary_button");
            Assert.StartsWith("Die Sicherheitslücke wurde ausgenutzt", Game.Find("DEFEAT_Datenleck").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            // Clicking the lesson entry leads to the button that ends the game.
            game.Click("RectButton(Clone)");
            Assert.Contains("[Beenden] Spiel beenden", game.Show());
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void PatchingTheSecurityLeakRunsAsATaskAndWinsWithThePhaseTwoEndScreen()
    {
        using (Game game = PhaseTwo(beforeStart: Logs(SelfCheckLog)))
        {
            game.Wait(14.5f);
            // The patch runs as a 2 s task and is followed by a 5 s maintenance window.
            game.Click("Patchen_Button");
            Assert.Contains("Text: Patchen - 2s", game.Show());
            game.Wait(2.2f);
            Assert.Contains("Text: Wartungsfenster - 5s", game.Show());
            game.Wait(6f); // the next card check at 22 s sees R_Luecke_Patchen
            EndScreen end = JsonUtility.FromJson<EndScreen>(Helper.ReadStreamingAssetFile("phaseTwoEndScreen.jsonc"));
            string show = game.Show();
            Assert.Contains("Title: " + end.title, show);
            Assert.Contains("Text: " + end.text, show);
            Assert.False(Game.Get<Button>("phase2_button").interactable);
            Assert.Contains("[summary_button] Erkenntnisse", show);
            Assert.Empty(game.Errors);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LessonsLearnedListEachPossibleDefeatAndShowThoseRevealedInEarlierRuns(bool revealedBefore)
    {
        // DEFEAT_Alt stands for a lesson that this run's cards do not name
        Action<string> before = dataPath => File.WriteAllText(Path.Combine(dataPath, "RevealedDefeats.txt"), "DEFEAT_Alt DEFEAT_Datenleck\n");
        using (Game game = PhaseTwo(c => c.INCIDENT_FREQUENCY = 1000, revealedBefore ? before : null))
        {
            game.Wait(0.5f);
            game.Click("Menü");
            game.Click("Erkenntnisse");
            // Exactly one entry is expected, so lessons that this run's cards do not name are not
            // listed.
            Transform entry = Assert.Single(Game.Find("LessonsContent").transform.Cast<Transform>());
            string text = entry.GetComponentInChildren<TMPro.TextMeshProUGUI>().text;
            Assert.True(revealedBefore ? text.StartsWith("Die Sicherheitslücke wurde ausgenutzt") : text == "???", text);
            // The icon field depends on whether the lesson is revealed, and the entry's second
            // Image must use that same sprite object.
            Sprite icon = Private<Sprite>(Game.Get<LessonsLearnedController>("LessonsLearned"), revealedBefore ? "iconRevealed" : "iconHidden");
            Assert.NotNull(icon);
            Assert.Same(icon, entry.GetComponentsInChildren<Image>()[1].sprite);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void PhaseTwoStartedDirectlyUsesTheDecisionsAndTraitsOfAnEarlierRun()
    {
        // Solution ids and traits from an earlier run, so phase two can start without playing
        // phase one.
        string[] log = { "S_Select_Provider_GreenHills", "S_Find_Hosting_Model_Cloud", "S_Cloud_Hosting_Model_Public", "S_Security_Check_Select_Contractor_Self" };
        using (Game game = PhaseTwo(c => c.INCIDENT_FREQUENCY = 1000, Logs(log, "Nachhaltig", "Cloud")))
        {
            game.Wait(0.5f);
            // The card pile depends on the logged decisions and traits: E_Cloud_Rabatt is in it
            // and E_Wartung is not.
            List<EventCard> pile = Private<List<EventCard>>(Game.Global<StoryPhaseTwo>(), "eventCardStack");
            Assert.Contains(pile, card => card.id == "E_Cloud_Rabatt");
            Assert.DoesNotContain(pile, card => card.id == "E_Wartung");
            game.Click("Monitoring_Button");
            game.Wait(0.5f);
            // The command console queries the monitoring browser, and the JSON answer names the
            // hoster as provider and hosting model joined by a hyphen.
            string answer = game.Commands.Run("query MonitoringBrowser {\"queryTypeString\": \"MONITORING_GET_SERVER_STATUS\"}");
            Assert.Contains("\"hoster\":\"Green Hills-Cloud-Hosting\"", answer);
            Assert.Contains("\"serverType\":\"Public Cloud\"", answer);
            Assert.Empty(game.Errors);
        }
    }
}
