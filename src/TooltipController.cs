using UnityEngine;
using TMPro;

/// <summary>
/// Indicates what happens when someone hoovers on a clickable object with a statement about the object
/// </summary>
public class TooltipController : MonoBehaviour
{
    /// <summary>
    /// Read once by every TooltipUser in its Start; changing this later does not change their
    /// delay.
    /// </summary>
    public float DelaySeconds = 0.75f;

    //Padding for the tooltip box
    //can still be changed in code to make sure the Text fits in the box as needed
    [SerializeField]
    private float screenEdgePadding = 5f;

    //Location of the offset
    [SerializeField]
    private Vector2 offset;

    //Location of the canvas showing the tooltip
    private Canvas tooltipCanvas;

    //Location of the container for the tooltip
    private GameObject tooltipContainer;

    private RectTransform tooltipContainerTransform;
    
    //Location of the text in the tooltip
    private TextMeshProUGUI tooltipText;

    //Initialize the tooltip
    void Start()
    {
        //Set the tooltip container to its absolute location in the tooltip prefab
        tooltipContainer = transform.Find("TooltipCanvas/TooltipContainer").gameObject;
        tooltipContainerTransform = tooltipContainer.GetComponent<RectTransform>();

        //Set the canvas to its absolute location in the tooltip prefab
        tooltipCanvas = gameObject.GetComponentInChildren<Canvas>();

        //Set the text container to its absolute location in the tooltip prefab
        tooltipText = transform.Find("TooltipCanvas/TooltipContainer/Text").gameObject.GetComponent<TextMeshProUGUI>();

        //Hide the tooltip until it is needed
        HideTooltip();
    }

    /// <summary>
    /// The position is updated every frame even while the tooltip is hidden, so it appears at the
    /// right spot straight away.
    /// </summary>
    void Update()
    {
        //Move the tooltip along with the mouse

        //where is the mouse?
        Vector3 mousePos = Input.mousePosition;

        Vector3 tooltipLocation = new Vector3(0, 0, 0);

        //size of the tooltip on screen
        float tooltipWidth = tooltipContainerTransform.rect.width * tooltipCanvas.scaleFactor;
        float tooltipHeight = tooltipContainerTransform.rect.height * tooltipCanvas.scaleFactor;

        //Prevent the tooltip from going off screen, if it's at the edge
        tooltipLocation.x = Mathf.Max(screenEdgePadding, Mathf.Min(mousePos.x + offset.x, Screen.width - tooltipWidth - screenEdgePadding));
        tooltipLocation.y = Mathf.Max(screenEdgePadding, Mathf.Min(mousePos.y + offset.y, Screen.height - tooltipHeight - screenEdgePadding));

        //set the new Location of the tooltip
        tooltipContainerTransform.transform.position = tooltipLocation;
    }

    public void ShowTooltip(string text, bool useMinWidth)
    {
        tooltipText.text = text;

        // This sets an artificial minimum width so that the tooltip's width is not
        // affected by the preferred width of its first text field. Setting the
        // preferredWidth parameter itself does not work, because this LayoutElement 
        // is stretched along the parent's width rather then scaling with it.
        tooltipText.GetComponent<UnityEngine.UI.LayoutElement>().preferredWidth = useMinWidth ? 350 : -1;

        //Show the ToolTip
        tooltipContainer.SetActive(true);

        //Cause of certain Fonts there is a need for recalulation of the German Text in the ToolTipcontainer
        // -> https://forum.unity.com/threads/fix-for-canvas-text-rendering-like-crap-in-german.289368/
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(tooltipContainerTransform);
    }


    public void HideTooltip()
    {
        tooltipContainer.SetActive(false);
    }
}
