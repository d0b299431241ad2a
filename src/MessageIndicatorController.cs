/*
 * Drives the unread badge under the child UnreadIndicator. With displayWithoutNumber the badge
 * shows without its number, a count of zero hides it, and any other count is written and shown
 * with the badge.
 */
using TMPro;
using UnityEngine;

public class MessageIndicatorController : MonoBehaviour
{
    public void SetUnreadMessagesIndicator(int numMessages, bool displayWithoutNumber)
    {
        if (displayWithoutNumber)
        {
            transform.Find("UnreadIndicator").gameObject.SetActive(true);
            transform.Find("UnreadIndicator/UnreadMessagesNumber").gameObject.SetActive(false);
            return;
        }

        // Zero is checked only after the flag, so the flag with zero still shows the badge.
        if (numMessages == 0)
        {
            transform.Find("UnreadIndicator").gameObject.SetActive(false);
            return;
        }

        transform.Find("UnreadIndicator/UnreadMessagesNumber").GetComponent<TextMeshProUGUI>().text = numMessages.ToString();
        transform.Find("UnreadIndicator").gameObject.SetActive(true);
        transform.Find("UnreadIndicator/UnreadMessagesNumber").gameObject.SetActive(true);
    }

    public void SetUnreadMessagesIndicator(int numMessages)
    {
        SetUnreadMessagesIndicator(numMessages, false);
    }
}
