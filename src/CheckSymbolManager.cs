/*
 * Steps through an ordered row of checkmark images, swapping each one's sprite as progress is
 * made.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckSymbolManager : MonoBehaviour
{
    public GameObject[] checkmarks;
    private int changedMarks = 0;
    public Sprite changedImage;
    public Sprite changeImageHalf;
    StoryPhaseOne storyManager;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void changeCheckmark(){
        // changedMarks counts completed marks; once it reaches the array length, further calls do
        // nothing.
        if (changedMarks < checkmarks.Length){
            checkmarks[changedMarks].GetComponent<Image>().sprite = changedImage;
            changedMarks++;
        }
    }

    /// <summary>
    /// The half sprite goes on the current index without advancing, so the next changeCheckmark
    /// overwrites it with the full sprite.
    /// </summary>
    public void changeCheckmarkHalf(){
        if (changedMarks < checkmarks.Length){
            checkmarks[changedMarks].GetComponent<Image>().sprite = changeImageHalf;
        }
    }
}
