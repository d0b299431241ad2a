/*
 * Shows local HTML pages from the streaming assets folder in an embedded browser and keeps a
 * favourites bar of buttons for them. Start loads every site from the websites JSON into a
 * dictionary keyed by name. It adds buttons for sites that are either unconditional or tied to the
 * current story node and revealed. It then opens the start page and subscribes to page queries and
 * story node changes. Pages talk back through JSON queries that can reveal a story solution or ask
 * for ratings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SerializableData;
using TMPro;
using SimpleWebBrowser;
using System;

public class BrowserProgram : MonoBehaviour
{
    /// <summary>
    /// Holds the favourite button of the page last shown; open() selects it again.
    /// </summary>
    public Button lastClickd;
    private ProgramSupervisor ProgramSupervisor;
    /// <summary>
    /// Favourite buttons keyed by site name; a name is present only while its button exists.
    /// </summary>
    public Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();
    public Dictionary<string, Website> websites = new Dictionary<string, Website>();
    public GameObject favoritesArea;
    public GameObject buttonPrefab;
    public WebBrowser2D WebBrowser;
    [SerializeField]
    private string startpage = "startpage";
    private int countWebsites;

    // Start is called before the first frame update
    private void Start()
    {
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.Browser = this;

        WebsiteContainer container = JsonUtility.FromJson<WebsiteContainer>(Helper.ReadStreamingAssetFile(GameConfiguration.GameSettings.GameConfig.PATH_WEBSITES, true));
        foreach (SerializableData.Website site in container.websites)
        {
            // Dictionary.Add throws on a duplicate site name, so names must be unique in the
            // websites file.
            websites.Add(site.name, site);
            // A null activeStoryNode means the site is always in favourites; otherwise it needs
            // the current problem id and revealed set to true.
            if (site.activeStoryNode == null || (site.activeStoryNode.Equals(ProgramSupervisor.StoryManager.CurrentProblem.id) && site.revealed))
                CreateFavouriteButton(site);
        }

        // startpage must match a site name from the file, or the indexer throws
        // KeyNotFoundException.
        showWebsite(websites[startpage]);

        WebBrowser.OnJSQuery += Game_JS_Callback_Handler;

        ProgramSupervisor.StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;
    }

    private void OnStoryNodeChanged(string newNodeId)
    {
        foreach (SerializableData.Website site in websites.Values)
        {
            // Sites without a story node are skipped because Start already gave them buttons; a
            // site whose name is already in buttons would make CreateFavouriteButton throw on Add.
            if (site.activeStoryNode != null && site.activeStoryNode.Equals(newNodeId) && site.revealed)
                CreateFavouriteButton(site);
        }

    }

    public void CreateFavouriteButton(Website website)
    {
        GameObject b = Instantiate(buttonPrefab);
        b.name = website.name + "_Button";
        b.GetComponentInChildren<TextMeshProUGUI>().text = website.name;
        // Scale is reset to one after parenting so the button keeps unit size under the bar.
        b.transform.SetParent(favoritesArea.transform);
        b.transform.localScale = Vector3.one;
        // The lambda captures this website, which lets showWebsite(string) reach the same page by
        // invoking the click.
        b.GetComponent<Button>().onClick.AddListener(() => showWebsite(website));
        buttons.Add(website.name, b);
    }

    public void RemoveFavouriteButton(string siteName)
    {
        if (buttons.ContainsKey(siteName))
        {
            Destroy(buttons[siteName]);
            buttons.Remove(siteName);
        }
        else
        {
            Debug.Log("Trying to remove " + siteName + " from favourites, but " + siteName + " doesn't exist.");
        }
    }

    private void showWebsite(Website website)
    {
        // websiteLocation is a path relative to the Websites folder under streaming assets.
        WebBrowser.ChangeWebsite(Application.streamingAssetsPath + "/Websites/" + website.websiteLocation);
        if (buttons.ContainsKey(website.name))
        {
            // Only pages that have a favourite get highlighted; others load but leave lastClickd
            // unchanged.
            buttons[website.name].GetComponent<Button>().Select();
            lastClickd = buttons[website.name].GetComponent<Button>();
        }
    }

    public void showWebsite(string name)
    {
        if (buttons.ContainsKey(name))
        {
            // Goes through the click listener set in CreateFavouriteButton; a name with no button
            // does nothing.
            buttons[name].GetComponent<Button>().onClick.Invoke();
        }
    }

    private void Game_JS_Callback_Handler(string queryString)
    {
        JSResponse resp = JsonUtility.FromJson<JSResponse>(queryString);
        // Enum.Parse ignores case here and throws ArgumentException for a name not in JSQueryType,
        // so the default case only sees defined values that have no case below.
        resp.queryType = (JSQueryType)Enum.Parse(typeof(JSQueryType), resp.queryTypeString, true);
        switch (resp.queryType)
        {
            case JSQueryType.REVEAL_SOLUTION:
                if (ProgramSupervisor.StoryManager.GetSolutionByID(resp.queryParam) != null)
                {
                    // A known but already revealed solution is ignored, so this path raises the
                    // reveal event at most once per solution.
                    if (resp.queryParam != null && !ProgramSupervisor.StoryManager.GetSolutionByID(resp.queryParam).solutionRevealed)
                    {
                        ProgramSupervisor.StoryManager.ProcessStoryEvent(StoryEventType.REVEAL_SOLUTION, resp.queryParam);
                    }
                }
                else
                {
                    Debug.LogError("Bad JS query! Solution ID " + resp.queryParam + " not found.");
                }
                break;
            case JSQueryType.GET_RATING:
                if (ProgramSupervisor.StoryPhaseTwo != null)
                {
                    WebBrowser.RespondToJSQuery(JsonUtility.ToJson(new Ratings { ratings = ProgramSupervisor.StoryPhaseTwo.Ratings, avg = ProgramSupervisor.StoryPhaseTwo.Rating }));
                }
                else
                {
                    // Without a phase two story the page gets the plain string P1 instead of
                    // Ratings JSON.
                    WebBrowser.RespondToJSQuery("P1");
                }
                break;
            default:
                Debug.LogError($"Bad JS query! Type {resp.queryType} not found.");
                break;
        }

    }

    internal void open()
    {
        if (lastClickd != null)
        {
            lastClickd.Select();
        } 
    }
}

/// <summary>
/// Shape of a page query; any queryType in the JSON is overwritten by the handler with the value
/// parsed from queryTypeString.
/// </summary>
public class JSResponse
{
    public JSQueryType queryType;
    public string queryTypeString;
    public string queryParam;
}
