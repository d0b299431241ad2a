/*
 * Runs a scripted messenger. For the current story node it lists contacts whose chats are active
 * and whose prerequisite event has happened, loads each chat from JSON, and counts contacts with
 * unread messages. Opening a contact replays messages already shown, then walks the chat script
 * from where it stopped, printing ordinary messages that pass the chat's filter tags until it
 * reaches an answer. The run of answers there becomes a carousel of options; picking one prints
 * it, adds its tags to the filter and reruns ShowChat from after it. Messages can reveal story
 * solutions and carry a numberFilter that hides other answers sharing that number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using TMPro;
using System.Linq;
using SerializableData;

public class ChatProgram : MonoBehaviour
{
    private ProgramSupervisor ProgramSupervisor;
    public GameObject ButtonPrefab, AnswerIndicator, MessagePrefab, ChatHeader, ContactList, Content;
    public ScrollRect ScrollRectInstance;
    /// <summary>
    /// Answer UI parts, shown by CreateAnswerOptions and hidden by ResetAnswers.
    /// </summary>
    public GameObject AnswerButton, AnswerIndicatorArea, AnswerIndicatorPrefab, NextAnswer, PreviousAnswer, Box, Text;
    public Sprite Textleft;
    public Sprite PictureAndi, PictureNiklas, PictureMartin;
    public Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();
    public Button lastClickd;
    /// <summary>
    /// Chats of the contacts currently listed, keyed by contact name; ShowActiveChats reloads them
    /// from JSON, so their progress starts over.
    /// </summary>
    private Dictionary<string, Chat> activeChats = new Dictionary<string, Chat>();
    /// <summary>
    /// Contact whose chat is on screen; an empty string means none and forces ShowChat to rebuild.
    /// </summary>
    private string currentContact = "";
    private Chat currentChat = new Chat();
    private List<ChatMessage> answerOptions = new List<ChatMessage>();
    /// <summary>
    /// Index into answerOptions that may run negative or past the end; every use wraps it, e.g.
    /// with 3 options answerId -1 gives ((-1 % 3) + 3) % 3 = 2.
    /// </summary>
    private int answerId = 0;
    private List<GameObject> answerIndicators;
    /// <summary>
    /// numberFilter values of messages shown so far in the open chat; an answer whose number is in
    /// here is hidden.
    /// </summary>
    private HashSet<int> shownNumberFilters = new HashSet<int>();
    [System.NonSerialized]
    public MessageIndicatorController UnreadMessagesController;
    /// <summary>
    /// Counts listed contacts whose unread indicator is on and whose first message is not from the
    /// player.
    /// </summary>
    private int numUnreadChats = 0;
    private ChatList chatList;
    private StoryPhaseOne storyManager;

    // Start is called before the first frame update
    private void Start()
    {
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.Chat = this;
        storyManager = ProgramSupervisor.StoryManager;
        chatList = JsonUtility.FromJson<ChatList>(Helper.ReadStreamingAssetFile(GameConfiguration.GameSettings.GameConfig.PATH_CHATS, true));

        ShowActiveChats(storyManager.CurrentProblem.id);

        // Next and previous only move answerId; ShowAnswers wraps it, so the carousel loops.
        NextAnswer.GetComponent<Button>().onClick.AddListener(() =>
        {
            answerId++;
            ShowAnswers();
        });

        PreviousAnswer.GetComponent<Button>().onClick.AddListener(() =>
        {
            answerId--;
            ShowAnswers();
        });

        // Publishes the count that ShowActiveChats computed above.
        UnreadMessagesController.SetUnreadMessagesIndicator(numUnreadChats);
        ProgramSupervisor.StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;
    }

    private void OnStoryNodeChanged(string newNodeId)
    {
        ShowActiveChats(newNodeId);

        //empty shownNumberFilters
        shownNumberFilters.Clear();

        // The sound plays only when the rebuilt list has unread chats.
        if (numUnreadChats > 0) FindObjectOfType<AudioManager>().PlaySound("ChatNotification");
    }

    public void ShowActiveChats(string currentStoryNodeId)
    {
        // The list is rebuilt from scratch: counter, chat objects and contact buttons, and
        // ResetChat then clears the open chat.
        activeChats.Clear();
        numUnreadChats = 0;
        foreach (Transform child in ContactList.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (StoryNodeChat chatsPerNode in chatList.ChatsPerNode)
        {
            if (chatsPerNode.activeStoryNode.Equals(currentStoryNodeId))
            {
                foreach (ChatData chatData in chatsPerNode.activeChats)
                {
                    // prereqSolution is looked up in the story event history; null means no
                    // prerequisite.
                    if (chatData.prereqSolution == null || storyManager.EventHistory.Contains(chatData.prereqSolution))
                    {
                        Chat chat = JsonUtility.FromJson<Chat>(Helper.ReadStreamingAssetFile(chatData.ChatJSONPath, true));
                        // Add throws if two active chats of one node share a contact name.
                        activeChats.Add(chatData.ContactName, chat);

                        GameObject button = Instantiate(ButtonPrefab);
                        button.GetComponentInChildren<TextMeshProUGUI>().text = chatData.ContactName;
                        button.transform.SetParent(ContactList.transform);
                        button.transform.localScale = Vector3.one;

                        // A fixed set of contact names gets a portrait sprite; other names keep
                        // the prefab's picture.
                        switch (chatData.ContactName)
                        {
                            case "Jonas Lindner":
                                button.transform.Find("Picture").gameObject.GetComponent<Image>().sprite = PictureAndi;
                                break;
                            case "Paul Seidel":
                                button.transform.Find("Picture").gameObject.GetComponent<Image>().sprite = PictureMartin;
                                break;
                            case "Lukas Brandt":
                                button.transform.Find("Picture").gameObject.GetComponent<Image>().sprite = PictureNiklas;
                                break;
                            case "Julia Sommer":
                                _ = button.transform.Find("Picture").gameObject;
                                break;
                        }

                        button.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            // set unread message indiccator
                            GameObject UnreadMessagesIndicator = button.transform.Find("UnreadIndicator").gameObject;
                            // The count drops only if the indicator is still on and the first
                            // message is not from the player, matching the increment below; the
                            // Sender check ignores case.
                            if (!chat.Messages[0].Sender.ToLower().Equals("me") && UnreadMessagesIndicator.activeInHierarchy)
                                UnreadMessagesController.SetUnreadMessagesIndicator(--numUnreadChats);
                            UnreadMessagesIndicator.SetActive(false);

                            ShowChat(chatData.ContactName);
                            lastClickd = button.GetComponent<Button>();
                        });

                        // When unread is false, which is its default and is not read from JSON,
                        // the indicator is switched on.
                        if (!chatData.unread)
                        {
                            button.transform.Find("UnreadIndicator").gameObject.SetActive(true);
                            if (!chat.Messages[0].Sender.ToLower().Equals("me"))
                                UnreadMessagesController.SetUnreadMessagesIndicator(++numUnreadChats);
                        }
                    }

                }
            }

        }

        // ResetChat clears currentContact, so the next click on any contact rebuilds its view.
        ResetChat();
    }

    private void ResetChat()
    {
        ResetAnswers();
        currentContact = "";
        List<GameObject> toDelete = new List<GameObject>();
        foreach (Transform msg in Content.transform)
        {
            toDelete.Add(msg.gameObject);
        }

        toDelete.ForEach(msg => Destroy(msg));
    }

    private void ShowChat(string contactName)
    {
        // Clicking the contact already open only scrolls; ResetChat or the answer button clears
        // currentContact to force a rebuild.
        if (!contactName.Equals(currentContact))
        {
            ResetChat();

            //empty shownNumberFilters
            shownNumberFilters.Clear();

            currentChat = activeChats[contactName];
            currentContact = contactName;

            // Replaying through CreateMessage refills the cleared shownNumberFilters and adds no
            // duplicates to AlreadySent.
            if (currentChat.currentMessageId != 0)
            {
                currentChat.AlreadySent.ForEach(msg => CreateMessage(msg));
            }

            // Resumes at currentMessageId and stops at the end of the script or at the first
            // visible answer, where the break leaves the id pointing at that answer.
            while (currentChat.currentMessageId < currentChat.Messages.Count)
            {
                currentChat.currentMessage = currentChat.Messages[currentChat.currentMessageId];
                // A message shows only if its Filter contains every active filter tag; with no
                // tags active, all messages pass. An answer of a group already answered is passed over.
                if ((currentChat.currentFilter.Count == 0 || currentChat.currentMessage.Filter.Intersect(currentChat.currentFilter).Count() == currentChat.currentFilter.Count)
                    && !(currentChat.currentMessage.IsAnswer && shownNumberFilters.Contains(currentChat.currentMessage.numberFilter)))
                {
                    if (currentChat.currentMessage.IsAnswer)
                    {
                        CreateAnswerOptions();
                        break;
                    }
                    else
                    {
                        CreateMessage(currentChat.currentMessage);
                    }
                }
                //increment the id since the currentMessage already has been sent
                currentChat.currentMessageId++;
            }
        }

        //scroll to the last added message
        StartCoroutine(scrollToEnd(0.1f));

    }

    /// <summary>
    /// Waits before scrolling; a verticalNormalizedPosition of 0 is the bottom of the ScrollRect.
    /// </summary>
    private IEnumerator scrollToEnd(float sec)
    {
        yield return new WaitForSeconds(sec);
        ScrollRectInstance.verticalNormalizedPosition = 0f;
    }

    private void CreateAnswerOptions()
    {
        ResetAnswers();
        // Uses a local copy of the index, so currentChat.currentMessageId stays on the first
        // answer until one is picked.
        int currentMessageId = currentChat.currentMessageId;
        ChatMessage currentMessage = currentChat.currentMessage;

        // Collects the consecutive run of answers starting at the current message, e.g. answers at
        // 4, 5 and 6 followed by a plain message at 7 give up to three options; the loop ends at
        // the first non-answer or the end of the script.
        while (currentMessage.IsAnswer)
        {
            if (currentChat.currentFilter.Count == 0 || currentMessage.Filter.Intersect(currentChat.currentFilter).Count() == currentChat.currentFilter.Count)
            {
                // Remembers where each option sits, so choosing it resumes after it.
                currentMessage.MessageId = currentMessageId;

                // if the number isn't equal to zero, and is not in the shownNumberFilters then add it to the answerOptions
                if (currentMessage.numberFilter == 0 || !shownNumberFilters.Contains(currentMessage.numberFilter))
                {
                    answerOptions.Add(currentMessage);
                }
            }

            currentMessageId++;
            if (currentMessageId >= currentChat.Messages.Count) break;
            currentMessage = currentChat.Messages[currentMessageId];
        }

        answerId = 0;
        answerIndicators = new List<GameObject>();
        for (int i = 0; i < answerOptions.Count; i++)
        {
            GameObject indicator = Instantiate(AnswerIndicatorPrefab);
            indicator.transform.SetParent(AnswerIndicatorArea.transform, false);
            answerIndicators.Add(indicator);
        }

        //select the first option
        answerIndicators[0].GetComponent<Image>().color = new Color(0, 0.474f, 0.808f, 1f);

        AnswerButton.SetActive(true);
        NextAnswer.SetActive(true);
        PreviousAnswer.SetActive(true);
        AnswerIndicatorArea.SetActive(true);
        Box.SetActive(true);
        Text.SetActive(true);

        // ResetAnswers removed all earlier listeners, so this is the only handler on the button.
        AnswerButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ChatMessage answer = answerOptions[((answerId % answerOptions.Count) + answerOptions.Count) % answerOptions.Count];
            // CreateMessage records the answer's numberFilter, so when ShowChat resumes after it,
            // e.g. at index 6 for an answer at 5, sibling answers with the same nonzero number are
            // skipped.
            CreateMessage(answer);

            // The loop in ShowChat then goes on after the chosen answer, and the following
            // messages are filtered by the tags it adds; each tag is kept once.
            currentChat.currentMessageId = answer.MessageId + 1;
            currentChat.currentFilter.AddRange(answer.AddsFilter.Except(currentChat.currentFilter));

            ResetAnswers();

            // Clearing the contact lets ShowChat replay the chat and go on past the answer.
            string contact = currentContact;
            currentContact = "";
            ShowChat(contact);

        });
        ShowAnswers();
    }

    /// <summary>
    /// Dims every indicator, highlights the one at the wrapped answerId and shows that option's
    /// text on the answer button.
    /// </summary>
    private void ShowAnswers()
    {
        foreach (GameObject indicator in answerIndicators)
        {
            indicator.GetComponent<Image>().color = new Color(0.3f, 0.4f, 0.6f, 0.5f);
        }
        answerIndicators[((answerId % answerOptions.Count) + answerOptions.Count) % answerOptions.Count].GetComponent<Image>().color = new Color(0.886f, 0.118f, 0.475f, 1f);

        AnswerButton.GetComponentInChildren<TextMeshProUGUI>().text = answerOptions[((answerId % answerOptions.Count) + answerOptions.Count) % answerOptions.Count].Content;
    }

    /// <summary>
    /// Hides the answer UI and drops the button's listeners and the option list; it runs before new
    /// options are built and after one is picked.
    /// </summary>
    private void ResetAnswers()
    {
        AnswerButton.GetComponent<Button>().onClick.RemoveAllListeners();
        AnswerButton.SetActive(false);
        NextAnswer.SetActive(false);
        PreviousAnswer.SetActive(false);
        Box.SetActive(false);
        Text.SetActive(false);
        foreach (Transform child in AnswerIndicatorArea.transform)
        {
            Destroy(child.gameObject);
        }
        AnswerIndicatorArea.SetActive(false);
        answerOptions = new List<ChatMessage>();
    }

    /// <summary>
    /// The prefab's first two TextMeshPro children both get the content; only a Sender of exactly
    /// Me is aligned right, while ShowActiveChats compares me ignoring case.
    /// </summary>
    private void CreateMessage(ChatMessage message)
    {
        GameObject msg = Instantiate(MessagePrefab);
        TextMeshProUGUI[] messageComponents = msg.GetComponentsInChildren<TextMeshProUGUI>();
        messageComponents[0].text = message.Content;
        messageComponents[1].text = message.Content;
        if (message.Sender == "Me")
        {
            messageComponents[0].alignment = TextAlignmentOptions.Right;
            messageComponents[1].alignment = TextAlignmentOptions.Right;
        }
        else
        {
            messageComponents[0].alignment = TextAlignmentOptions.Left;
            messageComponents[1].alignment = TextAlignmentOptions.Left;
            msg.GetComponentInChildren<Image>().sprite = Textleft;
        }
        msg.transform.SetParent(Content.transform);
        msg.transform.localScale = Vector3.one;

        //from now on the message is displayed
        if (!currentChat.AlreadySent.Contains(message))
        {
            // The Contains check keeps replays from listing a message twice.
            currentChat.AlreadySent.Add(message);
        }
        // The reveal event is raised only while the solution exists and is not yet revealed, so
        // replaying the message does not repeat it.
        if (message.revealStorySolution != null
            && storyManager.GetSolutionByID(message.revealStorySolution) != null
            && !storyManager.GetSolutionByID(message.revealStorySolution).solutionRevealed)
        {
            storyManager.ProcessStoryEvent(StoryEventType.REVEAL_SOLUTION, message.revealStorySolution);
        }
        //add it to the shownNumberFilters, if it is not equal to zero
        if (message.numberFilter != 0)
        {
            shownNumberFilters.Add(message.numberFilter);
        }
    }

    /// <summary>
    /// Selects the contact button clicked last, if there is one.
    /// </summary>
    internal void open()
    {
        if (lastClickd != null)
        {
            lastClickd.Select();
        } 
    }
}
