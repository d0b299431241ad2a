/*
 * Tests that drive a started Game through the browser program. Clicks on favourites and desktop
 * icons change the page the Player lists. Page queries are sent as JSON through the Player's
 * "query WebBrowser" command, and the checks look at the answers, the task-list buttons a query
 * reveals, the achievement popups and the errors that Game collects from the log. Each test builds
 * its own Game inside a using block, so the scene, the static state and the temporary data folder
 * are reset between tests.
 */
using System.Linq;
using SimpleWebBrowser;
using UnityEngine;
using Xunit;

public class BrowserTests
{
    /// <summary>
    /// The expected run of Show lines after the browser opens, in order. Each entry is the button
    /// object's name in brackets followed by its label, and the last entry is the page line for the
    /// start page that the browser loads.
    /// </summary>
    private static readonly string[] Favourites =
    {
        "[startpage_Button] startpage", "[Anleitung_Button] Anleitung", "[Anleitung Phase2_Button] Anleitung Phase2", "[Meso_Button] Meso",
        "[Green Hills_Button] Green Hills", "[FCorp_Button] FCorp", "[Suspicious Enterprises_Button] Suspicious Enterprises", "[MBI_Button] MBI",
        "[Bewertungen_Button] Bewertungen", "WebBrowser: Seite Websites/startpage.html",
    };

    /// <summary>What the Player lists, without the numbers.</summary>
    private static string[] Lines(Game game) =>
        game.Show().Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Select(l => l.Substring(l.IndexOf(". ") + 2)).ToArray();

    /// <summary>
    /// Builds the command text with the values spliced in unescaped, so type and param are expected
    /// to be plain identifiers. For example, type REVEAL_SOLUTION with param S_X gives query
    /// WebBrowser {"queryTypeString":"REVEAL_SOLUTION","queryParam":"S_X"}. When param is null, the
    /// queryParam key is left out.
    /// </summary>
    private static string Query(Game game, string type, string param = null) =>
        game.Commands.Run("query WebBrowser {\"queryTypeString\":\"" + type + "\"" + (param == null ? "" : ",\"queryParam\":\"" + param + "\"") + "}");

    [Fact]
    public void TheBrowserShowsTheFavouritesAndTheirPagesAndAnswersPageQueries()
    {
        using (Game game = Game.Started())
        {
            game.Click("Browser_Button");
            // Other visible objects are listed before the favourites, so SkipWhile drops
            // everything up to the first favourite. Take then compares exactly that many lines,
            // which makes order and labels count while later lines are ignored.
            Assert.Equal(Favourites, Lines(game).SkipWhile(l => l != Favourites[0]).Take(Favourites.Length));
            game.Click("Meso_Button");
            Assert.Contains("WebBrowser: Seite Websites/meso.html", game.Show());

            // The answer comes back as "Antwort: " plus the value and a newline; before phase two
            // the rating query answers P1.
            Assert.Equal("Antwort: P1\n", Query(game, "GET_RATING"));
            // Game.Find only searches active objects, so null here means the solution's task-list
            // button is not shown until the query reveals it.
            Assert.Null(Game.Find("S_Select_Provider_FCorp_Button"));
            Query(game, "REVEAL_SOLUTION", "S_Select_Provider_FCorp");
            Assert.NotNull(Game.Find("S_Select_Provider_FCorp_Button"));

            game.Click("Desktop_Button");
            // This waits just over a second after returning to the desktop before the next click,
            // the same pause Started and Decide use.
            game.Wait(1.1f);
            game.Click("Anleitung");
            string shown = game.Show();
            Assert.Contains("WebBrowser: Seite Websites/anleitung.html", shown);
            // Opening the manual from the desktop also pops up the Leseratte achievement, whose
            // title appears in the listing.
            Assert.Contains("Title: Leseratte", shown);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void BadPageQueriesAreLogged()
    {
        using (Game game = Game.Started())
        {
            game.Click("Browser_Button");
            Query(game, "REVEAL_SOLUTION", "S_Unbekannt");
            // Errors holds only messages logged as Error or Exception, one per bad query. An
            // unknown solution id, an unknown type with a param and an unknown type without one
            // therefore make three entries.
            Assert.Equal(new[] { "Bad JS query! Solution ID S_Unbekannt not found." }, game.Errors);
            Query(game, "LOG_MESSAGE", "Hallo");
            Assert.Equal("Bad JS query! Type LOG_MESSAGE not found.", game.Errors.Last());
            Query(game, "NO_SUCH_QUERY");
            Assert.Equal(3, game.Errors.Count);
        }
    }

    [Fact]
    public void ANodesPageJoinsTheFavouritesAtThatNodeOnlyWhenRevealed()
    {
        using (Game game = Game.Started())
        {
            // The page is marked revealed before the game reaches its node, yet the next check
            // shows it stays out of the favourites until that node is decided.
            Game.Global<ProgramSupervisor>().Browser.websites["Servicemodelle"].revealed = true;
            game.Decide("S_Select_Provider_Meso");
            game.Click("Browser_Button");
            Assert.DoesNotContain("[Servicemodelle_Button]", game.Show());
            game.Decide("S_Find_Hosting_Model_Provider");
            game.Click("Browser_Button");
            Assert.Contains("[Servicemodelle_Button] Servicemodelle", game.Show());
            game.Click("Servicemodelle_Button");
            Assert.Contains("WebBrowser: Seite Websites/servicemodelle.html", game.Show());
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void InPhaseTwoTheRatingQueryGetsTheRatingsAndTheSecondManualAppears()
    {
        using (Game game = Game.Started())
        {
            // Before phase two the second manual's desktop icon is not listed.
            Assert.DoesNotContain("[Anleitung Phase2]", game.Show());
            game.Click("Aufgaben");
            game.Wait(1.1f);
            game.Click("Phase2Button");
            game.Wait(0.1f);
            game.Click("Anleitung Phase2");
            Assert.Contains("WebBrowser: Seite Websites/anleitung_phase2.html", game.Show());
            string response = Query(game, "GET_RATING");
            StoryPhaseTwo phaseTwo = Game.Global<StoryPhaseTwo>();
            // The JSON after the "Antwort: " prefix is read into Ratings, so that its average and
            // its five entries can be compared with the phase-two story's own values.
            Ratings ratings = JsonUtility.FromJson<Ratings>(response.Substring("Antwort: ".Length));
            Assert.Equal(phaseTwo.Rating, ratings.avg);
            Assert.Equal(phaseTwo.Ratings, ratings.ratings);
            Assert.Equal(5, ratings.ratings.Length);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void AnAchievementPopsUpOnceAndTheAchievementsPageListsAllWithTheUnlockedDescriptions()
    {
        using (Game game = Game.Started())
        {
            game.Click("Anleitung");
            Assert.Contains("Title: Leseratte", game.Show());
            // Six seconds is long enough for the popup to go, and reading the manual a second time
            // does not bring it back.
            game.Wait(6f);
            Assert.DoesNotContain("Leseratte", game.Show());
            game.Click("Desktop_Button");
            game.Wait(1.1f);
            game.Click("Anleitung");
            Assert.DoesNotContain("Leseratte", game.Show());

            game.Click("Menü");
            game.Click("Erfolge");
            // All four achievements are listed by title, but only the unlocked one shows its
            // description line.
            Assert.Equal(new[] { "Title: Leseratte", "Description: Du hast die Anleitung gelesen.", "Title: Mieter", "Title: Wolkenreiter", "Title: Online" },
                Lines(game).Where(l => l.StartsWith("Title: ") || l.StartsWith("Description: ")));
            Assert.Empty(game.Errors);
        }
    }

    [Theory]
    [InlineData("S_Find_Hosting_Model_Provider", "Mieter")]
    [InlineData("S_Find_Hosting_Model_Cloud", "Wolkenreiter")]
    public void TheHostingAndCloudNodesAndPhaseTwoUnlockTheirAchievements(string model, string title)
    {
        using (Game game = Game.Started())
        {
            game.Decide("S_Select_Provider_Meso");
            game.Decide(model);
            Assert.Contains("Title: " + title, game.Show());
            // The six-second wait lets the first popup close before phase two starts, so the later
            // Online title comes from the new popup.
            game.Wait(6f);
            game.Click("Phase2Button");
            game.Wait(0.1f);
            Assert.Contains("Title: Online", game.Show());
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void TheSampleHandlerAnswersEachPageQuery()
    {
        using (Game game = Game.Started())
        {
            GameObject page = new GameObject("SamplePage");
            WebBrowser browser = page.AddComponent<WebBrowser>();
            page.AddComponent<SampleJSQueryHandler>().MainBrowser = browser;
            // The page object is built outside the scene, so one frame is stepped before the query
            // is sent, as Game's constructor does after building the scene.
            Engine.Step(Commands.FrameTime);
            browser.SendJSQuery("{\"queryTypeString\":\"GET_RATING\"}");
            Assert.Equal("My response: OK", browser.Response);
            Assert.Empty(game.Errors);
        }
    }
}
