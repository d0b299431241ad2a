/*
 * Tests that open the chat program in a started Game and check the contact list, the pictures, the
 * unread marks and the taskbar button's count and image. They also check how answers are cycled,
 * chosen and hidden by group, and which chats a decision or a prerequisite brings in. The helpers
 * read contacts either from the Player's Show text or from the live ContactList transform, so the
 * chat must be open when they run.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChatTests
{
    /// <summary>
    /// Keeps only the listed clones of the contact button and cuts each line after the closing
    /// bracket and its following space. For example, "4. [ContactButton(Clone)] Name" becomes
    /// "Name".
    /// </summary>
    private static string[] Contacts(Game game) =>
        game.Show().Split('\n').Where(l => l.Contains("[ContactButton(Clone)]")).Select(l => l.Substring(l.IndexOf(']') + 2)).ToArray();

    /// <summary>
    /// Game.Get finds only the active Chat object, and First throws when no child's first
    /// TextMeshPro text equals the name, so this needs the chat open and the contact listed.
    /// </summary>
    private static Transform Contact(string name) =>
        Game.Get<ChatProgram>("Chat").ContactList.transform.Cast<Transform>().First(c => c.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == name);

    [Fact]
    public void TheNodesContactsShowWithPicturesAndReadingAChatClearsItsUnreadMark()
    {
        using (Game game = Game.Started())
        {
            // The taskbar label is the unread count, here one, and the picture is Chat. Once the
            // chat is read, the label is empty and the picture becomes "Chat aktiv".
            Assert.Contains("[Chat_Button] 1 (Bild: Chat)\n", game.Show());
            game.Click("Chat_Button");
            Assert.Equal(new[] { "Jonas Lindner", "Paul Seidel" }, Contacts(game));
            // The sprite name equals the contact name because the stub's Sprite.Create names each
            // sprite after its texture.
            Assert.Equal("Jonas Lindner", Contact("Jonas Lindner").Find("Picture").GetComponent<Image>().sprite.name);
            Assert.Equal("Paul Seidel", Contact("Paul Seidel").Find("Picture").GetComponent<Image>().sprite.name);
            Assert.True(Contact("Jonas Lindner").Find("UnreadIndicator").gameObject.activeSelf);

            game.Click("Jonas Lindner");
            string shown = game.Show();
            Assert.Contains("Text: Hallo und willkommen an Bord! Ich bin Jonas, der Gründer von PictureIT.", shown);
            Assert.Contains("Text: Als Erstes brauchen wir einen Hosting-Anbieter. Die Anbieter findest du im Browser.", shown);
            Assert.Contains("[Chat_Button]  (Bild: Chat aktiv)\n", shown);
            Assert.False(Contact("Jonas Lindner").Find("UnreadIndicator").gameObject.activeSelf);

            // Paul's chat opens with the player's own message and never counted as unread.
            game.Click("Paul Seidel");
            shown = game.Show();
            Assert.Contains("Text: Hallo Paul, kannst du mir bei der Wahl des Anbieters helfen?", shown);
            Assert.DoesNotContain("Hallo und willkommen an Bord!", shown);
            Assert.Contains("[Chat_Button]  (Bild: Chat aktiv)\n", shown);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void AnswersCycleAddTheirFiltersGoOnAndHideTheOthersOfTheirGroup()
    {
        using (Game game = Game.Started())
        {
            game.Decide("S_Select_Provider_Meso");
            game.Click("Chat_Button");
            game.Click("Julia Sommer");
            Assert.Contains("Text: Worauf sollen wir beim Budget achten?", game.Show());
            // The group's answers are offered one at a time. Next moves from the first to the
            // second and then wraps back to the first, and Previous wraps back to the second, so
            // the click below gives the pay-per-use answer.
            Assert.Contains("[AnswerButton] Ich möchte feste monatliche Kosten.", game.Show());
            game.Click("NextAnswer");
            Assert.Contains("[AnswerButton] Wir sollten nur zahlen, was wir nutzen.", game.Show());
            game.Click("NextAnswer");
            Assert.Contains("[AnswerButton] Ich möchte feste monatliche Kosten.", game.Show());
            game.Click("PreviousAnswer");
            game.Click("AnswerButton");

            string shown = game.Show();
            Assert.Contains("Text: Wir sollten nur zahlen, was wir nutzen.", shown);
            Assert.Contains("Text: Dann schau dir die Cloud an. Dort zahlen wir nach Verbrauch.", shown);
            Assert.Contains("Text: Sag mir Bescheid, wenn du dich entschieden hast.", shown);
            // Only the reply that matches the chosen answer is shown; the other branch's reply and
            // the unchosen answer both stay hidden.
            Assert.DoesNotContain("Dann passt ein Hosting-Provider", shown);
            Assert.DoesNotContain("Ich möchte feste monatliche Kosten.", shown);
            Assert.Contains("[AnswerButton] Danke für den Tipp!", shown);
            // The indicator area seems to hold one child per answer still on offer: three now, and
            // one after the next choice hides its group.
            Assert.Equal(3, Game.Find("AnswerIndicatorArea").transform.childCount);

            game.Click("AnswerButton");
            // "Danke, das hilft mir sehr." shares the group of the answer given.
            Assert.Contains("[AnswerButton] Bis später!", game.Show());
            Assert.Equal(1, Game.Find("AnswerIndicatorArea").transform.childCount);
            game.Click("AnswerButton");
            shown = game.Show();
            Assert.Contains("Text: Gern geschehen. Viel Erfolg!", shown);
            // After the last answer no answer button is left and the hidden answer is not shown
            // either.
            Assert.DoesNotContain("[AnswerButton]", shown);
            Assert.DoesNotContain("Danke, das hilft mir sehr.", shown);
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void ANodeChangeBringsItsChatsWithASoundAndAMessageRevealsItsSolution()
    {
        using (Game game = Game.Started())
        {
            // Array.Find gives null when no sound has that name, and the following .source then
            // throws.
            AudioSource chatSound = Array.Find(Game.Global<AudioManager>().sounds, s => s.name == "ChatNotification").source;
            game.Decide("S_Select_Provider_Meso");
            // The mail sound is exclusive: the chat sound follows it.
            game.Wait(0.7f);
            // The 0.7-second wait covers the mail sound, so the chat sound is playing by then.
            Assert.True(chatSound.isPlaying);
            // After the provider decision the taskbar counts two unread chats.
            Assert.Contains("[Chat_Button] 2 (Bild: Chat)\n", game.Show());

            game.Decide("S_Find_Hosting_Model_Cloud");
            game.Click("Chat_Button");
            // After the cloud decision the contact list holds only the one new chat.
            Assert.Equal(new[] { "Lukas Brandt" }, Contacts(game));
            Assert.Equal("Lukas Brandt", Contact("Lukas Brandt").Find("Picture").GetComponent<Image>().sprite.name);
            // Opening that chat is what reveals the hybrid solution, whose button is absent from
            // the active objects until then.
            Assert.Null(Game.Find("S_Cloud_Hosting_Model_Hybrid_Button"));
            game.Click("Lukas Brandt");
            Assert.NotNull(Game.Find("S_Cloud_Hosting_Model_Hybrid_Button"));
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void AChosenAnswerIsNotOfferedAgainNorAreTheOthersOfItsGroup()
    {
        using (Game game = Game.Started())
        {
            game.Click("Chat_Button");
            game.Click("Jonas Lindner");
            game.Click("AnswerButton");
            string shown = game.Show();
            Assert.Contains("Text: Super, ich bin gespannt!", shown);
            // The first chat offers one answer; once it is chosen, neither it nor its group is
            // offered again.
            Assert.DoesNotContain("[AnswerButton]", shown);

            game.Click("Paul Seidel");
            Assert.Contains("[AnswerButton] Danke, dann vergleiche ich Meso und Green Hills.", game.Show());
            game.Click("AnswerButton");
            shown = game.Show();
            Assert.Contains("Text: Gern. Melde dich, wenn du Fragen hast.", shown);
            Assert.DoesNotContain("[AnswerButton]", shown);
            Assert.Empty(game.Errors);
        }
    }

    [Theory]
    [InlineData("S_Find_Hosting_Model_Cloud", "S_Cloud_Hosting_Model_Public", new[] { "Jonas Lindner", "Julia Sommer" })]
    [InlineData("S_Find_Hosting_Model_Provider", "S_Hosting_Provider_Service_Model_Shared", new[] { "Jonas Lindner" })]
    public void AChatWithAPrerequisiteShowsOnlyWhenItsSolutionWasTaken(string model, string variant, string[] contacts)
    {
        using (Game game = Game.Started())
        {
            game.Decide("S_Select_Provider_Meso");
            game.Decide(model);
            game.Decide(variant);
            game.Click("Chat_Button");
            // The cloud path with the public variant lists a second contact, while the provider
            // path with the shared variant lists only the first. The chat that needs a taken
            // solution appears only where that solution was decided.
            Assert.Equal(contacts, Contacts(game));
            Assert.Empty(game.Errors);
        }
    }
}
