/*
 * Fills the phase-one decision panel with the current story problem's title, its tooltip and one
 * button for each initially revealed solution, and rebuilds all of this on every story node
 * change. Clicking a button opens a confirm popup. Confirming marks the checklist and sends a
 * COMPLETE_DECISION event with the solution id to StoryPhaseOne; declining only closes the popup.
 * Buttons are children under UIElements/Decisions named id + "_Button", which is how old ones are
 * found for removal and how the more-to-uncover indicator counts what is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DashP1Extension : MonoBehaviour
{
    private ProgramSupervisor ProgramSupervisor;

    // Interne Objektzuweisungen
    // Prefabs - Vorlagen zur Instanziierung mancher Buttons und Fenster
    public GameObject solutionButtonPrefab;

    //Project Manager
    public GameObject solutionConfirmPrefab;
    public GameObject checklistArea;
    public GameObject overviewPrefab;

    private StoryPhaseOne storyManager;

    private GameObject moreToUncoverIndicator;

    // Start is called before the first frame update
    void Start()
    {
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.DashboardP1Extension = this;
        // The story manager is fetched as StoryPhaseOne from the same GlobalCode object,
        // separately from ProgramSupervisor.StoryManager, which the event subscription uses.
        storyManager = GameObject.Find("GlobalCode").GetComponent<StoryPhaseOne>();

        moreToUncoverIndicator = transform.Find("UIElements/Decisions/MoreToUncover").gameObject;
        moreToUncoverIndicator.SetActive(true);

        // Subscribing before the first load means every later node change rebuilds the panel,
        // while the current problem is drawn once directly.
        ProgramSupervisor.StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;
        loadStoryNode(storyManager.CurrentProblem);
        transform.Find("Phase2Button").GetComponent<Button>().onClick.AddListener(storyManager.LaunchPhaseTwo);
    }

    ///////////////////////////////////////////////
    // Behandlung von Spieländerungen
    ///////////////////////////////////////////////

    private void OnStoryNodeChanged(string newNodeId)
    {
        loadStoryNode(storyManager.GetProblemByID(newNodeId));
    }

    private void loadStoryNode(StoryProblem storyNode)
    {
        // Buttons des vorigen Problems wieder entfernen
        foreach (Transform child in transform.Find("UIElements/Decisions"))
        {
            // Only children whose names contain _Button are removed, so the MoreToUncover
            // indicator under Decisions survives.
            if (child.gameObject.name.Contains("_Button"))
            {
                Destroy(child.gameObject);
            }
        }



        GameObject decisionTitle = transform.Find("UIElements/DecisionTitle").gameObject;
        decisionTitle.GetComponent<TextMeshProUGUI>().text = storyNode.title;

        // tooltip
        decisionTitle.GetComponent<TooltipUser>().TooltipText = storyNode.getTooltipText();

        // No dynamic content for final problems
        if (storyNode.id != "StoryEnd" && storyNode.id != "StoryBegin")
        {
            // A node without solutions logs an error and returns after its title and tooltip are
            // already set, leaving no buttons.
            if (storyNode.solutions == null)
            {
                Debug.LogError("Node " + storyNode.id + " has no solutions");
                return;
            }
            foreach (StorySolution s in storyNode.solutions)
            {
                if (s.solutionInitiallyRevealed)
                {
                    CreateSolutionButton(s);
                }
            }
        }

    }

    public void CreateSolutionButton(StorySolution solution)
    {
        GameObject solutionButton = Instantiate(solutionButtonPrefab);
        solutionButton.transform.SetParent(gameObject.transform.Find("UIElements/Decisions"), false);
        solutionButton.name = solution.id + "_Button";
        solutionButton.GetComponentInChildren<TextMeshProUGUI>().text = solution.title;
        // The tooltip is told whether the solution is unaffordable: with 500 available and a cost
        // of 800 it gets true and the button below is disabled, while an exact match of 800 stays
        // clickable.
        solutionButton.GetComponent<TooltipUser>().TooltipText = solution.getTooltipText(storyManager.AvailableMoney < solution.solutionCostMoney);
        solutionButton.GetComponent<Button>().onClick.AddListener(() => showSolutionConfirmDialog(solution));

        if (storyManager.AvailableMoney < solution.solutionCostMoney)
        {
            solutionButton.GetComponent<Button>().interactable = false;
        }

        // check if some solutions are not yet displayed
        if (System.Array.FindAll(storyManager.CurrentProblem.solutions, s => transform.Find("UIElements/Decisions/" + s.id + "_Button")).Length < storyManager.CurrentProblem.solutions.Length)
        {
            moreToUncoverIndicator.SetActive(true);
            moreToUncoverIndicator.transform.SetAsLastSibling();
        }
        else
        {
            moreToUncoverIndicator.SetActive(false);
        }

    }


    private void showSolutionConfirmDialog(StorySolution solution)
    {
        GameObject dialog = Instantiate(solutionConfirmPrefab);
        dialog.transform.Find("Canvas/PopupFrame/SolutionTitle").gameObject.GetComponentInChildren<TextMeshProUGUI>().text = solution.title;
        // Falls back to the short description only when longDescription is null.
        dialog.transform.Find("Canvas/PopupFrame/SolutionText").gameObject.GetComponentInChildren<TextMeshProUGUI>().text = solution.longDescription != null ? solution.longDescription : solution.description;
        dialog.transform.Find("Canvas/PopupFrame/SolutionCost").gameObject.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("Kosten:\t{0}€", solution.solutionCostMoney);
        dialog.transform.Find("Canvas/PopupFrame/ButtonGroup/Yes_Button").GetComponent<Button>().onClick.AddListener(() => confirmDialogYes(solution, dialog));
        dialog.transform.Find("Canvas/PopupFrame/ButtonGroup/No_Button").GetComponent<Button>().onClick.AddListener(() => confirmDialogClose(dialog));
    }
    private void confirmDialogYes(StorySolution solution, GameObject dialog)
    {
        //solution on click hinzufügte: Ändern CheckSymbol
        if (solution.id == "S_Cloud_Hosting_Model_Private" || solution.id == "S_Cloud_Hosting_Model_Public" || solution.id == "S_Cloud_Hosting_Model_Hybrid" || solution.id == "S_Security_Check_Select_Contractor_Self")
        {
            checklistArea.GetComponent<CheckSymbolManager>().changeCheckmarkHalf();
        }
        else
        {
            checklistArea.GetComponent<CheckSymbolManager>().changeCheckmark();
        }

        storyManager.ProcessStoryEvent(StoryEventType.COMPLETE_DECISION, solution.id);
        Destroy(dialog);
    }

    private void confirmDialogClose(GameObject dialog)
    {
        Destroy(dialog);
    }


}
