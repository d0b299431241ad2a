/*
 * Runs phase one of the story. Start loads the story JSON into lookup tables of problems and
 * solutions, sets the starting money and date, and picks the first problem after StoryBegin.
 * ProcessStoryEvent either reveals a solution of the current problem or completes a decision.
 * Completing a decision records it, applies its cost and bonus, advances one day, resolves the
 * next problem through getNextProblem and raises OnStoryNodeChanged. Reaching StoryEnd writes the
 * taken solutions and traits to log files and shows the end screen, from which phase two is
 * launched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;
using TMPro;

public class StoryPhaseOne : MonoBehaviour
{
    public Dictionary<string, StoryProblem> ProblemNodes { get; } = new Dictionary<string, StoryProblem>();
    public Dictionary<string, StorySolution> SolutionNodes { get; } = new Dictionary<string, StorySolution>();

    /// <summary>
    /// Kept in acquisition order and may repeat a trait; written to TraitsLog.txt at the end.
    /// </summary>
    public List<string> AquiredTraits { get; } = new List<string>();
    /// <summary>
    /// IDs of taken solutions; getNextProblem checks successor conditions against this set.
    /// </summary>
    public HashSet<string> EventHistory { get; } = new HashSet<string>();
    /// <summary>
    /// Keyed by problem ID; adding the same problem twice throws.
    /// </summary>
    public Dictionary<string, StoryProblem> SolvedProblems { get; } = new Dictionary<string, StoryProblem>();
    public int AvailableMoney { get {return money;} }

    private int money;
    private int fortification;
    private Story story;

    private ProgramSupervisor ProgramSupervisor;

    public GameObject EndScreenPrefab;
    public GameObject StartScreen;
    public GameObject StoryNodeSummaryContainerPrefab;

    [HideInInspector]
    public DateTime CurrentDateTime;
    [HideInInspector]
    public StoryProblem CurrentProblem;

    /// <summary>
    /// Raised with the new current problem ID after each completed decision.
    /// </summary>
    public delegate void StoryNodeChange(string newNodeId);
    public event StoryNodeChange OnStoryNodeChanged;
    void Start()
    {
        this.ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        this.ProgramSupervisor.StoryManager = this;

        this.money = GameConfiguration.GameSettings.GameConfig.START_MONEY;

        this.story = LoadStory(GameConfiguration.GameSettings.GameConfig.PATH_P1_STORY);
        // CurrentProblem becomes the first reachable successor of StoryBegin, not StoryBegin
        // itself.
        CurrentProblem = getNextProblem("StoryBegin");
        // Parsed with German culture rules, so the configured date puts the day before the month.
        this.CurrentDateTime = DateTime.Parse(GameConfiguration.GameSettings.GameConfig.START_DATE, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"));

        StartScreen.SetActive(true);
    }

    private Story LoadStory(String filePath)
    {
        Debug.Log("Loading story from " + filePath);
        Story loadedStory = JsonUtility.FromJson<Story>(Helper.ReadStreamingAssetFile(filePath, true));

        if (loadedStory.storyNodes == null || loadedStory.storyNodes.Length == 0)
        {
            Debug.LogWarning("WARNING: Story seems to be empty");
        }

        // One list for all problems, so a prereq that two nodes share is found.
        List<string> usedPrereqs = new List<string>();

        // load story problems and store inside a Dictionary for easier access
        foreach (StoryProblem problem in loadedStory.storyNodes)
        {
            try
            {
                // Dictionary.Add throws on a duplicate ID; the error is logged and rethrown, which
                // stops the load.
                ProblemNodes.Add(problem.id, problem);
            }
            catch (ArgumentException)
            {
                Debug.LogError("Duplicate Problem " + problem.id);
                throw;
            }

            if  (problem.solutions != null)
            {
                foreach (StorySolution solution in problem.solutions)
                {
                    try
                    {
                        SolutionNodes.Add(solution.id, solution);
                        // Reveal state starts from the authored flag on every load.
                        solution.solutionRevealed = solution.solutionInitiallyRevealed;
                    } catch(ArgumentException)
                    {
                        Debug.LogError("Duplicate Solution " + solution.id);
                        throw;
                    }
                }
            }

            // exclude end if it had prereq, as no other nodes link to this node and it would be misleading
            if (problem.prereq != null && problem.id != "StoryEnd")
            {
                // Prereqs are space-separated; a token already used by another problem is only
                // logged, and loading continues.
                foreach (string prereq in problem.prereq.Split(' '))
                {
                    if (!usedPrereqs.Contains(prereq))
                    {
                        usedPrereqs.Add(prereq); 
                    } else
                    {
                        Debug.LogError("Can't have multiple Nodes with the same prereq");
                    }
                }
            }
        }

        // A missing start or end node is only logged; getNextProblem("StoryBegin") in Start would
        // then log and return null.
        if (!ProblemNodes.ContainsKey("StoryBegin") || !ProblemNodes.ContainsKey("StoryEnd"))
        {
            Debug.LogError("No StoryBegin or StoryEnd Node found!");
        }

        return loadedStory;
    }

    public void ProcessStoryEvent(StoryEventType e, string solutionID)
    {
        StorySolution solution = GetSolutionByID(solutionID);
        if (solution == null)
        {
            Debug.LogError("ERROR: Solution '" + solutionID + "' could not be found");
            return;
        }

        switch (e)
        {

            case StoryEventType.REVEAL_SOLUTION:
                // Equals is reference equality on objects from the same lookup table, so only
                // solutions of the current problem can be revealed.
                if (Array.Exists(CurrentProblem.solutions, s => s.Equals(solution)))
                {
                    solution.solutionRevealed = true;
                    ProgramSupervisor.DashboardP1Extension.CreateSolutionButton(solution);
                    ProgramSupervisor.Taskbar.SetTaskDashboardAreaNotification(true);
                }
                else
                {
                    Debug.LogWarning(string.Format("Trying to reveal Solution {0}, but it's not part of the current problem {1}", solution.id, CurrentProblem.id));
                }

                break;

            case StoryEventType.COMPLETE_DECISION:
                // The history is updated before getNextProblem below, so successors gated on this
                // solution's ID can already be chosen.
                EventHistory.Add(solutionID);
                SolvedProblems.Add(CurrentProblem.id, CurrentProblem);
                solution.solutionTaken = true;

                if (solution.solutionTrait != null)
                {
                    AquiredTraits.Add(solution.solutionTrait);
                }

                // Cost and bonus are applied as given; the cost is subtracted whatever the current
                // balance.
                this.money -= solution.solutionCostMoney;
                this.fortification += solution.solutionBonusFortification;

                // Next day
                CurrentProblem = getNextProblem(solutionID);
                CurrentDateTime = CurrentDateTime.AddDays(1.00d);

                // Listeners run before the StoryEnd check, so they are also notified of the end
                // node.
                OnStoryNodeChanged(CurrentProblem.id);

                // Both sides come from the same dictionary, so this is true exactly when the next
                // problem is the StoryEnd node.
                if (CurrentProblem == GetProblemByID("StoryEnd"))
                {
                    StoryPhaseOneCompleted();
                }
                break;

            default:
                Debug.LogError("ERROR: Invalid event type");
                break;
        }
    }

    private void StoryPhaseOneCompleted()
    {
        WriteSolutionsLog();
        ShowPhaseOneSummary();
    }

    private void WriteSolutionsLog()
    {
        string logFilePath = Application.persistentDataPath + "/SolutionsLog.txt";
        Debug.Log("Writing taken solutions to " + logFilePath);
        // Both logs are overwritten rather than appended to, with one entry per line in
        // persistentDataPath.
        using (StreamWriter writer = new StreamWriter(logFilePath, false))
        {
            foreach (string solutionId in EventHistory)
            {
                writer.WriteLine(solutionId);
            }
        }

        logFilePath = Application.persistentDataPath + "/TraitsLog.txt";
        using (StreamWriter writer = new StreamWriter(logFilePath, false))
        {
            foreach (string trait in AquiredTraits)
            {
                writer.WriteLine(trait);
            }
        }
    }

    private void ShowPhaseOneSummary()
    {
        string jsonData = Helper.ReadStreamingAssetFile(GameConfiguration.GameSettings.GameConfig.PATH_P1_END_SCREEN_DATA, true);
        EndScreenData data = JsonUtility.FromJson<EndScreenData>(jsonData);

        GameObject endscreen = Instantiate(EndScreenPrefab);
        // These child paths are fixed, so the prefab must contain exactly these names.
        endscreen.transform.Find("Canvas/PopupFrame/Title").GetComponent<TextMeshProUGUI>().text = data.title;
        endscreen.transform.Find("Canvas/PopupFrame/Text").GetComponent<TextMeshProUGUI>().text = data.text;

        endscreen.transform.Find("Canvas/PopupFrame/ButtonGroup/phase2_button").GetComponent<Button>().onClick.AddListener(LaunchPhaseTwo);
        // A second listener on the same button removes the end screen after phase two is enabled.
        endscreen.transform.Find("Canvas/PopupFrame/ButtonGroup/phase2_button").GetComponent<Button>().onClick.AddListener(() => Destroy(endscreen));
        // Each click instantiates another summary.
        endscreen.transform.Find("Canvas/PopupFrame/ButtonGroup/summary_button").GetComponent<Button>().onClick.AddListener(() => Instantiate(StoryNodeSummaryContainerPrefab));
    }

    public void LaunchPhaseTwo()
    {
        GameObject.Find("GlobalCode").GetComponent<StoryPhaseTwo>().enabled = true;
        // Pins CurrentProblem to StoryEnd for phase two.
        CurrentProblem = GetProblemByID("StoryEnd");
    }

    public StorySolution GetSolutionByID(string solutionID)
    {
        StorySolution ret;
        // A missing ID yields null plus a warning rather than an exception, so callers must check
        // the result.
        if (!SolutionNodes.TryGetValue(solutionID, out ret))
        {
            Debug.LogWarning("WARNING: no solution '" + solutionID + "' found");
            return null;
        }
        return ret;
    }

    public StoryProblem GetProblemByID(string problemID)
    {
        StoryProblem ret;
        if (!ProblemNodes.TryGetValue(problemID, out ret))
        {
            Debug.LogWarning("WARNING: no problem '" + problemID + "' found");
            return null;
        }
        return ret;
    }

    public StoryProblem getNextProblem(string currentNodeId)
    {
        string[] successors;
        // Problem IDs are checked before solution IDs, so an ID present in both resolves as a
        // problem.
        if (ProblemNodes.ContainsKey(currentNodeId))
        {
            successors = ProblemNodes[currentNodeId].successor;
        } else if (SolutionNodes.ContainsKey(currentNodeId))
        {
            successors = SolutionNodes[currentNodeId].successor;
        } else
        {
            Debug.LogError("No successor to " + currentNodeId + " found");
            return null;
        }

        // Each successor reads "TargetProblemId [event ...]", and the first entry whose condition
        // holds wins. With no events the entry is unconditional; otherwise any one listed event in
        // EventHistory is enough. For example, ["P_A S_x S_y", "P_B"] returns P_A if S_y was taken
        // and P_B otherwise.
        foreach (string nextPotentialNode in successors)
        {
            string[] nextPotentialNodeSplit = nextPotentialNode.Split(' ');
            // The target must be a problem ID; the indexer throws for an unknown key.
            StoryProblem ret = ProblemNodes[nextPotentialNodeSplit[0]];

            if (nextPotentialNodeSplit.Length == 1) return ret;

            for (int i = 1; i < nextPotentialNodeSplit.Length; i++)
            {
                string neededEvent = nextPotentialNodeSplit[i];
                if (EventHistory.Contains(neededEvent)) return ret;
            }

            Debug.Log("Successor to " + currentNodeId + " found, but prereq condition not met.");
        }

        // Reached only when every entry listed events and none of them is in the history.
        Debug.LogError("No valid successor found for StoryNode " + currentNodeId);
                
        return null;
    }
}
