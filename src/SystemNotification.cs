using UnityEngine;
using System;

/// <summary>
/// contains information to be displayed on a notification in taskbar
/// </summary>
public class SystemNotification
{
    /// <summary>
    /// Shown as the notification header.
    /// </summary>
    public string title;

    public string content;

    public Action onclick;
}
