using System;
using System.Globalization;

/// <summary>
/// The start: builds the scene, runs the frame loop and takes one command a line from standard
/// input (show, click N|NAME, hover N|NAME, leave N|NAME, query N|NAME JSON, wait SECONDS, quit).
/// </summary>
public static class Program
{
    public static void Main()
    {
        // The scripts write dates with ToShortDateString and read them back the German way.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        Scene.Build();
        Commands commands = new Commands();
        UnityEngine.Engine.Step(Commands.FrameTime);
        string line;
        while (!commands.Quit && (line = Console.ReadLine()) != null)
        {
            Console.Write(commands.Run(line));
        }
    }
}
