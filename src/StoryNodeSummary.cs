using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;

/// <summary>
/// Summary über bisher bekannte/getroffene Entscheidungen und Lösungen
/// </summary>
public class StoryNodeSummary : MonoBehaviour
{
    /// <summary>
    /// Containers for each decision are added under this object in the order
    /// StoryManager.ProblemNodes yields its values, so that order is the order shown on the page.
    /// </summary>
    public GameObject ScrollViewContent;
    public GameObject StoryNodeSummaryContainerPrefab;
    public GameObject RoundButtonPrefab;

    //reference to the StoryPhaseOne script
    private StoryPhaseOne StoryManager;

    /// <summary>
    /// Builds the page once when the object starts; decisions made after that are not reflected
    /// until the page is created again.
    /// </summary>
    void Start()
    {
        //get the StoryPhaseOne script
        StoryManager = GameObject.Find("GlobalCode").GetComponent<StoryPhaseOne>();

        // Counts only problems that have a solutions list, so the "Entscheidung" numbers stay
        // consecutive even when problems without solutions are skipped.
        int problemCounter = 0;
        foreach (StoryProblem problem in StoryManager.ProblemNodes.Values)
        {
            // Problems whose solutions list is null get no container at all.
            if (problem.solutions != null)
            {
                //instantiate a new StoryNodeSummaryContainer (acts as the rectangle on the summary site)
                GameObject newContainer = GameObject.Instantiate(StoryNodeSummaryContainerPrefab);
                // Passing false keeps the prefab's local layout values instead of converting its
                // world position into the scroll content's space.
                newContainer.transform.SetParent(ScrollViewContent.transform, false);

                //set the labels' values
                newContainer.transform.Find("decision_number_value").GetComponent<TextMeshProUGUI>().text = string.Format("Entscheidung {0}", ++problemCounter);
                newContainer.transform.Find("decision_title_value").GetComponent<TextMeshProUGUI>().text = problem.title;

                //if the current problem was solved
                if (StoryManager.SolvedProblems.ContainsKey(problem.id))
                {
                    //has the unknown options field been added already?
                    bool addedUnknownOptions = false;

                    // Taken, revealed and unknown options are sorted into separate containers; at
                    // most one "???" button is added however many options are still unknown.
                    foreach (StorySolution solution in problem.solutions)
                    {
                        if (solution.solutionTaken)
                        {
                            //instantiate a new solutions round button and set the label's text to the solutions title
                            GameObject newRoundButton = GameObject.Instantiate(RoundButtonPrefab);
                            newRoundButton.name = solution.id + "_Button";
                            newRoundButton.GetComponentInChildren<TextMeshProUGUI>().text = solution.title;

                            // Written inside the loop, so if more than one solution were marked as
                            // taken, the cost of the last one wins.
                            newContainer.transform.Find("costs_group/costs_value").GetComponent<TextMeshProUGUI>().text = string.Format("{0} €", solution.solutionCostMoney);

                            // Only the taken solution stays clickable; the other buttons below are
                            // set non-interactable.
                            newRoundButton.transform.SetParent(newContainer.transform.Find("chosen_solution_container"), false);

                            newRoundButton.GetComponent<TooltipUser>().TooltipText = solution.getTooltipText(false);
                        }
                        else if (solution.solutionRevealed)
                        {
                            GameObject newRoundButton = GameObject.Instantiate(RoundButtonPrefab);
                            newRoundButton.name = solution.id + "_Button";
                            newRoundButton.GetComponentInChildren<TextMeshProUGUI>().text = solution.title;

                            //set the button to be not clickable
                            newRoundButton.GetComponent<Button>().interactable = false;

                            newRoundButton.transform.SetParent(newContainer.transform.Find("solutions_container"), false);

                            newRoundButton.GetComponent<TooltipUser>().TooltipText = solution.getTooltipText(false);
                        }
                        //if solution not known instantiate field with "???"
                        else if (!addedUnknownOptions)
                        {
                            GameObject newRoundButton = GameObject.Instantiate(RoundButtonPrefab);
                            newRoundButton.name = solution.id + "_Button";
                            // This title is overwritten with "???" below; the button name still
                            // carries the id of the first unknown solution.
                            newRoundButton.GetComponentInChildren<TextMeshProUGUI>().text = solution.title;

                            //set the button to be not clickable
                            newRoundButton.GetComponent<Button>().interactable = false;

                            newRoundButton.transform.SetParent(newContainer.transform.Find("solutions_container"), false);

                            //setting solution name
                            newRoundButton.GetComponentInChildren<TextMeshProUGUI>().text = "???";

                            // Later unknown solutions are skipped, so one "???" stands for all of
                            // them.
                            addedUnknownOptions = true;

                            //move unknown object to the end
                            newRoundButton.transform.SetAsLastSibling();
                        }
                    }
                }
                else
                {
                    //deactivate empty labels
                    newContainer.transform.Find("costs_group").gameObject.SetActive(false);
                    // An unsolved problem has no chosen option or cost, so those labels are hidden
                    // rather than left empty.
                    newContainer.transform.Find("chosen_solution_label").gameObject.SetActive(false);

                    //if this is the current problem underline it
                    if (StoryManager.CurrentProblem == problem)
                    {
                        // Underlining the number marks the decision that is currently open.
                        newContainer.transform.Find("decision_number_value").GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Underline;

                        //has the unknown options field been added already?
                        bool addedUnknownOptions = false;

                        // Here no solution can be taken yet, so only revealed and unknown options
                        // are listed.
                        foreach (StorySolution solution in problem.solutions)
                        {
                            if (solution.solutionRevealed)
                            {
                                GameObject newRoundButton = GameObject.Instantiate(RoundButtonPrefab);
                                newRoundButton.name = solution.id + "_Button";
                                newRoundButton.GetComponentInChildren<TextMeshProUGUI>().text = solution.title;

                                //set the button to be not clickable
                                newRoundButton.GetComponent<Button>().interactable = false;

                                newRoundButton.transform.SetParent(newContainer.transform.Find("solutions_container"), false);

                                newRoundButton.GetComponent<TooltipUser>().TooltipText = solution.getTooltipText(false);
                            }
                            //if solution not known instantiate field with "???"
                            else if (!addedUnknownOptions)
                            {
                                GameObject newRoundButton = GameObject.Instantiate(RoundButtonPrefab);
                                newRoundButton.name = solution.id + "_Button";
                                newRoundButton.GetComponentInChildren<TextMeshProUGUI>().text = solution.title;

                                //set the button to be not clickable
                                newRoundButton.GetComponent<Button>().interactable = false;

                                newRoundButton.transform.SetParent(newContainer.transform.Find("solutions_container"), false);

                                //setting solution name
                                newRoundButton.GetComponentInChildren<TextMeshProUGUI>().text = "???";

                                addedUnknownOptions = true;

                                //move unknown object to the end
                                newRoundButton.transform.SetAsLastSibling();
                            }
                        }
                    }
                    else
                    {
                        // Future problems show no option buttons, only a "???" line appended to
                        // the label text.
                        TextMeshProUGUI solutionsLabel = newContainer.transform.Find("solutions_label").GetComponent<TextMeshProUGUI>();
                        solutionsLabel.text += "\n???";
                    }
                }
            }
        }
    }
}
