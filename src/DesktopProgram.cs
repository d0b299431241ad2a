/*
 * Registers the desktop with the supervisor on the "GlobalCode" object and wires two buttons that
 * open instruction pages. Each click switches the supervisor to the browser object, then asks the
 * browser to show the named page.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DesktopProgram : MonoBehaviour
{
    private ProgramSupervisor ProgramSupervisor;
    public BrowserProgram Browser;

    public GameObject ButtonAnleitung;
    public GameObject ButtonAnleitungP2;

    public GameObject BrowserGo;

    private void Start()
    {
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.Desktop = this;

        ButtonAnleitung.GetComponent<Button>().onClick.AddListener(delegate 
        {
            AnleitungÖffnen("Anleitung");
            // Achievment ALARM!
            Achievments.achievmentInstance.AddAchievmentProgress("PIC_ReadMe");
        });
        
        ButtonAnleitungP2.GetComponent<Button>().onClick.AddListener(delegate
        {
            AnleitungÖffnen("Anleitung Phase2");
        });
    }

    private void Update()
    {
    }

    private void AnleitungÖffnen(string name)
    {
        ProgramSupervisor.SwitchToProgram(BrowserGo);
        Browser.showWebsite(name);
    }
}
