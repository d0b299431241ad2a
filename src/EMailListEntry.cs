/*
 * Fills one row of the mail list with subject, date and sender. Read messages get a faint
 * translucent blue background and a normal-weight subject, while unread rows keep the prefab's
 * styling.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EMailListEntry : MonoBehaviour
{
    public GameObject Background;
    public GameObject Header;
    public GameObject Date;
    public GameObject From;

    public void Init(EmailMessage email)
    {
        Header.GetComponent<TMPro.TextMeshProUGUI>().text = email.Header;
        Date.GetComponent<TMPro.TextMeshProUGUI>().text = email.Date;
        From.GetComponent<TMPro.TextMeshProUGUI>().text = "Von: " + email.Sender;

        if (email.Read)
        {
            Background.GetComponent<Image>().color = new Color(0.8f, 0.89f, 0.961f, 0.3f);
            Header.GetComponent<TMPro.TextMeshProUGUI>().fontStyle = FontStyles.Normal;
        }
    }

}
