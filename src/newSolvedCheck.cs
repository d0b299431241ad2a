using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only holds the check images assigned in the Inspector; the class itself does nothing with them.
/// </summary>
public class newSolvedCheck : MonoBehaviour
{
    private ProgramSupervisor ProgramSupervisor;
    public Image Check_1;
    public Image Check_2;
    public Image Check_2_1;
    public Image Check_3;
    public Image Check_4;
    public Image Check_5;
    public Image Check_6;
    public Image Check_7;
    public Image Check_8;
    public Image Check_8_1;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
