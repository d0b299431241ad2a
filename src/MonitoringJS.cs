/*
 * Serializable data shapes for the monitoring program: a query snapshot of server, storage, user
 * and money values plus logs, a log message ordered by its date, and a container of pages each
 * carrying a revealed flag.
 */
using SerializableData;
using System.Collections.Generic;
[System.Serializable]
public class MonitoringJSQueryData
{
    public float CurrentServerLoad;
    public int RamCapacity;
    public int StoragePercentUsed;
    public int Users;
    public int StorageCapacity;
    public int StorageUsed;
    public ServerUpgradeOptions upgradeOptions;
    public string Date;
    public int dailyIncome;
    public int availableMoney;
    public string displayPage;
    public List<string> logs;
    public string hoster;
    public string serverType;
    public bool paused;
}
[System.Serializable]
public class MonitoringLogMessage : System.IComparable<MonitoringLogMessage>
{
    public string date;
    public string resource;
    public string severity;
    public string message;
    public string hint;
    public MonitoringLogMessage(string resource = "", string severity = "", string message = "", string hint = "")
    {
        // The date is written as dd.MM.yyyy, the de-DE form CompareTo parses, under any culture.
        // It also adds itself to the monitoring log list as a side effect.
        this.date = ProgramSupervisor.instance.StoryManager.CurrentDateTime.ToString("dd.MM.yyyy");
        this.resource = resource;
        this.severity = severity;
        this.hint = hint;
        this.message = message ;     
        // Because the constructor appends, every message created lands in the log list, including
        // ones built only with the default empty fields.
        ProgramSupervisor.instance.MonitoringProgram.logs.Add(this);
    }

    override public string ToString()
    {
        return date + "\t" + message;
    }

    public string[] ToArray()
    {
        // The array leads with an empty string before the date and the message.
        return new string[] { "", date, message };
    }


    /// <summary>
    /// Both dates are parsed on each call and compared by day only, so two messages from the same
    /// day compare as equal.
    /// </summary>
    public int CompareTo(MonitoringLogMessage other)
    {
        // Dates are parsed as de-DE, the form the constructor writes.
        System.DateTime firstDate = System.DateTime.Parse(this.date, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"));
        System.DateTime secondDate = System.DateTime.Parse(other.date, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"));
        return System.DateTime.Compare(firstDate, secondDate);
    }


}
[System.Serializable]
public class MonitoringPageContainer
{
    /// <summary>
    /// The pages share one HTML file name for the whole set.
    /// </summary>
    public MonitoringPage[] pages;
    public string monitoringHtmlFile;
}
[System.Serializable]
public class MonitoringPage
{
    public string name;
    public string htmlClass;
    public bool revealed;
}
