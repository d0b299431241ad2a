/*
 * Data shapes for incident and event cards read from JSON, with their prerequisites, response
 * choices and stat effects. Both card kinds share EventCard's id, texts, prerequisites and flags.
 * NonSerialized fields such as valid, fired and the enum types are not read from JSON.
 */
using System;

namespace SerializableData
{
    [Serializable]
    public class Incidents
    {
        public Incident[] incidents;
        public Event[] events;
    }

    public abstract class EventCard
    {
        public string id;
        public string title;
        public string description;
        [NonSerialized]
        internal bool valid = true;
        public bool perpetual;

        public EventCardPrereq[] prereqs;
    }

    [Serializable]
    public class Incident : EventCard
    {
        public float reactionTime;

        public IncidentResponse[] responses;

        public bool noNewUsersWhilePending;
    }

    [Serializable]
    public class Event : EventCard
    {
        public StatEffect[] effects;

        public string emailId;
    }

    [Serializable]
    public class EventCardPrereq
    {
        public string typeString;
        /// <summary>
        /// Only typeString comes from JSON; type holds the enum form.
        /// </summary>
        [NonSerialized]
        public PrereqType type;

        public string trigger_id;

        public float seconds;
        public float probability;
        [NonSerialized]
        internal bool fired = false;

    }

    [Serializable]
    public class IncidentResponse
    {
        public string id;
        public string title;
        public string description;

        public float costTime;
        public int costMoney;
        public int score;

        public StatEffect[] consequences;
    }

    [Serializable]
    public class StatEffect
    {
        [NonSerialized]
        public StatEffectType type;
        public string id;
        public string typeString;

        public string[] parameters;

        public float timeUntilActive;
        public float duration;

        public string title;
        /// <summary>
        /// Falls back to typeString when no title is set; an effect built by the constructor has a
        /// null typeString, so with a null title this returns null.
        /// </summary>
        public string Title { get { return title == null ? typeString : title; } }

        /// <summary>
        /// Sets the enum type directly and leaves id and typeString unset.
        /// </summary>
        public StatEffect(StatEffectType type, string title, float duration, float timeUntilActive, string[] parameters)
        {
            this.type = type;
            this.duration = duration;
            this.timeUntilActive = timeUntilActive;
            this.parameters = parameters;
            this.title = title;
        }

    }


}
