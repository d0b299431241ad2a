using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LessonsLearnedController : MonoBehaviour
{
    public GameObject Window;
    public GameObject Content;
    public GameObject DefeatTextContainerPrefab;

    /// <summary>
    /// Revealed Defeats in string form in a set
    /// </summary>
    private string filename = "RevealedDefeats.txt"; // Filename
    /// <summary>
    /// Revealed ids are stored space-separated, so an event id containing a space would split into
    /// separate ids when loaded.
    /// </summary>
    private ISet<string> revealedDefeats = new HashSet<string>();
    // Probably redundant, maybe not: key is eventId, value is the defeat text that will be shown to the player
    private Dictionary<string, string> possibleDefeats = new Dictionary<string, string>();

    private Sprite iconRevealed;
    private Sprite iconHidden;

    private void Start()
    {
        Show(false);
        StartCoroutine(Helper.LoadTexture2D("Sprites/Hinweis_Glühbirne.png", texture =>
        {
            iconRevealed = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }));
        StartCoroutine(Helper.LoadTexture2D("Sprites/Hinweis_Glühbirne_aus.png", texture =>
        {
            iconHidden = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }));
    }

    /// <summary>
    /// Registers that a certain defeat, which can happen during play, gets revealed if it happens. 
    /// </summary>
    /// <param name="eventId">Id to identify the event that may lead to defeat</param>
    /// <param name="defeatText">Text describing the defeat, shown to player</param>
    public void RegisterDefeatPossibility(string eventId, string defeatText)
    {
        // Registering an id again overwrites its text; its "???" container already exists.
        if (possibleDefeats.ContainsKey(eventId))
        {
            possibleDefeats[eventId] = defeatText;
            return;
        }
        else
        {
            possibleDefeats.Add(eventId, defeatText);
        }

        // create initial element in lessons learned window
        GameObject container = Instantiate(DefeatTextContainerPrefab);
        // SetParent is called without worldPositionStays=false, so the world position is kept.
        container.transform.SetParent(Content.transform);
        container.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "???";
        container.name = eventId;
    }

    /// <summary>
    /// Reveals the defeat text of the event with specified event id
    /// </summary>
    /// <param name="eventId">Event that causes defeat</param>
    public void RevealDefeat(string eventId)
    {
        if (!possibleDefeats.ContainsKey(eventId))
        {
            Debug.LogError($"Defeat event {eventId} is unknown to LessonsLearnedController");
            return;
        }

        // Every reveal rewrites the whole file.
        revealedDefeats.Add(eventId);
        Save();
    }

    public void Show(bool show)
    {
        Window.SetActive(show);
        foreach(var child in Content.transform) Debug.Log(child.ToString());
        if (show)
        {
            // Load only adds ids and never clears the set, so reveals from earlier runs stay
            // merged with this session's.
            Load();
            foreach (var s in revealedDefeats)
            {
                // A saved id that this run did not register has no container and is passed over;
                // it stays in the set, so Save keeps it.
                if (possibleDefeats.ContainsKey(s))
                    Content.transform.Find(s).GetComponentInChildren<TMPro.TextMeshProUGUI>().text = possibleDefeats[s];
            }
            foreach (Transform child in Content.transform)
            {
                //first icon is the curved one
                var icon = child.gameObject.GetComponentsInChildren<UnityEngine.UI.Image>()[1];
                // The icon state is derived from the "???" placeholder text, not from the revealed
                // set.
                if (child.gameObject.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == "???")
                {
                    // The sprites load asynchronously, so they may still be null if the window is
                    // shown right after Start.
                    icon.sprite = iconHidden;
                }
                else
                {
                    icon.sprite = iconRevealed;
                }
            }
        }
    }

    private void Save()
    {
        string revealedString = "";
        foreach (var s in revealedDefeats)
        {
            revealedString += s + " ";
        }
        revealedString = revealedString.Trim();
        // The file is overwritten (append is false) with one line holding all ids.
        using (StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/" + filename, false))
        {
            writer.WriteLine(revealedString);
        }
    }

    private void Load()
    {
        try
        {
            using (StreamReader reader = new StreamReader(Application.persistentDataPath + "/" + filename))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    foreach (var id in line.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                    {
                        revealedDefeats.Add(id);
                    }
                }
            }
        }
        catch (FileNotFoundException)
        {
            Debug.LogWarning($"{filename} not found.");
        }
    }
}
