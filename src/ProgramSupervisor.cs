/*
 * Serves as a central hub on the GlobalCode object, holding references to the program components
 * and story managers so they can find each other. Start subscribes to story node changes. Each
 * change returns to the desktop and opens the dashboard extension, and program switching goes
 * through the taskbar.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProgramSupervisor : MonoBehaviour
{
    public static ProgramSupervisor instance;

    //Reference to programs
    public Taskbar Taskbar;
    public DashP1Base DashboardP1;
    public DashP1Extension DashboardP1Extension;
    public DashP2Base DashboardP2;
    public DashP2Extension DashboardP2Extension;

    public StoryPhaseOne StoryManager;

    public EMailProgram EMail;

    public BrowserProgram Browser;

    public ChatProgram Chat;
    public DesktopProgram Desktop;
    
    public StoryPhaseTwo StoryPhaseTwo;

    public MonitoringProgram MonitoringProgram;

    public Achievments Achievments;

    // Usefull variables
    public Dictionary<string, GameObject> programs { get; } = new Dictionary<string, GameObject>();

    void Start(){
        instance = this;
        StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;
    }

    private void OnStoryNodeChanged(string newNodeId)
    {
        // Without a "Desktop" entry in programs, a node change has no effect here.
        if (programs.ContainsKey("Desktop"))
        {
            SwitchToProgram(programs["Desktop"]);
            DashboardP1.OpenExtension(true);
        }
    }

    public void SwitchToProgram(GameObject programToOpen){
        Taskbar.OpenProgram(programToOpen);
    }
}
