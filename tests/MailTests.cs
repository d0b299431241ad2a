/*
 * Drives the game's mail program through the Game harness with clicks, decisions and waits, then
 * checks the Show text dump, the unread count on the taskbar icon and the errors logged. MailList
 * pulls the inbox rows out of that dump, so a test can compare the visible list in order. The
 * tests cover reading mails, the spam and sent folders, mails that arrive after story decisions
 * and their sound, sorting by date, the notification preview and the sound manager. Each test
 * starts a fresh game inside a using block, so the game is disposed even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MailTests
{
    /// <summary>
    /// Keeps only the dump lines of cloned mail entries and cuts everything up to the closing
    /// bracket and the space after it, so "[EMailEntry(Clone)] Subject | time | sender" becomes
    /// "Subject | time | sender". While a mail is open no entries are dumped, so the result is
    /// empty then.
    /// </summary>
    private static string[] MailList(Game game) =>
        game.Show().Split('\n').Where(l => l.Contains("[EMailEntry(Clone)]")).Select(l => l.Substring(l.IndexOf(']') + 2)).ToArray();

    [Fact]
    public void OpeningAMailShowsItMarksItReadRevealsItsSolutionAndSpamMovesIt()
    {
        using (Game game = Game.Started())
        {
            // The taskbar button's label carries the unread count: three unread mails at start.
            Assert.Contains("[E-Mail_Button] 3", game.Show());
            game.Click("E-Mail_Button");
            // The rows are expected newest first; all three start mails share one day, so their
            // clock times decide the order.
            Assert.Equal(new[]
            {
                "Tipp: FCorp | 18.08.2025,  10:05 | Von: Jonas Lindner",
                "Willkommen bei PictureIT | 18.08.2025,  08:30 | Von: Jonas Lindner",
                "Sie haben gewonnen!!! | 18.08.2025,  03:12 | Von: Gewinnspiel-Team",
            }, MailList(game));

            // Opening the tip mail shows its fields, lowers the unread count from 3 to 2 and
            // creates the hidden provider solution's button, which Find then sees in the scene.
            game.ClickLine("Tipp: FCorp");
            string shown = game.Show();
            Assert.Contains("Header: Tipp: FCorp", shown);
            Assert.Contains("From: Von: Jonas Lindner", shown);
            Assert.Contains("To: An: admin@pictureit.de", shown);
            Assert.Contains("Content: Seite EMail/FCorp_Tipp.html", shown);
            Assert.Contains("[E-Mail_Button] 2", shown);
            Assert.Empty(MailList(game));
            Assert.NotNull(Game.Find("S_Select_Provider_FCorp_Button"));

            // Each click toggles the mail between spam and inbox, flipping both the button label
            // and the status text, so three clicks leave the mail in spam.
            game.Click("SpamButton");
            shown = game.Show();
            Assert.Contains("[SpamButton] Kein Spam", shown);
            Assert.Contains("Text: In den Spam-Ordner verschoben", shown);
            game.Click("SpamButton");
            Assert.Contains("Text: In den Posteingang verschoben", game.Show());
            game.Click("SpamButton");
            Assert.Contains("Text: In den Spam-Ordner verschoben", game.Show());
            // Back in the inbox only the two other mails remain; the moved mail is listed only
            // under Spam, and Gesendet is empty.
            game.Click("BackButton");
            Assert.Equal(2, MailList(game).Length);
            Assert.DoesNotContain(MailList(game), m => m.StartsWith("Tipp: FCorp"));
            game.Click("Spam");
            Assert.Single(MailList(game), m => m.StartsWith("Tipp: FCorp"));
            game.Click("Gesendet");
            Assert.Empty(MailList(game));

            game.Click("Posteingang");
            game.ClickLine("Willkommen bei PictureIT");
            game.Click("BackButton");
            // With the welcome mail now read, hiding read mails leaves only the unread prize mail;
            // a second click shows both again, and the count of 1 is that one unread mail.
            game.Click("GeleseneAusblenden");
            Assert.Equal(new[] { "Sie haben gewonnen!!! | 18.08.2025,  03:12 | Von: Gewinnspiel-Team" }, MailList(game));
            game.Click("GeleseneAusblenden");
            Assert.Equal(2, MailList(game).Length);
            Assert.Contains("[E-Mail_Button] 1", game.Show());
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void MailsArriveForTheNodeWithSoundOnlyOnceAndThePhaseTwoMailOnlyAtStoryEnd()
    {
        using (Game game = Game.Started())
        {
            // Looks up the mail notification's AudioSource by name in the AudioManager's sounds,
            // so isPlaying can be checked directly.
            AudioSource mailSound = Array.Find(Game.Global<AudioManager>().sounds, s => s.name == "EMailNotification").source;
            // No decision has been taken yet, so no mail has arrived and the sound is silent.
            game.Wait(0.5f);
            Assert.False(mailSound.isPlaying);
            game.Decide("S_Select_Provider_Meso");
            Assert.True(mailSound.isPlaying);
            game.Click("E-Mail_Button");
            // The first node's mails stay once; the Green Hills mail needs its solution.
            Assert.Equal(new[] { "Provider oder Cloud?", "Tipp: FCorp", "Willkommen bei PictureIT", "Sie haben gewonnen!!!" },
                MailList(game).Select(m => m.Split(" | ")[0]));
            // Four unread: the newly arrived mail plus the three unread start mails.
            Assert.Contains("[E-Mail_Button] 4", game.Show());

            // The browser's service-model button appears only after the matching mail has been
            // opened.
            game.Decide("S_Find_Hosting_Model_Provider");
            game.Click("Browser_Button");
            Assert.DoesNotContain("[Servicemodelle_Button]", game.Show());
            game.Click("E-Mail_Button");
            game.ClickLine("Servicemodelle beim Provider");
            game.Click("Browser_Button");
            Assert.Contains("[Servicemodelle_Button] Servicemodelle", game.Show());

            // After this decision the security mail sorts first, while the mail that marks the
            // story's end is still absent.
            game.Decide("S_Hosting_Provider_Service_Model_Shared");
            game.Click("E-Mail_Button");
            Assert.Equal("Sicherheit geht vor", MailList(game)[0].Split(" | ")[0]);
            Assert.DoesNotContain(MailList(game), m => m.StartsWith("Wir sind online!"));

            // The security decision ends the story: its mail arrives dated later than all others
            // and sorts first, giving seven mails.
            game.Decide("S_Security_Check_Select_Contractor_Self");
            game.Click("E-Mail_Button");
            Assert.Equal("Wir sind online! | 22.08.2025,  09:00 | Von: Jonas Lindner", MailList(game)[0]);
            Assert.Equal(7, MailList(game).Length);
            Assert.Empty(game.Errors);
        }
    }

    [Theory]
    [InlineData("S_Select_Provider_Meso", false)]
    [InlineData("S_Select_Provider_GreenHills", true)]
    public void AMailWithAPrerequisiteArrivesOnlyWhenItsSolutionWasTaken(string solutionId, bool arrives)
    {
        using (Game game = Game.Started())
        {
            game.Decide(solutionId);
            game.Click("E-Mail_Button");
            // Only the green provider decision delivers the green-power mail; the Meso row checks
            // that another provider brings none.
            Assert.Equal(arrives, MailList(game).Any(m => m.StartsWith("Grüner Strom für Ihre Server")));
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void APhaseOneMailTakesTheCurrentDayKeepsItsClockTimeAndSortsByDate()
    {
        using (Game game = Game.Started())
        {
            // The story clock is set to late evening of a later day before the decision. The new
            // mail takes that day's date but keeps its own morning clock time, as the expected row
            // shows.
            Game.Global<StoryPhaseOne>().CurrentDateTime = new DateTime(2025, 9, 1, 23, 59, 0);
            game.Decide("S_Select_Provider_Meso");
            game.Click("E-Mail_Button");
            // 02.09. is later than 18.08. although it sorts first as text.
            Assert.Equal("Provider oder Cloud? | 02.09.2025,  09:00 | Von: Paul Seidel", MailList(game)[0]);
            // The start tip mail stays second, so sorting compares real dates rather than the row
            // text.
            Assert.Equal("Tipp: FCorp | 18.08.2025,  10:05 | Von: Jonas Lindner", MailList(game)[1]);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void TheNotificationShowsTheSenderAndAPreviewCutAtTheLastSpaceAndOpensTheMail()
    {
        using (Game game = Game.Started())
        {
            // The preview puts the sender after the header and the mail text after a separator,
            // cut at a space and ended with " ...".
            Assert.Contains("[MessagePreview] Neue Nachricht von Jonas Lindner | Willkommen! Hallo und willkommen im Team von PictureIT! "
                + "Unsere Foto-Plattform soll bald online gehen. Du entscheidest, wo und wie ...\n", game.Show());
            // Five seconds later the first preview has gone and the prize mail's preview is shown.
            game.Wait(5f);
            // The 130th character falls inside "Ihre": the word is dropped.
            Assert.Contains("[MessagePreview] Neue Nachricht von Gewinnspiel-Team | Herzlichen Glückwunsch! Sie haben ein neues Smartphone "
                + "gewonnen! Klicken Sie einfach auf den Link und geben Sie Ihr Passwort und ...\n", game.Show());
            // Clicking the preview opens the mail program, seen by its inbox folder button.
            game.Click("MessagePreview");
            Assert.Contains("[Posteingang] Posteingang", game.Show());
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void ASoundPlaysByNameAnUnknownOneIsLoggedAndAnExclusiveOneMakesTheNextWait()
    {
        using (Game game = Game.Started())
        {
            AudioManager audio = Game.Global<AudioManager>();
            AudioSource Source(string name) => Array.Find(audio.sounds, s => s.name == name).source;
            var logs = new List<string>();
            // Captures log messages so the unknown-sound message can be found; the finally block
            // removes the handler so it does not outlive this test.
            Application.LogCallback log = (condition, stackTrace, type) => logs.Add(condition);
            Application.logMessageReceived += log;
            // Half a second passes first, so no sound is playing when the checks begin.
            game.Wait(0.5f);
            try
            {
                // An unknown name only logs a message and plays nothing.
                audio.PlaySound("Fanfare");
                Assert.Contains("Sound Fanfare cant play!", logs);
                Assert.DoesNotContain(audio.sounds, s => s.source.isPlaying);

                audio.PlaySound("ChatNotification");
                Assert.True(Source("ChatNotification").isPlaying);
                game.Wait(0.6f);

                // While the mail sound plays, a requested chat sound does not start; once the mail
                // sound has ended after 0.6 s, the chat sound is playing.
                audio.PlaySound("EMailNotification");
                audio.PlaySound("ChatNotification");
                Assert.False(Source("ChatNotification").isPlaying);
                game.Wait(0.6f);
                Assert.False(Source("EMailNotification").isPlaying);
                Assert.True(Source("ChatNotification").isPlaying);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void AMailMovedToSpamStaysOutOfTheInboxAfterTheNextDecision()
    {
        using (Game game = Game.Started())
        {
            game.Click("E-Mail_Button");
            game.ClickLine("Sie haben gewonnen!!!");
            game.Click("SpamButton");
            game.Click("BackButton");
            // The decision adds new mails, yet the prize mail moved to spam stays out of the
            // inbox, and the spam folder holds exactly that one mail.
            game.Decide("S_Select_Provider_Meso");
            game.Click("E-Mail_Button");
            Assert.DoesNotContain(MailList(game), m => m.StartsWith("Sie haben gewonnen!!!"));
            game.Click("Spam");
            Assert.Single(MailList(game));
        }
    }
}
