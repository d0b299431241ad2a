using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// This should be put on objects that have a Tooltip/Should not be used in prefabs
/// </summary>
public class TooltipUser : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private TooltipController tooltipController;
    public string TooltipText = "";
    public float delay;

    /// <summary>
    /// When true the tooltip gets a 350 unit minimum width; set it to false for short labels.
    /// </summary>
    public bool UseMinWidth = true;

    private float countdown;

    private Vector3 lastMousePos;
    private bool countMouseStillTime;

    void Start()
    {
        //Set tooltip controller to find absolute location
        tooltipController = GameObject.Find("Tooltip").gameObject.GetComponent<TooltipController>();
        //Get the countdown for tooltip
        delay = GameObject.Find("Tooltip").gameObject.GetComponent<TooltipController>().DelaySeconds;
        //Set initial Countdown
        countdown = delay;

        //get initial mouse position for performance
        lastMousePos = Input.mousePosition;
    }

    void Update()
    {
        // With a delay of zero or less the tooltip is never shown.
        if (countMouseStillTime && delay > 0)
        {
            // The mouse has to stay still for the whole delay; any movement restarts the
            // countdown.
            if (lastMousePos == Input.mousePosition)
            {
                countdown -= Time.deltaTime;

                if (countdown <= 0)
                {
                    // The countdown is reset after showing, so while the mouse stays still
                    // ShowTooltip is called again once every delay.
                    countdown = delay;
                    tooltipController.ShowTooltip(TooltipText, UseMinWidth);
                }
            }
            else
            {
                countdown = delay;
            }
            lastMousePos = Input.mousePosition;
        }
    }

    /// <summary>
    /// Hides the shared tooltip in case this object is destroyed while its tooltip is on screen.
    /// </summary>
    private void OnDestroy()
    {
        // only while the mouse is over this object the shared tooltip can be its own
        if (tooltipController != null && countMouseStillTime)
        {
            //hide old possible tooltip
            tooltipController.HideTooltip();
        }
        //stop counting time of mouse inside this
        countMouseStillTime = false;
    }

    //If the mouse enters an object
    public void OnPointerEnter(PointerEventData eventData)
    {
        //If there is a string defined for the tooltip, start the mousestilltime countdown
        if (TooltipText != null && TooltipText != "")
        {
            countMouseStillTime = true;
        }
    }

    //If the mouse leaves an object
    public void OnPointerExit(PointerEventData eventData)
    {
        countMouseStillTime = false;
        tooltipController.HideTooltip();
    }
}
