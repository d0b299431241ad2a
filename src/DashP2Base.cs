using UnityEngine;
using UnityEngine.UI;
using TMPro;


//THIS CLASS SETS THE CONTENT OF THE PROSPECT MANAGEMENT PRO WINDOW IN PHASE 2


public class DashP2Base : MonoBehaviour, IOpenableDashboard
{
    // Referenzen auf Programmteile
    private ProgramSupervisor ProgramSupervisor;

    public GameObject UsersValue;
    public GameObject UserRateValue;
    public GameObject IncomeValue;

    public GameObject MoneyValue;
    public GameObject ProgressBar;
    public GameObject PauseButton;
    public GameObject FastForwardButton;
    public GameObject extensionPanel;

    private StoryPhaseTwo StoryPhaseTwo;

    //Animation-----------------------------------
    Vector3 openPosition;
    Vector3 closedPosition;

    public bool ExtensionOpen { get; set; }

    public GameObject ratingTester;

    // Start is called before the first frame update
    void Start()
    {
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.DashboardP2 = this;
        // Registering as the taskbar's current dashboard ties this panel to the taskbar in phase
        // two.
        ProgramSupervisor.Taskbar.CurrentDashboard = this;
        // Referenzen auf die Programm-Core holen
        StoryPhaseTwo = ProgramSupervisor.StoryPhaseTwo;


        // Each button toggles the current state it reads at click time, so one button both pauses
        // and resumes.
        PauseButton.gameObject.GetComponent<Button>().onClick.AddListener(() => ProgramSupervisor.StoryPhaseTwo.PauseTime(!ProgramSupervisor.StoryPhaseTwo.TimePaused));
        FastForwardButton.gameObject.GetComponent<Button>().onClick.AddListener(() => ProgramSupervisor.StoryPhaseTwo.FastForwardTime(!ProgramSupervisor.StoryPhaseTwo.TimeFastForwarding));

        //Setzen der Position der Animation
        openPosition = extensionPanel.transform.position;
        closedPosition = new Vector3(openPosition.x, openPosition.y - Screen.height, openPosition.z);
        // Unlike phase one, the extension starts open here.
        OpenExtension(true);
    }

    // Update is called once per frame
    void Update()
    {
        UsersValue.GetComponent<TextMeshProUGUI>().text = StoryPhaseTwo.Users.ToString();
        // The sign follows the leave threshold, as UserInterval does; the count is shown by its size.
        UserRateValue.GetComponent<TextMeshProUGUI>().text = $"{(StoryPhaseTwo.Rating > GameConfiguration.GameSettings.GameConfig.RATING_USER_LEAVE_THRESHOLD ? "+" : "-")}{Mathf.Abs(StoryPhaseTwo.UsersPerCycle)} / Tag";
        // The sign is followed by a space, so a positive income reads as "+ 50 / Tag". Zero and
        // negative values get no prefix.
        IncomeValue.GetComponent<TextMeshProUGUI>().text = $"{(StoryPhaseTwo.IncomePerCycle > 0 ? "+" : "")} {StoryPhaseTwo.IncomePerCycle} / Tag";
        MoneyValue.GetComponent<TextMeshProUGUI>().text = StoryPhaseTwo.Money.ToString();

        //wenn incindent, dann nix
        if (ProgressBar.activeSelf)
        {
            ProgressBar.GetComponent<Slider>().value = ProgramSupervisor.StoryPhaseTwo.CurrentCycleProgress;
        }

    }

    ///////////////////////////////////////////////
    // Timelord menu
    ///////////////////////////////////////////////

    public void TogglePauseButton()
    {
        // This goes through the button's onClick so the keyboard or menu path runs the same toggle
        // listener.
        PauseButton.gameObject.GetComponent<Button>().onClick.Invoke();
    }

    ///////////////////////////////////////////////
    //Extension-Bereich
    ///////////////////////////////////////////////
    // auf Öffnen des Menues warten...

    public void OpenExtension(bool newOpenStatus)
    {
        ExtensionOpen = newOpenStatus;

        extensionPanel.GetComponent<FadeScript>().startFade(newOpenStatus, false);
    }
}
