/*
 * Turns one command line into an action on the running scene and returns the text to print. Run
 * splits off the verb, and Act resolves the target either as a 1-based index into the list the
 * last Show built or as an object name or button label. Click, Pointer, Query or Slide then works
 * on that object or an ancestor. The shown list is the only state kept between commands, so
 * numbers refer to the most recent show, even after the screen has changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SimpleWebBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The player's side of the engine: lists what is visible and passes on clicks, pointer moves and
/// page queries and moves sliders. Each command is followed by one frame of 1/30 s.
/// </summary>
public class Commands
{
    /// <summary>
    /// Wait turns seconds into frames of this length: 0.5 s gives RoundToInt(15) = 15 frames.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    /// <summary>
    /// Filled only by Show, so until the first show a numeric target falls through to a name
    /// search.
    /// </summary>
    private List<GameObject> shown = new List<GameObject>();

    public bool Quit { get; private set; }

    public Commands()
    {
        Application.quitting += () => Quit = true;
    }

    /// <summary>Runs one command line and returns what it prints.</summary>
    public string Run(string line)
    {
        // At most two parts, so the argument keeps its inner spaces: query 3 {"a": 1} gives the
        // verb query and the argument 3 {"a": 1}.
        string[] parts = line.Trim().Split(' ', 2);
        string argument = parts.Length > 1 ? parts[1].Trim() : "";
        string output = "";
        switch (parts[0])
        {
            case "show":
                output = Show();
                break;
            case "click":
                output = Act(argument, Click);
                break;
            case "hover":
                output = Act(argument, go => Pointer<IPointerEnterHandler>(go, h => h.OnPointerEnter(new PointerEventData())));
                break;
            case "leave":
                output = Act(argument, go => Pointer<IPointerExitHandler>(go, h => h.OnPointerExit(new PointerEventData())));
                break;
            case "query":
                string[] target = argument.Split(' ', 2);
                output = Act(target[0], go => Query(go, target.Length > 1 ? target[1] : ""));
                break;
            case "slide":
                string[] slider = argument.Split(' ', 2);
                output = Act(slider[0], go => Slide(go, slider.Length > 1 ? slider[1] : ""));
                break;
            case "wait":
                // Parsed with the invariant culture because Main sets de-DE, where 0.5 would not
                // read as half a second; text that is no number throws out of Run. The wait's
                // frames come before the one frame every command gets below.
                Wait(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "quit":
                Quit = true;
                return "";
            case "":
                break;
            default:
                output = "Unbekannter Befehl: " + parts[0] + "\n";
                break;
        }
        // Reached by every verb but quit, including empty and unknown lines.
        Engine.Step(FrameTime);
        return output;
    }

    public static void Wait(float seconds)
    {
        // Rounds to whole frames: 0.01 s gives 0 frames, and a negative time runs none.
        for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--) Engine.Step(FrameTime);
    }

    /// <summary>Active objects on screen that have a text, a button, a page, a slider or a sprite, numbered.</summary>
    public string Show()
    {
        // Visible is tested first, so Describe is skipped for hidden objects; objects that
        // Describe returns null for are never numbered.
        shown = Engine.ActiveObjects().Where(go => Visible(go) && Describe(go) != null).ToList();
        return string.Concat(shown.Select((go, i) => $"{i + 1}. {Describe(go).Replace('\n', ' ')}\n"));
    }

    /// <summary>Off screen are objects moved a screen height down and graphics faded out.</summary>
    private static bool Visible(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
            if (t.GetComponent<Graphic>() is Graphic g && g.crossFadeAlpha <= 0) return false;
        // With a screen height of 1080, y = -1080 counts as off screen and y = -1079 as on screen.
        return go.transform.position.y > -Screen.height;
    }

    private static string Label(GameObject go) =>
        string.Join(" | ", go.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).Where(t => t != ""));

    private static string Describe(GameObject go)
    {
        // The checks run in a fixed order: button, toggle, page, slider, text, sprite. A button's
        // own Text child is skipped by the insideButton test, so a button made with a label shows
        // once, as [Menü] Menü.
        Button button = go.GetComponent<Button>();
        Sprite sprite = go.GetComponent<Image>()?.sprite;
        if (button != null)
        {
            return $"[{go.name}] {Label(go)}{(sprite == null ? "" : " (Bild: " + sprite.name + ")")}{(button.interactable ? "" : " (gesperrt)")}";
        }
        if (go.GetComponent<Toggle>() is Toggle toggle) return $"[{go.name}] {(toggle.isOn ? "an" : "aus")}";
        if (go.GetComponent<WebBrowser2D>() is WebBrowser2D browser && browser.Url != null)
            return $"{go.name}: Seite {Path.GetRelativePath(Application.streamingAssetsPath, browser.Url)}{(browser.Response == null ? "" : " Antwort: " + browser.Response)}";
        string text = go.GetComponent<TextMeshProUGUI>()?.text ?? go.GetComponent<Text>()?.text;
        bool insideButton = go.transform.parent != null && go.transform.parent.GetComponent<Button>() != null;
        // Formatted in the current culture, which Main sets to German: 0.333 prints as 0,33, while
        // slide expects 0.33.
        if (go.GetComponent<Slider>() is Slider slider) return $"{go.name}: {slider.value:0.##}";
        if (!string.IsNullOrEmpty(text) && !insideButton) return $"{go.name}: {text}";
        return sprite == null ? null : $"{go.name}: {sprite.name}";
    }

    /// <summary>Finds N of the last listing or the first visible object of that name (or a button of that label).</summary>
    private string Act(string which, Func<GameObject, string> action)
    {
        // A number in range picks from the last listing. Anything else, even an out-of-range
        // number, is taken as a name: among visible objects an exact name match is ordered first,
        // otherwise the first button whose joined label equals the text wins.
        GameObject go = int.TryParse(which, out int n) && n >= 1 && n <= shown.Count ? shown[n - 1]
            : Engine.ActiveObjects().Where(Visible).OrderBy(o => o.name == which ? 0 : 1)
                .FirstOrDefault(o => o.name == which || (o.GetComponent<Button>() != null && Label(o) == which));
        if (go == null) return $"Nicht sichtbar: {which}\n";
        try
        {
            return action(go);
        }
        catch (Exception e)
        {
            // The event system logs what a handler throws and the game goes on.
            Debug.LogException(e);
            return "";
        }
    }

    private static string Click(GameObject go)
    {
        // Walks up from the target, so a click on a button's label child reaches the button; the
        // nearest Button or Toggle decides.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            if (t.GetComponent<Button>() is Button button)
            {
                if (!button.interactable) return $"Gesperrt: {t.name}\n";
                button.onClick.Invoke();
                return "";
            }
            if (t.GetComponent<Toggle>() is Toggle toggle)
            {
                toggle.isOn = !toggle.isOn;
                return "";
            }
        }
        return $"Nicht anklickbar: {go.name}\n";
    }

    private static string Pointer<T>(GameObject go, Action<T> send)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            // GetComponentsInChildren also returns handlers of descendants, and the filter keeps
            // only those on t itself; the cast goes through object because T is an interface type
            // parameter.
            T[] handlers = t.gameObject.GetComponentsInChildren<T>().Where(h => ((Component)(object)h).gameObject == t.gameObject).ToArray();
            if (handlers.Length == 0) continue;
            foreach (T handler in handlers) send(handler);
            return "";
        }
        return "";
    }

    /// <summary>Sets a slider's value, from 0 to 1, as a drag does.</summary>
    private static string Slide(GameObject go, string value)
    {
        Slider slider = go.GetComponent<Slider>();
        if (slider == null) return $"Kein Schieberegler: {go.name}\n";
        // Read with a point as decimal separator; a missing or malformed value throws, and Act
        // logs it and prints nothing.
        slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        return "";
    }

    private static string Query(GameObject go, string json)
    {
        WebBrowser2D browser = go.GetComponent<WebBrowser2D>();
        if (browser == null) return $"Keine Seite: {go.name}\n";
        browser.SendJSQuery(json);
        // Response is read right after SendJSQuery, before the frame step of this command; empty
        // output means none was set at that point.
        return browser.Response == null ? "" : $"Antwort: {browser.Response}\n";
    }
}
