using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DashP1Base : MonoBehaviour, IOpenableDashboard
{
    // Referenz auf den ProgramSupervisor
    private ProgramSupervisor ProgramSupervisor;

    // Interne Objektzuweisungen
    // UI-Objekte zum Befuellen mit Programminhalten
    public GameObject money;
    public GameObject checklist;

    public GameObject overviewPrefab;
    public GameObject extensionPanel;

    //Animation---------------------------------
    Vector3 openPosition;
    Vector3 closedPosition;

    public bool ExtensionOpen { get; set; }

    private void Start()

    {
        // ProessSpuervisor-Referenz holen und auf dich selbst referenzieren
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        // The handler added below is never removed, so the supervisor keeps this dashboard
        // registered as long as the story manager lives.
        ProgramSupervisor.DashboardP1 = this;

        // Kontostand updaten bzw. erstnmal hintragen
        UpdateMoneyCounter(GameConfiguration.GameSettings.GameConfig.START_MONEY);

        // in den ProgramSupervisor registrieren, dass StoryNodeChanged berufen wird, wenn sich ein StoryNode ändert
        //die berufene methode ist onStoryNodeChange. wird bei bedarf von storymanager aus berufen.
        ProgramSupervisor.StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;

        // Buttonreferenz (derzeit Checklist) so setzen, dass diese die Entscheidungsübersicht öffnet
        checklist.GetComponent<Button>().onClick.AddListener(() => Instantiate(overviewPrefab));

        //Setzen der Position der Animation
        openPosition = extensionPanel.transform.position;
        // The closed position is one screen height below the open one, which keeps the panel off
        // screen; neither position is read again in this class.
        closedPosition = new Vector3(openPosition.x, openPosition.y - Screen.height, openPosition.z);
        // Phase one starts with the extension closed. The fade itself is left to FadeScript.
        OpenExtension(false);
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

    ///////////////////////////////////////////////
    // Behandlung von Spieländerungen
    ///////////////////////////////////////////////

    private void OnStoryNodeChanged(string newNodeId)
    {
        // The story manager's budget is read again on every node change, so the counter follows
        // each decision's cost.
        UpdateMoneyCounter(ProgramSupervisor.StoryManager.AvailableMoney);
    }

    private void UpdateMoneyCounter(int newMoney)
    {
        // The value is shown as a plain integer with no currency sign.
        money.GetComponent<TextMeshProUGUI>().text = newMoney.ToString();
    }
}
