/*
 * Keeps the phase-two extension panel in step with StoryPhaseTwo on each frame. It shows the cycle
 * count and shows each section label only while a timer of that type exists. It mirrors the active
 * timers as UI rows: DASHBOARD_COUNTER timers become activity rows under ActiveTasks and
 * PENDING_INCIDENT timers become rows under PendingIncidents. Each row is named by its timer id,
 * so later frames find and update it instead of creating a duplicate. Awake registers the
 * component with ProgramSupervisor and caches StoryPhaseTwo, so both are set before any Update
 * runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SerializableData;

public class DashP2Extension : MonoBehaviour
{
    // Referenzen
    private ProgramSupervisor ProgramSupervisor;
    private StoryPhaseTwo StoryPhaseTwo;

    // Ausgefuellte, Text, etc. Objektreferenzen
    public GameObject CycleValue;

    // Prefabs
    public GameObject DashboardActivityPrefab;

    // Text-Objekte, deren Inhalt zur Laufzeit entdeckt wird
    public GameObject ActiveTasks;
    public GameObject PendingIncidents;

    public GameObject PendingIncidentPrefab;

    public GameObject ActiveTasks_label;
    public GameObject PendingIncidents_label;

    // Sprites for statistic icons
    public Sprite iconTask;
    public Sprite iconUserRateUp;
    public Sprite iconUserRateDown;
    public Sprite iconIncomeUp;
    public Sprite iconIncomeDown;

    // Awake is called when the script instance is being loaded.
    // https://docs.unity3d.com/ScriptReference/MonoBehaviour.Awake.html
    private void Awake()
    {
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.DashboardP2Extension = this;

        StoryPhaseTwo = ProgramSupervisor.StoryPhaseTwo;
    }


    // Update is called once per frame
    void Update()
    {

        CycleValue.GetComponent<TextMeshProUGUI>().text = StoryPhaseTwo.CycleCount.ToString();
        ActiveTasks_label.gameObject.SetActive(StoryPhaseTwo.activeTimers.Exists(x => x.type == TimerObjectType.DASHBOARD_COUNTER));
        PendingIncidents_label.gameObject.SetActive(StoryPhaseTwo.activeTimers.Exists(x => x.type == TimerObjectType.PENDING_INCIDENT));

        // The shared activeTimers list is sorted in place by TimerObject's own ordering, so every
        // other reader of it also sees the new order.
        StoryPhaseTwo.activeTimers.Sort();

        foreach (TimerObject timer in StoryPhaseTwo.activeTimers)
        {
            switch (timer.type)
            {
                case (TimerObjectType.DASHBOARD_COUNTER):
                    // A counter timer without an icon gets no row and logs this warning again on
                    // every frame.
                    if (timer.icon == null)
                    {
                        Debug.LogWarning($"Timer of type {TimerObjectType.DASHBOARD_COUNTER} with icon==null is not supported");

                    }
                    else if (!ActiveTasks.transform.Find(timer.id))
                    {
                        GameObject activityElement = Instantiate(DashboardActivityPrefab);

                        // The created row is stored on the timer as uiObject and named by its id,
                        // which is the key the Find above uses.
                        timer.uiObject = activityElement;
                        activityElement.name = timer.id;
                        activityElement.transform.SetParent(ActiveTasks.transform, false);

                        activityElement.GetComponentInChildren<TextMeshProUGUI>().text = timer.ToString();
                        activityElement.GetComponentInChildren<Image>().sprite = timer.icon;
                    }
                    else
                    {
                        Transform DashboardActivity = ActiveTasks.transform.Find(timer.id);
                        // The sibling index is the timer's position in the whole sorted list,
                        // counter and incident timers together, so rows keep the sorted order
                        // within their parent.
                        DashboardActivity.SetSiblingIndex(StoryPhaseTwo.activeTimers.IndexOf(timer));
                        DashboardActivity.GetComponentInChildren<TextMeshProUGUI>().text = timer.ToString();
                    }
                    break;
                case (TimerObjectType.PENDING_INCIDENT):
                    if (!PendingIncidents.transform.Find(timer.id))
                    {
                        GameObject pendingIncidentElement = Instantiate(PendingIncidentPrefab);
                        pendingIncidentElement.transform.SetParent(PendingIncidents.transform, false);
                        timer.uiObject = pendingIncidentElement;
                        pendingIncidentElement.name = timer.id;
                        pendingIncidentElement.GetComponentInChildren<TextMeshProUGUI>().text = timer.ToString();
                        // The click handler captures this timer and casts its data to Incident
                        // only when pressed.
                        pendingIncidentElement.GetComponentInChildren<Button>().onClick.AddListener(() => StoryPhaseTwo.ShowIncidentPopup((Incident) timer.data));
                    }
                    else
                    {
                        Transform pendingIncident = PendingIncidents.transform.Find(timer.id);
                        pendingIncident.SetSiblingIndex(StoryPhaseTwo.activeTimers.IndexOf(timer));
                        pendingIncident.GetComponentInChildren<TextMeshProUGUI>().text = timer.ToString();
                        // The slider shows duration over originalDuration and is set only on
                        // updates, not when the row is created.
                        pendingIncident.GetComponentInChildren<Slider>().value = timer.duration / timer.originalDuration;
                    }
                    break;
            }
        }

    }
}
