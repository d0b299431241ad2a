/*
 * Serializable story graph read from JSON: a Story holds problem nodes, each with its solutions.
 * Both problems and solutions carry successor lists, and the NonSerialized flags hold runtime
 * state.
 */
using System;

[System.Serializable]
public class StorySolution
{
    public string id;
    public string description;
    public string longDescription;
    public string title;
    public bool solutionInitiallyRevealed;
    public int solutionCostMoney;
    public int solutionCostTime;
    public int solutionBonusFortification;
    public string solutionTrait;
    [NonSerialized]
    public bool solutionRevealed;
    [NonSerialized]
    public bool solutionTaken;
    public string[] successor;

    /// <summary>
    /// Falls back to longDescription when description is null, then appends the money cost. When
    /// the solution is unaffordable, the cost is wrapped in a rich-text colour tag; for example, a
    /// cost of 500 gives "&lt;color=…&gt;Kosten: 500€&lt;/color&gt; ".
    /// </summary>
    public string getTooltipText(bool moneyNotAvailable)
    {
        string descr = description;
        if (description == null)
        {
            descr = longDescription;
        }
        return descr + "\n\n" + String.Format("{0}Kosten: {1}€{2} ", 
            moneyNotAvailable ? "<color=" + GameConfiguration.GameSettings.GameConfig.SOLUTION_NOT_AFFORDABLE_COLOR + ">" : "",
            solutionCostMoney,
            moneyNotAvailable ? "</color>" : "");
    }
}

[System.Serializable]
public class StoryProblem
{
    public string id;
    public string description;
    public string longDescription;
    public string title;
    public StorySolution[] solutions;
    public string prereq;
    public string[] successor;

    /// <summary>
    /// Prefers longDescription, whereas the solution tooltip prefers description.
    /// </summary>
    public string getTooltipText()
    {
        if (longDescription != null)
        {
            return longDescription;
        }
        return description;
    }
}

[System.Serializable]
public class Story
{
    public StoryProblem[] storyNodes;
}
