using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameMenu : MonoBehaviour
{

    // Prefabs - Vorlagen zur Instanziierung mancher Buttons und Fenster

    // dies ist die Entscheidungsübersicht-Vorlage
    public GameObject overviewPrefab;

    public GameObject ButtonEntscheidung;

    public GameObject TooltipSpam;

    private bool timePausedBeforeMenu;
   
    private void Start()
    {
        //Öffnet die Entscheidungsübersicht beim Klick auf den Button.
        ButtonEntscheidung.GetComponent<Button>().onClick.AddListener(() => Instantiate(overviewPrefab)); 
    }

    private void OnEnable()
    {
        // Opening the menu pauses phase-two time. This check skips it in phase one, when
        // StoryPhaseTwo is null.
        if (ProgramSupervisor.instance.StoryPhaseTwo != null)
        {
            timePausedBeforeMenu = ProgramSupervisor.instance.StoryPhaseTwo.TimePaused;
            ProgramSupervisor.instance.StoryPhaseTwo.PauseTime(true);
        }
    }

    private void OnDisable()
    {
        if (ProgramSupervisor.instance.StoryPhaseTwo != null)
        {
            // Closing the menu leaves time as it was before the menu opened, so a pause or an
            // ended phase two stays stopped.
            ProgramSupervisor.instance.StoryPhaseTwo.PauseTime(timePausedBeforeMenu);
        }
    }

    public void StartRemoveAfterSec(int sec)
    {
        StartCoroutine(RemoveAfterSec(sec));
    }


    private IEnumerator RemoveAfterSec(int sec)
    {
        yield return new WaitForSeconds(sec);

        Color objColor = TooltipSpam.GetComponent<Image>().color;
        float originalAlpha = objColor.a;
        // The fade lowers alpha by 0.01 per step. From 1.0 that takes about 100 steps, at least
        // one second, and a single step always runs even if alpha is already 0.
        do
        {
            objColor.a -= 0.01f;
            TooltipSpam.GetComponent<Image>().color = objColor;
            yield return new WaitForSeconds(0.01f);
        } while (objColor.a > 0);
        // Alpha is restored after hiding, so the next SetActive(true) shows the object fully
        // opaque.
        objColor.a = originalAlpha;
        TooltipSpam.GetComponent<Image>().color = objColor;
        TooltipSpam.SetActive(false);

    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
