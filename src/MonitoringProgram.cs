/*
 * Drives the monitoring screen of the second story phase. On start it loads page definitions from
 * a JSON file and creates a button for each page. It then loads one shared HTML file into an
 * embedded browser and clicks the first page's button. The page script polls through JS queries;
 * the handler answers with server, money and date figures read from StoryPhaseTwo, or triggers
 * upgrade purchases. The "Logs" page is a native text panel rebuilt every frame from the logs
 * list, while the browser is moved off screen.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SimpleWebBrowser;

public class MonitoringProgram : MonoBehaviour
{
    private ProgramSupervisor ProgramSupervisor;
    private StoryPhaseTwo StoryPhaseTwo;
    /// <summary>
    /// Pages are keyed by name, so a duplicate page name makes Dictionary.Add throw during Start.
    /// </summary>
    Dictionary<string, MonitoringPage> websites = new Dictionary<string, MonitoringPage>();
    /// <summary>
    /// Filled by CreateFavouriteButton and used to find the button to select when a page is shown.
    /// </summary>
    Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();
    /// <summary>
    /// The htmlClass of the chosen page, sent as displayPage in every status answer so the shared
    /// HTML knows which section to show.
    /// </summary>
    private string pageToDisplay;
    Vector3 openPosition;
    Vector3 closedPosition;

    [SerializeField]
    GameObject favoritesArea = default;
    [SerializeField]
    GameObject buttonPrefab = default;

    [SerializeField]
    WebBrowser2D Browser = default;

    [SerializeField]
    GameObject logTextbox = default;
    [SerializeField]
    GameObject logsContent = default;
    /// <summary>
    /// Nothing in this class adds entries. Update sorts and reverses the list every frame and then
    /// redraws the log panel from it.
    /// </summary>
    [HideInInspector]
    public List<MonitoringLogMessage> logs = new List<MonitoringLogMessage>();

    // Start is called before the first frame update
    void Start()
    {
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.MonitoringProgram = this;
        StoryPhaseTwo = GameObject.Find("GlobalCode").GetComponent<StoryPhaseTwo>();

        openPosition = Browser.gameObject.transform.position;
        // The closed position uses world position and lies one screen height lower; at a height of
        // 1080 the browser drops 1080 units.
        closedPosition = new Vector3(openPosition.x, openPosition.y - Screen.height, openPosition.z);

        //initialize websites and buttons
        MonitoringPageContainer pageContainer = JsonUtility.FromJson<MonitoringPageContainer>(Helper.ReadStreamingAssetFile(GameConfiguration.GameSettings.GameConfig.PATH_MONITORING_PAGES, true));
        foreach (MonitoringPage page in pageContainer.pages)
        {
            websites.Add(page.name, page);
            CreateFavouriteButton(page);
        }
        // Every page uses this one file; the page shown is chosen through pageToDisplay in the
        // query answer, not by loading another file.
        Browser.ChangeWebsite(Application.streamingAssetsPath + "/Monitoring/" + pageContainer.monitoringHtmlFile);
        //activate first page
        buttons[pageContainer.pages[0].name].GetComponent<Button>().onClick.Invoke();

        Browser.OnJSQuery += MonitoringJSQueryHandler;
    }

    private void MonitoringJSQueryHandler(string queryString)
    {
        // Queries are ignored entirely while the supervisor holds no phase-two story.
        if (ProgramSupervisor.StoryPhaseTwo != null)
        {
            Debug.Log(queryString);
            JSResponse response = JsonUtility.FromJson<JSResponse>(queryString);
            try
            {
                // Type names match enum members ignoring case, so "monitoring_get_server_status"
                // is accepted. On an unknown name the error is logged and queryType stays as
                // deserialized, so the switch still runs on that value.
                response.queryType = (JSQueryType)System.Enum.Parse(typeof(JSQueryType), response.queryTypeString, true);
            }
            catch (System.ArgumentException)
            {
                Debug.LogError("Unsupported CEF qurey " + queryString);
            }

            switch (response.queryType)
            {
                case JSQueryType.MONITORING_GET_SERVER_STATUS:
                    //get information about current server from story phase two
                    if (!StoryPhaseTwo.TimePaused)
                    {
                        //do not update values while paused
                        MonitoringJSQueryData queryData = new MonitoringJSQueryData()
                        {
                            RamCapacity = StoryPhaseTwo.server.RamCapacity,
                            CurrentServerLoad = StoryPhaseTwo.server.RamPercentageUsed * 100,
                            StoragePercentUsed = (int)(StoryPhaseTwo.server.StoragePercentageUsed * 100),
                            Users = StoryPhaseTwo.Users,
                            upgradeOptions = StoryPhaseTwo.server.GetUpgradeOptions(),
                            StorageCapacity = StoryPhaseTwo.server.StorageCapacity,
                            StorageUsed = StoryPhaseTwo.server.StorageUsed,
                            Date = ProgramSupervisor.StoryManager.CurrentDateTime.Date.ToShortDateString(),
                            dailyIncome = StoryPhaseTwo.IncomePerCycle,
                            availableMoney = StoryPhaseTwo.Money,
                            displayPage = pageToDisplay,
                            hoster = _getHosterString(),
                            serverType = _getServerTypeString(),
                            paused = StoryPhaseTwo.TimePaused
                        };

                        Debug.Log("query Page: " + pageToDisplay);

                        Browser.RespondToJSQuery(JsonUtility.ToJson(queryData));
                    }
                    else
                    {
                        // While time is paused, the answer carries only displayPage and paused,
                        // and every other field keeps its default value.
                        MonitoringJSQueryData queryData = new MonitoringJSQueryData()
                        {
                            displayPage = pageToDisplay,
                            paused = StoryPhaseTwo.TimePaused
                        };

                        Browser.RespondToJSQuery(JsonUtility.ToJson(queryData));
                    }
                    break;
                case JSQueryType.MONITORING_START_UPGRADE:
                    //buy corresponding upgrade from story phase two
                    switch (response.queryParam)
                    {
                        // An unknown or missing parameter falls through to the default case and
                        // buys the small storage upgrade.
                        case "storage1":
                        default:
                            StoryPhaseTwo.BuyStorageUpgrade(GameConfiguration.GameSettings.GameConfig.STORAGE_UPGRADE_AMOUNT_SMALL, GameConfiguration.GameSettings.GameConfig.STORAGE_UPGRADE_COST_SMALL);
                            break;
                        case "storage2":
                            StoryPhaseTwo.BuyStorageUpgrade(GameConfiguration.GameSettings.GameConfig.STORAGE_UPGRADE_AMOUNT_BIG, GameConfiguration.GameSettings.GameConfig.STORAGE_UPGRADE_COST_BIG);
                            break;
                        case "performance1":
                            // RAM upgrades scale with the current capacity; a factor of 0.5 on a
                            // capacity of 16 passes RoundToInt(8.0) = 8 as the amount.
                            StoryPhaseTwo.BuyRamUpgrade(Mathf.RoundToInt(GameConfiguration.GameSettings.GameConfig.SERVER_UPGRADE_FACTOR_SMALL * StoryPhaseTwo.server.RamCapacity), GameConfiguration.GameSettings.GameConfig.RAM_UPGRADE_COST_SMALL);
                            break;
                        case "performance2":
                            StoryPhaseTwo.BuyRamUpgrade(Mathf.RoundToInt(GameConfiguration.GameSettings.GameConfig.SERVER_UPGRADE_FACTOR_BIG * StoryPhaseTwo.server.RamCapacity), GameConfiguration.GameSettings.GameConfig.RAM_UPGRADE_COST_BIG);
                            break;
                    }
                    break;
                case JSQueryType.LOG_MESSAGE:
                    Debug.Log("[Browser] " + response.queryParam);
                    break;

            }
        }
    }

    string _getHosterString()
    {
        // Builds "provider-model" from the taken solutions of two story problems. If either
        // problem has no taken solution, Array.Find returns null and the caught
        // NullReferenceException yields an empty string.
        StorySolution selectProvider = System.Array.Find(
            ProgramSupervisor.StoryManager.GetProblemByID("P_Select_Provider").solutions,
            (StorySolution sol) => sol.solutionTaken);
        StorySolution selectModel = System.Array.Find(
            ProgramSupervisor.StoryManager.GetProblemByID("P_Find_Hosting_Model").solutions,
            (StorySolution sol) => sol.solutionTaken);
        try
        {
            return selectProvider.title + "-" + selectModel.title;
        }
        catch (System.NullReferenceException)
        {
            return "";
        }
    }

    string _getServerTypeString()
    {
        // Follows the chosen hosting model to the next problem and returns the title of that
        // problem's taken solution. A missing choice at either step yields "".
        StorySolution selectModel = System.Array.Find(
            ProgramSupervisor.StoryManager.GetProblemByID("P_Find_Hosting_Model").solutions,
            (StorySolution sol) => sol.solutionTaken);
        try
        {
            return System.Array.Find(
                ProgramSupervisor.StoryManager.getNextProblem(selectModel.id).solutions,
                (StorySolution sol) => sol.solutionTaken)
                .title;
        }
        catch (System.NullReferenceException)
        {
            return "";
        }
    }

    private void Update()
    {
        string logText = "";

        // Sorting uses MonitoringLogMessage's own comparison, and reversing turns that ascending
        // order into descending. Both happen in place every frame, and the text is rebuilt in full
        // each time.
        logs.Sort();
        logs.Reverse();

        foreach(MonitoringLogMessage log in logs)
        {
            logText += (log.ToString() + "\n");
        }

        logTextbox.GetComponent<TextMeshProUGUI>().text = logText;
    }

    //show/hide webbrowser
    public void ShowBrowser(bool newOpenStatus)
    {
        Browser.gameObject.transform.position = newOpenStatus ? openPosition : closedPosition;
    }

    //adds a button to display the monitoring page
    public void CreateFavouriteButton(MonitoringPage page)
    {
        GameObject button = Instantiate(buttonPrefab);
        button.name = page.name + "_Button";
        button.GetComponentInChildren<TextMeshProUGUI>().text = page.name;
        button.transform.SetParent(favoritesArea.transform);
        button.transform.localScale = Vector3.one;
        button.GetComponent<Button>().onClick.AddListener(delegate
        {
            showMonitoringPage(page);
        });

        buttons.Add(page.name, button);
    }

    //function shows desired monitoring page
    private void showMonitoringPage(MonitoringPage page)
    {
        // Only a page named exactly "Logs" shows the native log panel; every other page shows the
        // browser.
        if(page.name == "Logs")
        {
            ShowBrowser(false);
            logsContent.SetActive(true);
        }
        else
        {
            logsContent.SetActive(false);
            ShowBrowser(true);
        }
        
        pageToDisplay = page.htmlClass;
        // Selecting the button through the UI system shows it in its selected state. A page
        // without a button is still shown, just without that highlight.
        if (buttons.ContainsKey(page.name))
        {
            buttons[page.name].GetComponent<Button>().Select();
            Debug.Log("showing monitoring page " + page.name);
        }
    }
}
