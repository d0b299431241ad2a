/*
 * Serializable data types for mails read from JSON: a list wrapper, the message with its story
 * links and answer options, and a single answer text. Messages sort by their Date string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[Serializable]
public class Emails
{
    public List<EmailMessage> List;

    public override string ToString()
    {
        string completeList = "";
        foreach (EmailMessage email in List)
        {
            completeList += "\n" + DateTime.Parse(email.Date, CultureInfo.CreateSpecificCulture("de-DE")).ToString() + " " + email.Header;
        }
        return completeList.Trim();
    }
}

[Serializable]
public class EmailMessage : IComparable<EmailMessage>
{
    public string Header;
    public string Sender;
    public string Receiver;
    public string Date;
    public bool IsSpam;
    public bool Read;
    public EmailAnswer[] Answers;


    public string activeStoryNode;
    public string revealStorySolution;
    public string prereqStorySolution;
    public string revealWebsite;

    public string ContentFile;
    public int AnswerId = -1;

    public int CompareTo(EmailMessage other)
    {
        // Dates are parsed day-first with the de-DE culture, so 05.03.2020 is the 5th of March. A
        // Date that cannot be parsed throws while a list is sorted.
        DateTime thisTimedDate = DateTime.Parse(this.Date, CultureInfo.CreateSpecificCulture("de-DE"));
        DateTime thatTimedDate = DateTime.Parse(other.Date, CultureInfo.CreateSpecificCulture("de-DE"));
        return DateTime.Compare(thisTimedDate, thatTimedDate);
    }
}

[Serializable]
public class EmailAnswer
{
    public string AnswerText;
}
