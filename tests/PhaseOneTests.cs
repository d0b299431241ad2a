/*
 * Tests phase one through the Game harness: start and loading screens, taskbar switching, the task
 * list with its decisions and confirm dialogs, the decision overview, the menu, notifications,
 * tooltips, StoryPhaseOne's successor rule and the asset file reader. Sprite and Text read an
 * image's sprite name and a transform's text, and Take takes a solution the way a player would.
 * Money, date and checklist marks are read after each decision, so the order of decisions within a
 * test matters.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PhaseOneTests
{
    /// <summary>
    /// Reads the sprite name, which the tests use to tell active, done and half-done states apart.
    /// </summary>
    private static string Sprite(string name) => Game.Get<Image>(name).sprite.name;

    private static string Text(Transform t) => t.GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// Clicks the solution's button, confirms with Ja and waits 1.1 s, so the next decision is
    /// shown before the caller reads it.
    /// </summary>
    private static void Take(Game game, string solutionId)
    {
        game.Click(solutionId + "_Button");
        game.Click("Ja");
        game.Wait(1.1f);
    }

    [Fact]
    public void StartReadsSettingsShowsStartAndLoadingScreenThenTheDesktopWithDateAndMoney()
    {
        using (Game game = new Game())
        {
            // Before any wait, the loading text and the start button are shown, and the settings
            // and first problem are already loaded.
            string loading = game.Show();
            Assert.Contains("Text: Lädt ...", loading);
            Assert.Contains("[StartScreenClose] Los geht's", loading);
            Assert.Equal(5, GameConfiguration.GameSettings.GameConfig.START_USERS);
            Assert.Equal("P_Select_Provider", Game.Global<StoryPhaseOne>().CurrentProblem.id);

            game.Wait(1.1f);
            game.Click("StartScreenClose");
            string shown = game.Show();
            Assert.DoesNotContain("Lädt", shown);
            Assert.DoesNotContain("StartScreenClose", shown);
            Assert.Contains("Date: 18.08.2025\n", shown);
            Assert.Contains("Money: 13\n", shown);
            Assert.Contains("[Anleitung] Anleitung", shown);
            Assert.DoesNotContain("[Posteingang]", shown);
            Transform icons = Game.Find("ProgramIcons").transform;
            // The taskbar icons keep this order; the monitoring icon exists but stays inactive in
            // phase one.
            Assert.Equal(new[] { "E-Mail_Button", "Chat_Button", "Browser_Button", "Monitoring_Button" },
                icons.Cast<Transform>().Select(t => t.name));
            Assert.False(icons.Find("Monitoring_Button").gameObject.activeSelf);
            Assert.Equal("RightSide", Game.Find("Desktop_Button").transform.parent.name);
            Assert.Equal("Desktop aktiv", Sprite("Desktop_Button"));
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void TaskbarButtonsSwitchProgramsAndTheOpenOnesButtonOrCloseReturnsToTheDesktop()
    {
        using (Game game = Game.Started())
        {
            // The open program's button gets its "aktiv" sprite while the desktop button falls
            // back to its plain one.
            game.Click("E-Mail_Button");
            Assert.Contains("[Posteingang]", game.Show());
            Assert.Equal("E-Mail aktiv", Sprite("E-Mail_Button"));
            Assert.Equal("Desktop", Sprite("Desktop_Button"));

            game.Click("Chat_Button");
            string chat = game.Show();
            Assert.Contains("[ContactButton(Clone)] Jonas Lindner", chat);
            Assert.DoesNotContain("[Posteingang]", chat);
            Assert.Equal("E-Mail", Sprite("E-Mail_Button"));
            Assert.Equal("Chat aktiv", Sprite("Chat_Button"));

            // Clicking the active program's button again closes it after the 1.1 s wait, and the
            // desktop becomes active; CloseButton does the same for the browser.
            game.Click("Chat_Button");
            game.Wait(1.1f);
            Assert.Null(Game.Find("Chat"));
            Assert.Equal("Desktop aktiv", Sprite("Desktop_Button"));

            game.Click("Browser_Button");
            Assert.Contains("WebBrowser: Seite", game.Show());
            game.Click("CloseButton");
            game.Wait(1.1f);
            Assert.Null(Game.Find("Browser"));
            Assert.Equal("Browser", Sprite("Browser_Button"));
            Assert.Equal("Desktop aktiv", Sprite("Desktop_Button"));
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void TakingASolutionPaysMarksTheChecklistAndMovesToTheNextDecisionAndDay()
    {
        using (Game game = Game.Started())
        {
            game.Click("Aufgaben");
            game.Wait(1.1f);
            string shown = game.Show();
            Assert.Contains("DecisionTitle: Anbieter auswählen\n", shown);
            Assert.Contains("[S_Select_Provider_Meso_Button] Meso\n", shown);
            // The solution costing 14 is marked locked because only 13 money is available.
            Assert.Contains("[S_Select_Provider_MBI_Button] MBI (gesperrt)\n", shown);
            Assert.Contains("MoreToUncover", shown);
            Assert.StartsWith("PictureIT will seine Foto-Plattform", Game.Get<TooltipUser>("DecisionTitle").TooltipText);
            Assert.Equal("Weltkonzern mit Premium-Service.\n\n<color=#E21E79>Kosten: 14€</color> ",
                Game.Get<TooltipUser>("S_Select_Provider_MBI_Button").TooltipText);
            game.Click("Aufgaben");
            game.Wait(1.1f);
            Assert.DoesNotContain("DecisionTitle", game.Show());

            // The FCorp tip mail reveals a solution while the task list is closed.
            game.Click("E-Mail_Button");
            game.ClickLine("Tipp: FCorp");
            // The task list's unread indicator lights up because a solution was revealed while the
            // list was closed.
            Assert.True(Game.Find("Aufgaben").transform.Find("UnreadIndicator").gameObject.activeSelf);
            Assert.Contains("Neue Lösung entdeckt!", game.Show());
            game.Click("Aufgaben");
            game.Wait(1.1f);
            shown = game.Show();
            Assert.Contains("[S_Select_Provider_FCorp_Button] FCorp\n", shown);
            Assert.DoesNotContain("MoreToUncover", shown);

            game.Click("S_Select_Provider_Meso_Button");
            shown = game.Show();
            Assert.Contains("SolutionTitle: Meso\n", shown);
            Assert.Contains("SolutionText: Meso ist ein mittelgroßer Anbieter", shown);
            Assert.Contains("SolutionCost: Kosten:\t3€\n", shown);
            // with two dialogs open, each one's "Nein" closes that one
            game.Click("S_Select_Provider_GreenHills_Button");
            game.ClickLine("Nein");
            shown = game.Show();
            Assert.DoesNotContain("SolutionTitle: Meso\n", shown);
            Assert.Contains("SolutionTitle: Green Hills\n", shown);
            game.Click("Nein");
            Assert.Null(Game.Find("SolutionConfirm(Clone)"));
            // Cancelling both dialogs spends nothing.
            Assert.Equal(13, Game.Global<StoryPhaseOne>().AvailableMoney);

            // Taking a solution costing 3 drops money from 13 to 10, moves to the next day and
            // shows the next decision.
            Take(game, "S_Select_Provider_Meso");
            shown = game.Show();
            Assert.Contains("Money: 10\n", shown);
            Assert.Contains("Date: 19.08.2025\n", shown);
            Assert.Contains("DecisionTitle: Hosting-Modell finden\n", shown);
            Assert.DoesNotContain("[Posteingang]", shown);
            Assert.Contains("[Anleitung]", shown);
            Assert.Equal("erledigt", Sprite("Check1"));

            // Two more decisions leave 5 money; the second checklist entry is done and the third
            // half done.
            Take(game, "S_Find_Hosting_Model_Cloud");
            Assert.Contains("DecisionTitle: Cloud-Modell wählen\n", game.Show());
            Take(game, "S_Cloud_Hosting_Model_Public");
            Assert.Equal("erledigt", Sprite("Check2"));
            Assert.Equal("halb erledigt", Sprite("Check3"));
            Assert.Contains("Money: 5\n", game.Show());
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void OverviewShowsTakenAndRevealedSolutionsUnderlinesTheCurrentDecisionAndHidesLaterOnes()
    {
        using (Game game = Game.Started())
        {
            game.Click("E-Mail_Button");
            game.ClickLine("Tipp: FCorp");
            game.Click("Aufgaben");
            game.Wait(1.1f);
            Take(game, "S_Select_Provider_Meso");
            game.Click("Checkliste");

            Transform[] boxes = Game.Find("DecisionOverview(Clone)").transform.Find("Scroll/Content").Cast<Transform>().ToArray();
            // The overview has one box per decision; the taken one shows its chosen solution and
            // cost, and the revealed alternative is shown but cannot be clicked.
            Assert.Equal(5, boxes.Length);
            Assert.Equal("Entscheidung 1", Text(boxes[0].Find("decision_number_value")));
            Assert.Equal("Anbieter auswählen", Text(boxes[0].Find("decision_title_value")));
            Transform chosen = boxes[0].Find("chosen_solution_container/S_Select_Provider_Meso_Button");
            Assert.Equal("Meso", chosen.GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.Equal("3 €", Text(boxes[0].Find("costs_group/costs_value")));
            Button revealed = boxes[0].Find("solutions_container/S_Select_Provider_FCorp_Button").GetComponent<Button>();
            Assert.False(revealed.interactable);

            // Only the current decision's number is underlined, its cost group is hidden, and
            // every later decision shows only unknown options.
            Assert.Equal(FontStyles.Underline, boxes[1].Find("decision_number_value").GetComponent<TextMeshProUGUI>().fontStyle);
            Assert.False(boxes[1].Find("costs_group").gameObject.activeSelf);
            Assert.NotEqual(FontStyles.Underline, boxes[0].Find("decision_number_value").GetComponent<TextMeshProUGUI>().fontStyle);
            Assert.All(boxes.Skip(2), b => Assert.Equal("Weitere Optionen:\n???", Text(b.Find("solutions_label"))));

            game.Click("OverviewClose");
            Assert.Null(Game.Find("DecisionOverview(Clone)"));
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void OverviewListsTheKnownSolutionsOfTheCurrentDecisionAndOneUnknown()
    {
        using (Game game = Game.Started())
        {
            game.Click("Checkliste");
            Transform box = Game.Find("DecisionOverview(Clone)").transform.Find("Scroll/Content").GetChild(0);
            // Lists the solutions known so far and ends with one "???" entry for those still
            // hidden.
            Assert.Equal(new[] { "Meso", "Green Hills", "MBI", "???" }, box.Find("solutions_container").Cast<Transform>()
                .Select(t => t.GetComponentInChildren<TextMeshProUGUI>().text));
        }
    }

    [Fact]
    public void MenuOpensTheOverviewPausesPhaseTwoTimeWhileOpenAndQuits()
    {
        using (Game game = Game.Started())
        {
            game.Click("Menü");
            game.Click("Entscheidungsübersicht");
            Assert.NotNull(Game.Find("DecisionOverview(Clone)"));
            game.Click("OverviewClose");
            game.Click("MenuClose");
            Assert.Null(Game.Find("Menu"));

            game.Click("Aufgaben");
            game.Wait(1.1f);
            game.Click("Phase2Button");
            game.Wait(0.5f);
            StoryPhaseTwo phaseTwo = Game.Global<StoryPhaseTwo>();
            Assert.False(phaseTwo.TimePaused);
            game.Click("Menü");
            // Opening the menu pauses phase-two time and closing it resumes.
            Assert.True(phaseTwo.TimePaused);
            game.Click("MenuClose");
            Assert.False(phaseTwo.TimePaused);
            // a pause of the player's own stays when the menu closes
            game.Click("PauseButton");
            game.Click("Menü");
            game.Click("MenuClose");
            Assert.True(phaseTwo.TimePaused);

            game.Click("Menü");
            game.Click("Beenden");
            // Beenden asks the command runner to quit rather than quitting itself.
            Assert.True(game.Commands.Quit);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void NotificationsShowOneAtATimeWithACutPreviewFadeAndRunTheirActionOnClick()
    {
        using (Game game = Game.Started())
        {
            // The header puts the sender on its own line, and the content puts the subject above
            // the preview text.
            Assert.Equal("Neue Nachricht von\nJonas Lindner", Text(Game.Find("MessagePreview").transform.Find("Header")));
            Assert.Equal("Willkommen!\nHallo und willkommen im Team von PictureIT! Unsere Foto-Plattform soll bald online gehen. Du entscheidest, wo und wie ...",
                Text(Game.Find("MessagePreview").transform.Find("Content")));

            // By 4.5 s the preview has faded to alpha 0 and is gone; 1.3 s later the next one
            // shows at full alpha.
            game.Wait(4.5f);
            Assert.Equal(0, Game.Get<Image>("MessagePreview").crossFadeAlpha);
            Assert.DoesNotContain("[MessagePreview]", game.Show());
            game.Wait(1.3f);
            Assert.Contains("[MessagePreview] Neue Nachricht von Gewinnspiel-Team", game.Show());
            Assert.Equal(1, Game.Get<Image>("MessagePreview").crossFadeAlpha);

            game.Click("MessagePreview");
            string shown = game.Show();
            Assert.DoesNotContain("[MessagePreview]", shown);
            Assert.Contains("[Posteingang]", shown);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void TooltipAppearsAfterTheDelayAndHidesOnLeave()
    {
        using (Game game = Game.Started())
        {
            Assert.Equal(0.75f, Game.Find("Tooltip").GetComponent<TooltipController>().DelaySeconds);
            // With a 0.75 s delay, the tooltip is absent at 0.5 s and present at 0.9 s, and
            // leaving hides it at once.
            game.Commands.Run("hover E-Mail_Button");
            game.Wait(0.5f);
            Assert.Null(Game.Find("TooltipContainer"));
            game.Wait(0.4f);
            Assert.Equal("E-Mail", Game.Find("TooltipContainer").transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
            game.Commands.Run("leave E-Mail_Button");
            Assert.Null(Game.Find("TooltipContainer"));
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void SuccessorRuleTakesABareIdOrTheFirstEntryWhoseEventWasTaken()
    {
        using (Game game = Game.Started())
        {
            StoryPhaseOne story = Game.Global<StoryPhaseOne>();
            // A solution with a single successor leads straight to it.
            Assert.Equal("P_Find_Hosting_Model", story.getNextProblem("S_Select_Provider_Meso").id);
            // This solution's successors depend on the event history: with none taken, the result
            // is null and an error is logged.
            Assert.Null(story.getNextProblem("S_Find_Hosting_Model_Provider"));
            Assert.Contains("No valid successor found for StoryNode S_Find_Hosting_Model_Provider", game.Errors);
            story.EventHistory.Add("S_Find_Hosting_Model_Cloud");
            Assert.Equal("P_Cloud_Hosting_Model", story.getNextProblem("S_Find_Hosting_Model_Provider").id);
            story.EventHistory.Add("S_Find_Hosting_Model_Provider");
            // With both events in the history, the first matching entry in the cloud solution's
            // list decides the result.
            Assert.Equal("P_Hosting_Provider_Service_Model", story.getNextProblem("S_Find_Hosting_Model_Cloud").id);
            // An id with no successor entry logs its own distinct error.
            Assert.Null(story.getNextProblem("S_Unknown"));
            Assert.Contains("No successor to S_Unknown found", game.Errors);
        }
    }

    [Fact]
    public void ASolutionIsDisabledExactlyWhenTheMoneyIsBelowItsCost()
    {
        using (Game game = Game.Started())
        {
            game.Click("Aufgaben");
            game.Wait(1.1f);
            Take(game, "S_Select_Provider_GreenHills");
            Take(game, "S_Find_Hosting_Model_Cloud");
            Assert.Contains("[S_Cloud_Hosting_Model_Private_Button] Private Cloud\n", game.Show());
            Take(game, "S_Cloud_Hosting_Model_Private");
            string shown = game.Show();
            // Three decisions use up all the money; the free self-check stays open, while the
            // external firm is locked and its tooltip shows the coloured cost.
            Assert.Contains("Money: 0\n", shown);
            Assert.Contains("[S_Security_Check_Select_Contractor_Self_Button] Selbst prüfen\n", shown);
            Assert.Contains("[S_Security_Check_Select_Contractor_External_Button] Externe Firma (gesperrt)\n", shown);
            Assert.DoesNotContain("<color", Game.Get<TooltipUser>("S_Security_Check_Select_Contractor_Self_Button").TooltipText);
            Assert.Contains("<color", Game.Get<TooltipUser>("S_Security_Check_Select_Contractor_External_Button").TooltipText);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void MoreToUncoverMarkerFollowsTheHiddenSolutionsOfEachNewDecision()
    {
        using (Game game = Game.Started())
        {
            game.Click("Aufgaben");
            game.Wait(1.1f);
            Take(game, "S_Select_Provider_Meso");
            // The marker follows each decision: none for the second decision, shown again for the
            // third because it has hidden solutions.
            Assert.DoesNotContain("MoreToUncover", game.Show());
            Take(game, "S_Find_Hosting_Model_Cloud");
            Assert.Contains("MoreToUncover", game.Show());
        }
    }

    [Fact]
    public void ReadStreamingAssetFileStripsCommentsAndThrowsForAMissingFile()
    {
        string path = Path.GetTempFileName();
        try
        {
            File.WriteAllLines(path, new[] { "// Kopf", "  { \"a\": 1, // eins", "  \"b\": \"x\" }  " });
            // Comment lines and trailing comments are removed and each line is trimmed, then the
            // lines are joined with no separator, so "  { \"a\": 1, // eins" gives "{ \"a\": 1,"
            // directly before "\"b\": \"x\" }".
            Assert.Equal("{ \"a\": 1,\"b\": \"x\" }", Helper.ReadStreamingAssetFile(path));
            // With false, the text is returned unchanged.
            Assert.Equal(File.ReadAllText(path), Helper.ReadStreamingAssetFile(path, false));
        }
        finally
        {
            File.Delete(path);
        }
        FileNotFoundException missing = Assert.Throws<FileNotFoundException>(() => Helper.ReadStreamingAssetFile("fehlt.jsonc"));
        // A relative name is resolved under streamingAssetsPath, and a missing file throws with
        // that full path in FileName.
        Assert.Equal(Path.Combine(Application.streamingAssetsPath, "fehlt.jsonc"), missing.FileName);
    }
}
