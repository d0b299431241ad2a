using UnityEngine;

//THIS CLASS CONTROLS THE CHANGE OF THE ICONS IN THE DIARY IN PHASE 2 TO COMPLETED TASKS

public class Icon : MonoBehaviour
{
    /// <summary>
    /// Only sprite slots are held here; the empty Start and Update do nothing.
    /// </summary>
    public Sprite Icon_Active;
    public Sprite Icon_Normal;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
