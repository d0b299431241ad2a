/*
 * Tests the phase-two monitoring program. Monitoring starts phase two with changed settings and
 * opens the monitoring window, and Query sends a JSON query to the in-game monitoring page through
 * the command runner and returns its answer as text. The tests check status fields, page switching
 * and pause, log order under another culture, paid upgrades with their timers, the CPU upgrade and
 * a Server's threshold warning mails. Settings are written to the static GameSettings.GameConfig
 * before Phase2Button is clicked, so phase two starts with them.
 */
using System;
using System.Globalization;
using System.IO;
using GameConfiguration;
using SerializableData;
using TMPro;
using Xunit;

public class MonitoringTests
{
    /// <summary>Phase two launched with the Phase2Button and its monitoring opened; with money, one card gives that much after 1 s; the culture is the machine's, if given.</summary>
    private static Game Monitoring(Action<GameSettings> settings, int money = 0, string culture = null)
    {
        // With a culture name, the Game gets a callback that sets CurrentCulture; with null it
        // gets none and the machine's culture stays.
        Game game = new Game(culture == null ? null : _ => CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo(culture));
        // The wait lets the loading screen finish before the start screen can be closed.
        game.Wait(1.1f);
        game.Click("StartScreenClose");
        game.Click("Aufgaben");
        game.Wait(0.5f);
        GameSettings.GameConfig.INCIDENT_FREQUENCY = 1000;
        if (money > 0)
        {
            // With money, the phase-two story is redirected to a cards file in the game's data
            // path holding one event card whose effect adds the given money. A frequency of 1 lets
            // that card play within the first second, so the upgrade tests see 0 money before the
            // first second and 100 after it.
            GameSettings.GameConfig.PATH_P2_STORY = Path.Combine(game.DataPath, "cards.jsonc");
            GameSettings.GameConfig.INCIDENT_FREQUENCY = 1;
            GameSettings.GameConfig.CYCLE_LENGTH = 1000; // no income, no new users
            // Doubled braces in the interpolated part become literal braces; only the money value
            // is inserted.
            File.WriteAllText(GameSettings.GameConfig.PATH_P2_STORY, "{'incidents': [], 'events': [{'id': 'E_Geld', 'prereqs': [{'typeString': 'EVENT_CARD'}], "
                + $"'effects': [{{'typeString': 'MONEY', 'parameters': ['+', '{money}']}}]}}]}}");
        }
        // The callback runs after the values above, so a test can override any of them.
        settings?.Invoke(GameSettings.GameConfig);
        game.Click("Phase2Button");
        game.Click("Monitoring_Button");
        game.Wait(0.5f);
        return game;
    }

    /// <summary>
    /// Builds a JSON object with queryTypeString and queryParam; the doubled braces produce literal
    /// braces, and param defaults to empty.
    /// </summary>
    private static string Query(Game game, string type, string param = "") =>
        game.Commands.Run($"query MonitoringBrowser {{\"queryTypeString\": \"{type}\", \"queryParam\": \"{param}\"}}");

    /// <summary>
    /// Splitting yields one more piece than there are matches: "aXbXc" split on "X" gives 3 pieces,
    /// so 2 matches.
    /// </summary>
    private static int Count(string text, string part) => text.Split(part).Length - 1;

    [Fact]
    public void MonitoringShowsItsPagesAnswersStatusQueriesAndListsLogsNewestFirst()
    {
        using (Game game = Monitoring(c => c.SERVER_RAM_INITIAL_CAPACITY_GB = 4))
        {
            StoryPhaseTwo p2 = Game.Global<StoryPhaseTwo>();
            string show = game.Show();
            Assert.Contains("[Server_Button] Server", show);
            Assert.Contains("[Upgrades_Button] Upgrades", show);
            Assert.Contains("[Logs_Button] Logs", show);
            // The status JSON reflects the configured 4 GB RAM, the live user count and the page
            // being shown.
            string status = Query(game, "MONITORING_GET_SERVER_STATUS");
            Assert.Contains("\"RamCapacity\":4,", status);
            Assert.Contains($"\"Users\":{p2.Users},", status);
            Assert.Contains("\"Date\":\"18.08.2025\"", status);
            Assert.Contains("\"displayPage\":\"server\"", status);
            game.Click("Upgrades_Button");
            Assert.Contains("\"displayPage\":\"upgrades\"", Query(game, "MONITORING_GET_SERVER_STATUS"));
            // While paused, the status reports zero users and a null date but keeps the current
            // page.
            game.Click("PauseButton");
            status = Query(game, "MONITORING_GET_SERVER_STATUS");
            Assert.Contains("\"Users\":0,", status);
            Assert.Contains("\"Date\":null", status);
            Assert.Contains("\"displayPage\":\"upgrades\"", status);
            Assert.Contains("\"paused\":true", status);
            game.Click("PauseButton");
            Query(game, "LOG_MESSAGE", "Seite geladen");

            game.Wait(15f); // RAM crosses its warning threshold on day one and again on day two
            game.Click("Logs_Button");
            show = game.Show();
            // Once the logs page is shown, the dump no longer lists the browser.
            Assert.DoesNotContain("MonitoringBrowser", show);
            string[] lines = Game.Get<TextMeshProUGUI>("LogText").text.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            // Logs are newest first: the first line is the second day's warning and the last line
            // is from the first day.
            Assert.Equal("19.08.2025\tWarnung: Systemlast liegt über 80%. Leistungsupgrade empfohlen.", lines[0]);
            Assert.StartsWith("18.08.2025\t", lines[lines.Length - 1]);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void LogsAreDatedAndSortedAsInGermanUnderAMonthFirstCulture()
    {
        using (Game game = Monitoring(c => c.SERVER_RAM_INITIAL_CAPACITY_GB = 4, culture: "en-US"))
        {
            game.Wait(15f);
            game.Click("Logs_Button");
            string[] lines = Game.Get<TextMeshProUGUI>("LogText").text.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            // Under en-US the log dates keep the day-first format and still sort by real date,
            // newest first.
            Assert.StartsWith("19.08.2025\t", lines[0]);
            Assert.StartsWith("18.08.2025\t", lines[lines.Length - 1]);
            Assert.Empty(game.Errors);
        }
    }

    [Theory]
    [InlineData("storage1", 10, "StorageCapacity", 1000, 1100, 3)]
    [InlineData("storage2", 90, "StorageCapacity", 1000, 2000, 3)]
    [InlineData("performance1", 40, "RamCapacity", 8, 24, 10)]
    [InlineData("performance2", 80, "RamCapacity", 8, 40, 10)]
    public void AnUpgradeIsPaidTakesItsTimeAndGrowsTheCapacityButIsRefusedWhenUnaffordable(string upgrade, int cost, string capacity, int before, int after, float seconds)
    {
        using (Game game = Monitoring(null, 100))
        {
            StoryPhaseTwo p2 = Game.Global<StoryPhaseTwo>();
            // Money is still 0 before the card pays out, so the upgrade is refused: nothing is
            // paid and no timer starts.
            Query(game, "MONITORING_START_UPGRADE", upgrade);
            Assert.Equal(0, p2.Money);
            Assert.Empty(p2.activeTimers);
            game.Wait(1f);
            // After the card pays 100, the upgrade takes its cost and starts a dashboard timer of
            // at most the given seconds; for storage1, money becomes 90 and storage grows from
            // 1000 to 1100 after 3 s.
            Query(game, "MONITORING_START_UPGRADE", upgrade);
            Assert.Equal(100 - cost, p2.Money);
            Assert.Contains(p2.activeTimers, t => t.type == TimerObjectType.DASHBOARD_COUNTER && t.duration <= seconds);
            // The capacity is unchanged half a second before the timer ends and changed 0.1 s
            // after it.
            game.Wait(seconds - 0.5f);
            Assert.Contains($"\"{capacity}\":{before},", Query(game, "MONITORING_GET_SERVER_STATUS"));
            game.Wait(0.6f);
            Assert.Contains($"\"{capacity}\":{after},", Query(game, "MONITORING_GET_SERVER_STATUS"));
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void BuyCpuUpgradeLowersTheLoadPerUserOnceDoneAndOnlyWhenPaid()
    {
        using (Game game = Monitoring(null, 100))
        {
            StoryPhaseTwo p2 = Game.Global<StoryPhaseTwo>();
            // Refused while money is 0; once paid, money falls from 100 to 90, and the CPU load
            // stays above zero at 9.5 s and is zero after 10.1 s.
            p2.BuyCpuUpgrade(0.4f, 10);
            Assert.Equal(0, p2.Money);
            Assert.Empty(p2.activeTimers);
            game.Wait(1f);
            p2.BuyCpuUpgrade(0.4f, 10);
            Assert.Equal(90, p2.Money);
            game.Wait(9.5f);
            Assert.True(p2.server.CpuLoad > 0);
            game.Wait(0.6f);
            Assert.Equal(0f, p2.server.CpuLoad);
        }
    }

    [Fact]
    public void AServerSendsItsWarningMailOncePerCrossingOfTheThreshold()
    {
        using (Game game = Game.Started())
        {
            Server server = new Server(); // 8 GB RAM, 1000 GB storage, warnings at 80 %
            // Each property setter checks the threshold; each sequence rises, stays high, drops to
            // a low value and rises again, so each warning mail is expected twice, not once per
            // high value.
            foreach (float ram in new[] { 7f, 7.5f, 1f, 7f }) server.RamUsed_GB = ram;
            foreach (int storage in new[] { 800, 900, 100, 850 }) server.StorageUsed = storage;
            game.Click("E-Mail_Button");
            game.Wait(0.5f);
            string show = game.Show();
            Assert.Equal(2, Count(show, "Warnung: Arbeitsspeicher fast voll"));
            Assert.Equal(2, Count(show, "Warnung: Speicherplatz fast voll"));
            Assert.Equal(2, ProgramSupervisor.instance.MonitoringProgram.logs.Count);
        }
    }
}
