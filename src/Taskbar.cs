using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;

/// <summary>
/// sets up the taskbar
/// </summary>
public class Taskbar : MonoBehaviour
{

    private ProgramSupervisor ProgramSupervisor;

    //A type of button that group referes to
    public GameObject buttonPrefab;

    //A parent object that holds information about the children (programs)
    public GameObject programArea;

    //Indicates the location of the group 
    public GameObject programIconList;

    //Indicates the location of the current date group
    public GameObject dateField;

    //Indicates the location of the notifications button
    public GameObject notificationBarButton;

    //Indicates the location of the menu
    public GameObject menuButton;

    //Indicates the location of the rightside
    public GameObject rightSide;

    private GameObject currentOpenProgram;

    //Indicates the location of the loesung tooltip
    public GameObject TooltipLoesung;

    //Indicates the location of the loading screen
    public GameObject LoadingScreen;

    [HideInInspector]
    public IOpenableDashboard CurrentDashboard;

    private StoryPhaseOne StoryManager;

    /// <summary>
    /// Maps each program object under programArea to its taskbar button; a program has to be a key
    /// here before OpenProgram or ActivateProgramButton is called with it.
    /// </summary>
    private Dictionary<GameObject, GameObject> programButtons;

    /// <summary>
    /// Builds one button per child of programArea and registers it with ProgramSupervisor;
    /// duplicate child names make ProgramSupervisor.programs.Add throw.
    /// </summary>
    void Start()
    {
        //show loading screen at first
        LoadingScreen.SetActive(true);

        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.Taskbar = this;

        //get the storymanager
        StoryManager = ProgramSupervisor.StoryManager;

        //subscribe 
        StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;

        //set label to the current date
        dateField.GetComponent<TextMeshProUGUI>().text = StoryManager.CurrentDateTime.Date.ToShortDateString();


        //Create Dictionary with Program and Buttons for the Programliste (all in programArea)
        programButtons = new Dictionary<GameObject, GameObject>();

        foreach (Transform program in programArea.transform)
        {
            //Create a button with the Button prefab
            GameObject button = Instantiate(buttonPrefab);
            button.name = program.gameObject.name + "_Button";
            // Desktop starts with its active icon because CloseProgramsAfterStartup opens it
            // first.
            setButtonPicture(button, program);
            //Set the Parent-Object of the button to the programlist
            button.transform.SetParent(programIconList.transform);
            //Make sure the Scle ist right
            button.transform.localScale = new Vector3(1, 1, 1);
            //Add the program as a Listener for the Button
            button.GetComponent<Button>().onClick.AddListener(() => OpenProgram(program.gameObject));
            //Add a tooltip for the program icon
            button.GetComponent<TooltipUser>().TooltipText = program.gameObject.name;
            // Short program-name tooltips skip the 350 minimum width.
            button.GetComponent<TooltipUser>().UseMinWidth = false;
            //Add the Program to the Dictionary
            programButtons.Add(program.gameObject, button);

            //add feature to enable/disable certain programs in storynodes
            ProgramSupervisor.programs.Add(program.gameObject.name, program.gameObject);
            // Special handling depends on exact object names, so renaming a program object in the
            // scene changes this behaviour.
            switch (program.gameObject.name)
            {
                case "E-Mail":
                    program.gameObject.GetComponent<EMailProgram>().UnreadMessagesController = button.GetComponent<MessageIndicatorController>();
                    break;
                case "Chat":
                    program.gameObject.GetComponent<ChatProgram>().UnreadMessagesController = button.GetComponent<MessageIndicatorController>();
                    break;

                case "Monitoring":
                    // The Monitoring button starts hidden; ActivateProgramButton can show it
                    // later.
                    button.SetActive(false);
                    break;

                //Move the Desktopbutton to the rightside (It's not longer there where it was set in initial positions)
                case "Desktop":
                    button.transform.SetParent(rightSide.transform);
                    // SetAsFirstSibling puts Desktop first among rightSide's children.
                    button.transform.SetAsFirstSibling();
                    break;
            }
        }

        // The notification button always works on the current dashboard, which starts out as
        // DashboardP1.
        CurrentDashboard = ProgramSupervisor.DashboardP1;

        notificationBarButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Toggles the task extension; the button turns pink while it is open and white while
            // it is closed, and opening it clears the unread marker.
            CurrentDashboard.OpenExtension(!CurrentDashboard.ExtensionOpen);
            Color newColor;
            if (CurrentDashboard.ExtensionOpen)
            {
                SetTaskDashboardAreaNotification(false);
                ColorUtility.TryParseHtmlString(GameConfiguration.GameSettings.GameConfig.COLOR_ICS_DARK_PINK, out newColor);
            }
            else
            {
                ColorUtility.TryParseHtmlString(GameConfiguration.GameSettings.GameConfig.COLOR_WHITE, out newColor);
            }
            notificationBarButton.GetComponent<Image>().color = newColor;
        });
        notificationBarButton.GetComponent<TooltipUser>().TooltipText = "Aufgaben";
        notificationBarButton.GetComponent<TooltipUser>().UseMinWidth = false;

        // Started by name, so renaming the coroutine method breaks this call without a compile
        // error.
        StartCoroutine("CloseProgramsAfterStartup");
    }

    /// <summary>
    /// The desktop will be the first Program displayed
    /// </summary>
    IEnumerator CloseProgramsAfterStartup()
    {
        // Waits one second so every program can run its Start while active before OpenProgram
        // deactivates it; the loading screen covers that second.
        yield return new WaitForSeconds(1);
        OpenDesktop();
        LoadingScreen.SetActive(false);
    }

    public void SetTaskDashboardAreaNotification(bool setActive)
    {
        //setActive has high priority, if set to false, all messages are read
        if (setActive && !ProgramSupervisor.DashboardP1.ExtensionOpen)
        {
            notificationBarButton.GetComponent<MessageIndicatorController>().SetUnreadMessagesIndicator(0, true);
            TooltipLoesung.SetActive(true);
            // The tooltip fades out one second after it is shown.
            StartRemoveAfterSec(1);
        }
        else
        {
            notificationBarButton.GetComponent<MessageIndicatorController>().SetUnreadMessagesIndicator(0, false);
        }
    }
    private void StartRemoveAfterSec(int sec)
    {
        StartCoroutine(RemoveAfterSec(sec));
    }
    private IEnumerator RemoveAfterSec(int sec)
    {
        yield return new WaitForSeconds(sec);

        //fading effect
        Color objColor = TooltipLoesung.GetComponent<Image>().color;
        Color objTextColor = TooltipLoesung.GetComponentInChildren<TextMeshProUGUI>().color;
        float originalAlpha = objColor.a;
        float originalAlphaText = objTextColor.a;
        // Lowers alpha by 0.01 about every 0.01 seconds, so a tooltip at full alpha takes about
        // 100 steps, or at least one second, to vanish.
        do
        {
            objColor.a = objColor.a - 0.01f;
            objTextColor.a = objTextColor.a - 0.01f;
            TooltipLoesung.GetComponent<Image>().color = objColor;
            TooltipLoesung.GetComponentInChildren<TextMeshProUGUI>().color = objTextColor;
            yield return new WaitForSeconds(0.01f);
        }
        while (objColor.a > 0); //do fading until the box is completely invisible

        //reset the color and alpha values to the previous ones
        objColor.a = originalAlpha;
        objTextColor.a = originalAlphaText;

        TooltipLoesung.GetComponent<Image>().color = objColor;
        TooltipLoesung.GetComponentInChildren<TextMeshProUGUI>().color = objTextColor;

        TooltipLoesung.SetActive(false);
    }

    private void OnStoryNodeChanged(string newNodeId)
    {
        RefreshDate();
        // Forcing ExtensionOpen to false makes the following simulated click open the extension,
        // so each new story node shows the task list.
        CurrentDashboard.ExtensionOpen = false;
        notificationBarButton.GetComponent<Button>().onClick.Invoke();
    }

    public void RefreshDate()
    {
        dateField.GetComponent<TextMeshProUGUI>().text = StoryManager.CurrentDateTime.Date.ToShortDateString();
    }

    /// <summary>
    /// Only the recently used program will be visible.
    /// The desktop will be visisble anyway. (because its button is in the rightside)
    /// </summary>
    public void OpenProgram(GameObject programToOpen)
    {
        // Clicking the button of the program already open returns to the desktop; clicking Desktop
        // again does not.
        if (programToOpen == currentOpenProgram && !programToOpen.name.Equals("Desktop"))
        {
            OpenDesktop();
            return;
        }

        //iterates over all Programs except Desktop and
        //- Deletes the Icon showing that it's a recently used Program
        //- Turns the previously used Program off
        foreach (GameObject program in programButtons.Keys)
        {
            // currentOpenProgram is not switched off here so it can fade out below; Desktop is
            // never switched off.
            if (program != currentOpenProgram && !program.name.Equals("Desktop"))
            {
                program.SetActive(false);
            }
            programButtons[program].GetComponent<Image>().sprite = program.gameObject.GetComponent<Icon>().Icon_Normal;
        }

        //Show Recently used Program
        programToOpen.SetActive(true);

        if (programToOpen.name.Equals("Desktop"))
        {
            //layer solution -> web start fading is in different layer than other programs

            //Desktop and browser only fade
            if (currentOpenProgram != null && !currentOpenProgram.name.Equals("Desktop"))
            {
                // Going back to the desktop fades the previous program out instead of hiding it at
                // once.
                currentOpenProgram.GetComponent<FadeScript>().startFade(false, true);
            }
        }
        else
        {
            //Everything else should fade and disappear imideately
            if (currentOpenProgram != null && !currentOpenProgram.name.Equals("Desktop"))
            {
                currentOpenProgram.SetActive(false);
            }
            // A new program is faded in while the previous one is hidden immediately.
            programToOpen.GetComponent<FadeScript>().startFade(true, false);
        }

        currentOpenProgram = programToOpen;

        //Make sure, that the Program-Icon shows it as recently active
        programButtons[programToOpen].GetComponent<Image>().sprite = programToOpen.gameObject.GetComponent<Icon>().Icon_Active;

        //open the in-game browser
        if (programToOpen.name.Equals("Browser"))
        {
            programToOpen.GetComponent<BrowserProgram>().open();
        }

        //update the chat content
        if (programToOpen.name.Equals("Chat"))
        {
            programToOpen.GetComponent<ChatProgram>().open();
        }

        //close dashboard
        if (CurrentDashboard.ExtensionOpen)
        {
            // Opening any program closes the task extension through the same handler, which also
            // resets the button colour.
            notificationBarButton.GetComponent<Button>().onClick.Invoke();
        }
    }

    /// <summary>
    /// Does nothing if no program is named "Desktop".
    /// </summary>
    private void OpenDesktop()
    {
        foreach (GameObject program in programButtons.Keys)
        {
            if (program.name.Equals("Desktop"))
            {
                OpenProgram(program);
                return;
            }
        }
    }

    /// <summary>
    /// Match the program-icons to the programm
    /// </summary>
    /// <param name="button">Program-Icon</param>
    /// <param name="item">Program</param>
    private void setButtonPicture(GameObject button, Transform item)
    {
        if (item.name.Equals("Desktop"))
        {
            // Klick auf Desktop zeigt den weißen Button
            button.GetComponent<Image>().sprite = item.gameObject.GetComponent<Icon>().Icon_Active;
        }
        else {
            // Andere Programme zeigen den normalen Button
            button.GetComponent<Image>().sprite = item.gameObject.GetComponent<Icon>().Icon_Normal;
        }
    }

    public void ActivateProgramButton(GameObject program, bool setStatus)
    {
        // Throws if program was never registered as a taskbar button in Start.
        programButtons[program].SetActive(setStatus);
    }
}
