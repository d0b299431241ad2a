/*
 * Shows one mail's header fields and its HTML body, loaded from the StreamingAssets "EMail" folder
 * into an embedded 2D browser, and marks the message read once it is shown. The panel is hidden by
 * moving it below the screen, not by deactivating it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SimpleWebBrowser;

public class EMailArea : MonoBehaviour
{
    public GameObject Header;
    public GameObject From;
    public GameObject To;
    public GameObject Time;

    public GameObject SpamButton;
    public GameObject Content;
    public GameObject BackButton;

    public GameObject HeaderObj;

    Vector3 openPosition;
    Vector3 closedPosition;

    void Awake()
    {
        openPosition = transform.localPosition;
        // The closed spot is two screen heights below the open one; at a height of 1080 the panel
        // moves down 2160 local units.
        closedPosition = new Vector3(openPosition.x, openPosition.y - Screen.height * 2, openPosition.z);
    }

    public void Init(EmailMessage emailMessage)
    {
        Header.GetComponent<TMPro.TextMeshProUGUI>().text = emailMessage.Header;
        From.GetComponent<TMPro.TextMeshProUGUI>().text = "Von: " + emailMessage.Sender;
        To.GetComponent<TMPro.TextMeshProUGUI>().text = "An: " + emailMessage.Receiver;
        Time.GetComponent<TMPro.TextMeshProUGUI>().text = emailMessage.Date;
        Content.GetComponent<WebBrowser2D>().ChangeWebsite(Application.streamingAssetsPath + "/EMail/" + emailMessage.ContentFile);

        emailMessage.Read = true;
    }

    public void ShowEMailArea(bool newOpenStatus)
    {
        transform.localPosition = newOpenStatus ? openPosition : closedPosition;
    }
}
