using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class EMailProgram : MonoBehaviour
{
    private enum Folder { Inbox, Sent, Spam }

    private ProgramSupervisor ProgramSupervisor;

    public GameObject ButtonPrefab;
    public GameObject EMailListEntryPrefab;
    public GameObject FoldersArea;
    public GameObject ContentArea;

    public GameObject EMailList;
    public GameObject EMailArea;
    public TMPro.TextMeshProUGUI EMailHeader;
    public TMPro.TextMeshProUGUI EMailFrom;
    public TMPro.TextMeshProUGUI EMailTo;
    public TMPro.TextMeshProUGUI EMailTime;
    public TMPro.TextMeshProUGUI EMailContent;
    public GameObject EMailButtons;

    public GameObject InboxButton;
    public GameObject SentButton;
    public GameObject SpamButton;
    public GameObject TooltipSpam;
    public GameObject ToggleReadButton;
    [NonSerialized]
    public MessageIndicatorController UnreadMessagesController = default;
    public Color SelectedColor;
    public Color NormalColor;

    /// <summary>
    /// A mail object can sit in Inbox, Sent or Spam; the spam toggle moves the same instance
    /// between lists rather than copying it.
    /// </summary>
    private readonly List<EmailMessage> Inbox = new List<EmailMessage>();
    private readonly List<EmailMessage> Sent = new List<EmailMessage>();
    private readonly List<EmailMessage> Spam = new List<EmailMessage>();
    
    // List containing all the emails.
    List<EmailMessage> emails;

    private StoryPhaseOne StoryManager;

    private Folder currentFolder;
    private bool showRead = true;

    void Start()
    {
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.EMail = this;
        StoryManager = ProgramSupervisor.StoryManager;
        StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;

        // All mails of the game are loaded once; they become visible only when the story moves
        // them into Inbox.
        emails = JsonUtility.FromJson<Emails>(Helper.ReadStreamingAssetFile(GameConfiguration.GameSettings.GameConfig.PATH_EMAILS, true)).List;

        InitButtons();
        // Runs the story check once at start so mails for the node already active before this
        // program existed are delivered.
        OnStoryNodeChanged(StoryManager.CurrentProblem.id);
        UnreadMessagesController.SetUnreadMessagesIndicator(GetNumUnreadMessages());
    }

    /// <summary>
    /// Every time the program is opened it returns to the inbox list with the mail view and spam
    /// tooltip hidden.
    /// </summary>
    void OnEnable()
    {
        showFolder(Folder.Inbox);
        InboxButton.GetComponent<Image>().color = SelectedColor;
        SentButton.GetComponent<Image>().color = NormalColor;
        SpamButton.GetComponent<Image>().color = NormalColor;
        EMailList.SetActive(true);
        EMailArea.GetComponent<EMailArea>().ShowEMailArea(false);
        TooltipSpam.SetActive(false);
    }

    /// <summary>
    /// Receives one Email by its filename.
    /// </summary>
    /// <param name="mailId">The filename of the emails ".html" file in the emails folder.</param>
    /// <param name="allowDuplicate">Adds this email to the inbox even if it is already there if set to true.</param>
    public void ReceiveEmail(string mailId, bool allowDuplicate = false)
    {
        EmailMessage email = emails.Find(m => m.ContentFile == mailId);
        if (email == null)
        {
            Debug.LogError("Mail " + mailId + " not found.");
            return;
        }
        ReceiveEmail(email, allowDuplicate);
    }

    /// <summary>
    /// Receives one Email by its filename.
    /// </summary>
    /// <param name="mail">Reference to the emails ".html" file in the emails folder.</param>
    /// <param name="allowDuplicate">Adds this email to the inbox even if it is already there if set to true.</param>
    void ReceiveEmail(EmailMessage mail, bool allowDuplicate = false)
    {
        // Contains compares references; a mail moved to Spam counts as received too.
        if (!allowDuplicate && (Inbox.Contains(mail) || Spam.Contains(mail)))
        {
            Debug.LogWarning("Trying to receive an email that is already present in Inbox.");
            return;
        }
        Debug.Log("Receiving Mail " + mail.ContentFile);

        // change the time of the email to match the current game time!
        if (StoryPhaseTwo.IsActive)
        {
            // In phase two the full game date and time replace the mail's date; in phase one only
            // the day is replaced and the clock time after the first comma is kept, e.g.
            // "01.03.2020, 09:15" on day 05.03.2020 gives "05.03.2020" plus "
            // 09:15". A stored date without a comma throws here.
            mail.Date = StoryManager.CurrentDateTime.ToString("dd.MM.yyyy, HH:mm");
        }
        else
        {
            mail.Date = StoryManager.CurrentDateTime.ToString("dd.MM.yyyy") + ", " + mail.Date.Split(',')[1];
        }

        Inbox.Add(mail);

        FindObjectOfType<AudioManager>().PlaySound("EMailNotification");
        UnreadMessagesController.SetUnreadMessagesIndicator(GetNumUnreadMessages());
        // The list is only redrawn while visible; otherwise OnEnable or the folder buttons redraw
        // it later.
        if (EMailList.activeSelf)
        {
            // refresh to redraw email list
            showFolder(currentFolder);
        }

        SystemNotificationController.QueueMessage(
            "Neue Nachricht von\n" + mail.Sender, 
            GetEmailMessagePreview(mail.ContentFile, 130), 
            () => ProgramSupervisor.SwitchToProgram(gameObject));
    }

    /// <summary>
    /// Called on every story node change and delivers each matching mail; already received mails
    /// are skipped by the duplicate check in ReceiveEmail.
    /// </summary>
    void OnStoryNodeChanged(string newNodeId)
    {
        foreach (EmailMessage mail in emails)
        {
            //check wether the mails activ node is the active problem and does not requires a prerequisite OR if the prerequisite was solved
            if ((mail.activeStoryNode.Equals("P2") && StoryManager.CurrentProblem.id == "StoryEnd") ||
                ((mail.activeStoryNode.Equals(StoryManager.CurrentProblem.id) ||
                (StoryManager.SolvedProblems.ContainsKey(mail.activeStoryNode))) &&
                (mail.prereqStorySolution == null || StoryManager.EventHistory.Contains(mail.prereqStorySolution))))
            {
                ReceiveEmail(mail);
            }
        }
        UnreadMessagesController.SetUnreadMessagesIndicator(GetNumUnreadMessages());
    }

    public int GetNumUnreadMessages()
    {
        return Inbox.FindAll(m => !m.Read).Count;
    }

    void InitButtons()
    {
        InboxButton.GetComponent<Image>().color = SelectedColor;
        InboxButton.GetComponent<Button>().onClick.AddListener(delegate {
            showFolder(Folder.Inbox);
            InboxButton.GetComponent<Image>().color = SelectedColor;
            SentButton.GetComponent<Image>().color = NormalColor;
            SpamButton.GetComponent<Image>().color = NormalColor;
            EMailList.SetActive(true);
            EMailArea.GetComponent<EMailArea>().ShowEMailArea(false);
            TooltipSpam.SetActive(false);
        });
        SentButton.GetComponent<Button>().onClick.AddListener(delegate {
            showFolder(Folder.Sent);
            InboxButton.GetComponent<Image>().color = NormalColor;
            SentButton.GetComponent<Image>().color = SelectedColor;
            SpamButton.GetComponent<Image>().color = NormalColor;
            EMailList.SetActive(true);
            EMailArea.GetComponent<EMailArea>().ShowEMailArea(false);
            TooltipSpam.SetActive(false);
        });
        SpamButton.GetComponent<Button>().onClick.AddListener(delegate {
            showFolder(Folder.Spam);
            InboxButton.GetComponent<Image>().color = NormalColor;
            SentButton.GetComponent<Image>().color = NormalColor;
            SpamButton.GetComponent<Image>().color = SelectedColor;
            EMailList.SetActive(true);
            EMailArea.GetComponent<EMailArea>().ShowEMailArea(false);
            TooltipSpam.SetActive(false);
        });

        // showRead false hides read mails; the button shows the selected colour while that filter
        // is on.
        ToggleReadButton.GetComponent<Button>().onClick.AddListener(delegate
        {
            showRead = !showRead;
            if (showRead)
            {
                ToggleReadButton.GetComponent<Image>().color = NormalColor;
            }
            else
            {
                ToggleReadButton.GetComponent<Image>().color = SelectedColor;
            }
            
            showFolder(currentFolder);
        });
    }
    
    /// <summary>
    /// Children are collected first and destroyed afterwards, so the hierarchy being iterated is
    /// not modified during the loop.
    /// </summary>
    void resetEmailList()
    {
        var children = new List<GameObject>();
        foreach (Transform msg in EMailList.transform) children.Add(msg.gameObject);
        children.ForEach(msg => Destroy(msg));
    }

    /// <summary>
    /// Redraws the list from scratch; each folder is sorted newest first using
    /// EmailMessage.CompareTo, which parses every date.
    /// </summary>
    void showFolder(Folder folder)
    {
        // This logs the folder shown before the switch, not the one requested.
        Debug.Log(string.Format("showFolder({0})", currentFolder));
        currentFolder = folder;
        resetEmailList();
        switch (folder)
        {
            default:
                return;

            case Folder.Inbox:
                Inbox.Sort();
                Inbox.Reverse();
                foreach(EmailMessage mail in Inbox)
                {
                    AddEMailListEntry(mail);
                }
                break;
            case Folder.Sent:
                Sent.Sort();
                Sent.Reverse();
                foreach(EmailMessage mail in Sent)
                {
                    AddEMailListEntry(mail);
                }
                break;
            case Folder.Spam:
                Spam.Sort();
                Spam.Reverse();
                foreach(EmailMessage mail in Spam)
                {
                    AddEMailListEntry(mail);
                }
                break;
        }
    }
   
    void AddEMailListEntry(EmailMessage mail)
    {
        if (!showRead && mail.Read)
        {
            return;
        }
        GameObject entry = Instantiate(EMailListEntryPrefab);
        entry.GetComponent<EMailListEntry>().Init(mail);
        entry.transform.SetParent(EMailList.transform, false);

        entry.GetComponent<Button>().onClick.AddListener(delegate {
            showEMail(mail);
        });
    }

    void showEMail(EmailMessage emailMessage)
    {
        TooltipSpam.SetActive(false);
        EMailList.SetActive(false);
        EMailArea.GetComponent<EMailArea>().ShowEMailArea(true);
        EMailArea.GetComponent<EMailArea>().Init(emailMessage);
        // Listeners are cleared before adding new ones because the same mail view is reused,
        // otherwise earlier mails' handlers would also fire.
        EMailArea.GetComponent<EMailArea>().SpamButton.GetComponent<Button>().onClick.RemoveAllListeners();
        EMailArea.GetComponent<EMailArea>().BackButton.GetComponent<Button>().onClick.RemoveAllListeners();



        EMailArea.GetComponent<EMailArea>().BackButton.GetComponent<Button>().onClick.AddListener(delegate
        {
            showFolder(currentFolder);
            EMailList.SetActive(true);
            EMailArea.GetComponent<EMailArea>().ShowEMailArea(false);
        });
        EMailArea.GetComponent<EMailArea>().SpamButton.GetComponentInChildren<TextMeshProUGUI>().text = emailMessage.IsSpam ? "Kein Spam" : "Spam";
        EMailArea.GetComponent<EMailArea>().SpamButton.GetComponent<Button>().onClick.AddListener(delegate
        {
            // Marking as spam moves the mail from Inbox or Sent into Spam; unmarking moves it back
            // to Inbox only, even if it came from Sent.
            emailMessage.IsSpam = !emailMessage.IsSpam;
            EMailArea.GetComponent<EMailArea>().SpamButton.GetComponentInChildren<TextMeshProUGUI>().text = emailMessage.IsSpam ? "Kein Spam" : "Spam";
            if (emailMessage.IsSpam)
            {
                if (!Spam.Contains(emailMessage))
                {
                    TooltipSpam.GetComponentInChildren<TextMeshProUGUI>().text = "In den Spam-Ordner verschoben";
                    Spam.Add(emailMessage);
                    Inbox.Remove(emailMessage);
                    Sent.Remove(emailMessage);
                    return;
                }
                Debug.LogError("Mail marked as spam, but is already listed in Spam list");
                return;
            }

            if (Spam.Contains(emailMessage))
            {
                TooltipSpam.GetComponentInChildren<TextMeshProUGUI>().text = "In den Posteingang verschoben";
                Spam.Remove(emailMessage);
                Inbox.Add(emailMessage);
                return;
            }
            Debug.LogError("Mail marked as no spam, but was already not in spam list");
            return;
        });
        // reveal the solution
        if (emailMessage.revealStorySolution != null && !StoryManager.GetSolutionByID(emailMessage.revealStorySolution).solutionRevealed)
        {
            StoryManager.ProcessStoryEvent(StoryEventType.REVEAL_SOLUTION, emailMessage.revealStorySolution);
        }

        // reveals hidden sites in the browser
        if (emailMessage.revealWebsite != null && 
            ProgramSupervisor.Browser.websites.ContainsKey(emailMessage.revealWebsite) &&
            !ProgramSupervisor.Browser.websites[emailMessage.revealWebsite].revealed)
        {
            ProgramSupervisor.Browser.websites[emailMessage.revealWebsite].revealed = true;
            ProgramSupervisor.Browser.CreateFavouriteButton(ProgramSupervisor.Browser.websites[emailMessage.revealWebsite]);
        }
        // Refreshed after Init has marked this mail read so the unread count drops immediately.
        UnreadMessagesController.SetUnreadMessagesIndicator(GetNumUnreadMessages());
    }
    public void RemoveSpamInfoAfterTime(int sec)
    {
        StartCoroutine(RemoveSpamInfoAfterSec(sec));
    }
    /// <summary>
    /// Fades the tooltip by 0.01 alpha per step, about 100 steps from full opacity, then restores
    /// the alpha for next time before hiding it.
    /// </summary>
    private IEnumerator RemoveSpamInfoAfterSec(int sec)
    {
        yield return new WaitForSeconds(sec);
        Color objColor = TooltipSpam.GetComponent<Image>().color;
        float originalAlpha = objColor.a;
        do
        {
            objColor.a -= 0.01f;
            TooltipSpam.GetComponent<Image>().color = objColor;
            yield return new WaitForSeconds(0.01f);
        } while (objColor.a > 0f);
        objColor.a = originalAlpha;
        TooltipSpam.GetComponent<Image>().color = objColor;

        TooltipSpam.SetActive(false);
    }

    /// <summary>
    /// Parse the Email content from a file, remove all HTML tags and line breaks from it and
    /// return either the whole content or a truncated version. If the content exceeds <paramref name="previewLength"/>,
    /// it will be truncated at the last whitespace before and "..", indicating that it is only an excerpt.
    /// </summary>
    /// <param name="emailFile">The path of the Email file to get preview for, relative
    /// to "/StreamingAssets/EMail".</param>
    /// <param name="previewLength">The length of the preview. If the contents exceed this length, it will be truncated
    /// at the last whitespace before the max length.</param>
    /// <returns></returns>
    string GetEmailMessagePreview(string emailFile, int previewLength)
    {
        string emailContentHtml;
        using (StreamReader reader = new StreamReader(Application.streamingAssetsPath + "/EMail/" + emailFile))
        {
            emailContentHtml = reader.ReadToEnd();
        }
        string emailContent = GetHtmlBodyText(emailContentHtml);
        // Content shorter than the limit is returned whole; otherwise it is cut at the last space
        // inside the first previewLength characters. With no space in that range LastIndexOf
        // returns -1 and Substring throws.
        if (emailContent.Length < previewLength)
        {
            return emailContent;
        }
        string truncatedContent = emailContent.Substring(0, previewLength);
        truncatedContent = truncatedContent.Substring(0, truncatedContent.LastIndexOf(' ')) + " ...";
        return truncatedContent;
    }

    /// <summary>
    /// Get the contents of an HTML tags "body", remove all HTML tags and line breaks from it.
    /// </summary>
    /// <param name="html"></param>
    /// <returns></returns>
    string GetHtmlBodyText(string html)
    {
        // Assumes exactly one literal "<body>" tag without attributes; a missing tag makes the
        // indices invalid and Substring throws.
        int startTag = html.IndexOf("<body>") + "<body>".Length;
        int endTag = html.IndexOf("</body>");
        string htmlBody = html.Substring(startTag, endTag - startTag);
        // Strips tags, then Windows line breaks, then collapses runs of two or more spaces to one.
        string htmlTagsRemoved = Regex.Replace(
            Regex.Replace(
                Regex.Replace(
                    htmlBody, @"<.*?>", string.Empty),
                "\r\n", string.Empty), 
            @"[ ]{2,}", " ");
        return htmlTagsRemoved.Trim();
    }
}
