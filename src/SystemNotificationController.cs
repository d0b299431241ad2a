/*
 * Shows queued notifications one at a time in a preview box. Callers add messages to the static
 * queue, and each frame Update either dequeues the next one into ShowSystemNotification or runs
 * the display and fade-out countdowns of the current one. notificationBusy stays true from the
 * dequeue until the fade countdown ends, so two messages never overlap. When nothing is busy and
 * the queue is empty, the box is deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

/// <summary>
/// Controlls system notifications
/// </summary>
public class SystemNotificationController : MonoBehaviour
{
    /// <summary>
    /// Static, so any code can queue a message without a reference to this component; all instances
    /// share this one queue.
    /// </summary>
    public static Queue<SystemNotification> messageQueue = new Queue<SystemNotification>();

    public GameObject MessagePreviewContainer;

    public GameObject MessagePreviewHeader;

    public GameObject MessagePreviewContent;

    /// <summary>
    /// Seconds the current message stays fully visible; the fade-out starts once this drops below
    /// zero.
    /// </summary>
    float countdownDisplay;

    float countdownFade;

    bool fading;

    /// <summary>
    /// True from the dequeue until the fade-out countdown expires; while set, the next message is
    /// not dequeued.
    /// </summary>
    bool notificationBusy;

    // Use this for initialization
    void Start()
    {
    }

    public static void QueueMessage(string title, string content, Action onclick)
    {
        messageQueue.Enqueue(new SystemNotification() { title = title, content = content, onclick = onclick });
    }
    #region UI EVENTS
    public void ShowSystemNotification(string title, string content, Action onclick)
    {
        MessagePreviewHeader.GetComponent<TextMeshProUGUI>().text = title;
        MessagePreviewContent.GetComponent<TextMeshProUGUI>().text = content;

        // Clearing the old listeners keeps a click from also running the callbacks of earlier
        // messages.
        MessagePreviewContainer.GetComponent<Button>().onClick.RemoveAllListeners();
        MessagePreviewContainer.GetComponent<Button>().onClick.AddListener(() =>
        {
            MessagePreviewContainer.SetActive(false);
            onclick();
        }
        );

        countdownDisplay = GameConfiguration.GameSettings.GameConfig.MESSAGE_PREVIEW_DISPLAY_TIME;

        // The image and every text child are faded separately, since each graphic keeps its own
        // cross-fade alpha. The container is active first, so its texts are found.
        MessagePreviewContainer.SetActive(true);
        MessagePreviewContainer.GetComponent<Image>().CrossFadeAlpha(1, GameConfiguration.GameSettings.GameConfig.MESSAGE_PREVIEW_FADE_IN_DURATION, false);
        foreach (TextMeshProUGUI text in MessagePreviewContainer.GetComponentsInChildren<TextMeshProUGUI>())
        {
            text.CrossFadeAlpha(1, GameConfiguration.GameSettings.GameConfig.MESSAGE_PREVIEW_FADE_IN_DURATION, false);
        }
    }
    #endregion

    // Update is called once per frame
    void Update()
    {
        if (messageQueue.Count > 0 && !notificationBusy)
        {
            notificationBusy = true;
            SystemNotification message = messageQueue.Dequeue();
            ShowSystemNotification(message.title, message.content, message.onclick);
        }
        else
        {
            if (countdownDisplay < 0 && !fading)
            {
                MessagePreviewContainer.GetComponent<Image>().CrossFadeAlpha(0, GameConfiguration.GameSettings.GameConfig.MESSAGE_PREVIEW_FADE_OUT_DURATION, false);
                foreach (TextMeshProUGUI text in MessagePreviewContainer.GetComponentsInChildren<TextMeshProUGUI>())
                {
                    text.CrossFadeAlpha(0, GameConfiguration.GameSettings.GameConfig.MESSAGE_PREVIEW_FADE_OUT_DURATION, false);
                }
                countdownDisplay = 0;
                // The extra quarter second lets the cross-fade finish before the box is freed,
                // e.g. a 1 s fade-out frees it about 1.25 s later.
                countdownFade = GameConfiguration.GameSettings.GameConfig.MESSAGE_PREVIEW_FADE_OUT_DURATION + 0.25f;
                fading = true;
            }
            else
            {
                countdownDisplay -= Time.deltaTime;
            }

            // Once the fade countdown passes zero, the following frame may dequeue another
            // message.
            if (countdownFade < 0)
            {
                notificationBusy = false;
                countdownFade = 0;
                fading = false;
            }
            else if (fading)
            {
                countdownFade -= Time.deltaTime;
            }
        }

        // Hides the box whenever nothing is shown or waiting, including before the first message
        // arrives.
        if (!notificationBusy && messageQueue.Count == 0)
        {
            fading = false;
            MessagePreviewContainer.SetActive(false);
        }
    }
}
