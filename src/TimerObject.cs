/*
 * A countdown entry with a type, name, remaining duration, UI object, icon and completion
 * callback; timers compare by remaining duration, shortest first.
 */
using System;
using UnityEngine;

public class TimerObject : IComparable<TimerObject>
{
    public TimerObjectType type;
    public string id;
    public string name;
    public float duration;
    public Action OnCompleted;

    public GameObject uiObject;
    public Sprite icon;

    /// <summary>
    /// Keeps the starting duration while the public duration field may change.
    /// </summary>
    public readonly float originalDuration;
    public object data;
    public TimerObject(TimerObjectType type, string name, float duration, Sprite icon, Action completed)
    {
        this.type = type;
        this.name = name;
        // Appends a random number from 0 to 100 to the name, e.g. Backup42; two timers can still
        // end up with the same id.
        this.id = name + (int)(UnityEngine.Random.value * 100);
        this.duration = duration;
        this.originalDuration = duration;
        this.OnCompleted = completed;
        this.icon = icon;
        Debug.Log(string.Format("Created Timer {0}. duration: {1}s", id, this.duration));
    }

    public override string ToString()
    {
        return $"{name} - {duration:0}s";
    }

    public int CompareTo(TimerObject other)
    {
        if (this.duration > other.duration)
        {
            return 1;
        }
        else if (this.duration < other.duration)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }
}
