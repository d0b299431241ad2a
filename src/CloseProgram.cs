using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button handler that returns to the desktop program through the shared supervisor.
/// </summary>
public class CloseProgram : MonoBehaviour
{
    private ProgramSupervisor ProgramSupervisor;
    public GameObject DesktopGo;

    // Start is called before the first frame update
    void Start()
    {
        // Requires a scene object named "GlobalCode" that carries a ProgramSupervisor.
        this.ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void closeProgramKlick()
    {
        ProgramSupervisor.SwitchToProgram(DesktopGo);
    }
}
