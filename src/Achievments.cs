/*
 * Keeps the achievement list loaded from a JSON file and unlocks entries when the story reaches
 * certain nodes. Start loads the list and subscribes to the story manager's node-change event.
 * OnStoryNodeChanged maps node IDs to achievement IDs, and AddAchievmentProgress marks the entry
 * unlocked and shows a popup. The popup fades itself out in a coroutine and is then hidden again
 * for reuse. FillAchivementSite builds one list entry per achievement under a given parent and
 * caches it by ID, so repeated calls only refresh the unlocked ones.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;

public class Achievments : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it is null until this component's Start has run.
    /// </summary>
    public static Achievments achievmentInstance;
    public StoryPhaseOne StoryManager;
    public GameObject achvievmentUnlockPopup;
    public GameObject achievmentObjektList;

    private ProgramSupervisor ProgramSupervisor;
    /// <summary>
    /// Deserialized once in Start; the unlocked flags live only in these objects and start false on
    /// every load because they are not serialized.
    /// </summary>
    AchievementList achievements;

    /// <summary>
    /// Maps achievement ID to its instantiated list entry so FillAchivementSite creates each entry
    /// only once.
    /// </summary>
    private Dictionary<string, GameObject> listAchievements = new Dictionary<string, GameObject>();
    // Start is called before the first frame update
    void Start()
    {
        achievmentInstance = this;
        this.ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        this.ProgramSupervisor.Achievments = this;
        StoryManager = this.ProgramSupervisor.StoryManager;
        achievements = JsonUtility.FromJson<AchievementList>(Helper.ReadStreamingAssetFile(GameConfiguration.GameSettings.GameConfig.PATH_ACHIEVEMENTS, true));
        // Requires ProgramSupervisor.StoryManager to be assigned before this Start runs; from then
        // on the handler fires on every node change.
        this.ProgramSupervisor.StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;
    }

    private void OnStoryNodeChanged(string newNodeId)
    {
        switch(newNodeId)
        {
            // Only these two node IDs grant achievements; every other node ends in the default
            // branch.
            case "P_Hosting_Provider_Service_Model":
                AddAchievmentProgress("PIC_Hosting");
                break;
            case "P_Cloud_Hosting_Model":
                AddAchievmentProgress("PIC_Cloud");
                break;
            default:
                Debug.Log("kein Story Node");
                break;
        }
    }

    public void AddAchievmentProgress(string ID)
    {
        foreach (var item in achievements.achievementsList)
        {
            // The lookup uses ID, not the loop item: the first pass unlocks the entry and later
            // passes find it already unlocked, so the popup appears once per call and never again
            // for that ID.
            AchievementsArray achievementToUnlock = achievements.achievementsList.FirstOrDefault(x => x.ID == ID);
            if (!achievementToUnlock.unlocked)
            {
                achievementToUnlock.unlocked = true;
                ShowAchievemtNode(achievementToUnlock);
            }
        }
    }
    public void ShowAchievemtNode(AchievementsArray achievement)
    {
        achvievmentUnlockPopup.SetActive(true);
        GameObject achievemntObject = achvievmentUnlockPopup;
        // Index 1 is the second Image in hierarchy order, the icon; index 0 is the background that
        // RemoveAfterSec fades.
        var icon = achievemntObject.GetComponentsInChildren<Image>()[1];

        StartCoroutine(Helper.LoadTexture2D(achievement.icon, delegate(Texture2D texture) {
            icon.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }));
        achievemntObject.GetComponentInChildren<TextMeshProUGUI>().text = achievement.displayTitle;
        StartCoroutine(RemoveAfterSec(2));
    }
    IEnumerator RemoveAfterSec(int sec)
    {
        yield return new WaitForSeconds(sec);
        var objColor = achvievmentUnlockPopup.GetComponent<Image>().color;
        float originalAlpha = objColor.a;
        

        var objColorText = achvievmentUnlockPopup.GetComponentInChildren<TextMeshProUGUI>().color;
        float originalAlphaText = objColorText.a;

        var objColorPicture = achvievmentUnlockPopup.GetComponentsInChildren<Image>()[1].color;
        float originalAlphaPicture = objColorPicture.a;
        // Each step lowers background alpha by 0.01 and text and icon alpha by 0.02. From full
        // alpha the loop runs about 100 steps of at least 0.01 seconds each, and text and icon
        // reach zero after roughly 50.
        do
        {
            objColor.a -= 0.01f;
            objColorText.a -= 0.02f;
            objColorPicture.a -= 0.02f;
            achvievmentUnlockPopup.GetComponent<Image>().color = objColor;
           
            achvievmentUnlockPopup.GetComponentInChildren<TextMeshProUGUI>().color = objColorText;
          
            achvievmentUnlockPopup.GetComponentsInChildren<Image>()[1].color = objColorPicture;
            yield return new WaitForSeconds(0.01f);
        } while (objColor.a > 0.0f);

        // Original alphas are restored before deactivating, so the popup is fully visible the next
        // time it is shown.
        objColor.a = originalAlpha;
        objColorText.a = originalAlphaText;
        objColorPicture.a = originalAlphaPicture;

        achvievmentUnlockPopup.GetComponent<Image>().color = objColor;
        achvievmentUnlockPopup.GetComponentInChildren<TextMeshProUGUI>().color = objColorText;
        achvievmentUnlockPopup.GetComponentsInChildren<Image>()[1].color = objColorPicture;
        achvievmentUnlockPopup.SetActive(false);
    }
    public void FillAchivementSite(Transform parent)
    {
        foreach (var item in achievements.achievementsList)
        {
            // New entries start locked, showing the list-level hiddenIcon and the title only.
            if (!listAchievements.ContainsKey(item.ID))
            {
                GameObject achievemntObject = Instantiate(achievmentObjektList, parent);
                achievemntObject.SetActive(true);
                listAchievements.Add(item.ID, achievemntObject);
                var icon = achievemntObject.GetComponentsInChildren<Image>()[1];
               StartCoroutine(Helper.LoadTexture2D(achievements.hiddenIcon, delegate(Texture2D texture) {
                    icon.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    }
                ));
                achievemntObject.GetComponentsInChildren<TextMeshProUGUI>()[0].text = item.displayTitle;
            }
            // Runs on every call for unlocked items, so entries created earlier are updated once
            // their achievement unlocks.
            if (item.unlocked && listAchievements.ContainsKey(item.ID))
            {
                listAchievements[item.ID].GetComponentsInChildren<Image>()[0].color = new Color(0.98f, 0.824f, 0.894f);
                var icon = listAchievements[item.ID].GetComponentsInChildren<Image>()[1];
                StartCoroutine(Helper.LoadTexture2D(item.icon, delegate (Texture2D texture) {
                    icon.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }));
                // The second text component holds the description, which is shown only after
                // unlock.
                listAchievements[item.ID].GetComponentsInChildren<TextMeshProUGUI>()[1].text = item.description;
            }
        }
    }
}

[System.Serializable]
public class AchievementList
{
    public AchievementsArray[] achievementsList;
    public string hiddenIcon;
}
[System.Serializable]
public class AchievementsArray
{
    public string icon;
    public string hiddenIcon;
    public string displayTitle;
    public string description;
    public string ID;
    [System.NonSerialized]
    public bool unlocked;
}
