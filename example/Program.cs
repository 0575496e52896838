using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part at run time: loads the main menu, then runs typed commands, a line each, and
/// prints the screen after each.
/// </summary>
public static class Program
{
    /// <summary>
    /// Seconds of game time a frame.
    /// </summary>
    public const float FrameTime = 0.1f;

    public static void Main()
    {
        Console.WriteLine(Start());
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(Run(line));
        }
    }

    public static string Start()
    {
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Engine.Frame(FrameTime);
        return Screen();
    }

    /// <summary>
    /// Runs one command and returns the screen after it.
    /// </summary>
    public static string Run(string line)
    {
        var words = line.Trim().Split(' ', 2);
        var argument = words.Length > 1 ? words[1] : string.Empty;
        var numbers = argument.Split(' ').Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : 0f).ToArray();
        // The second frame shows a scene that the first one asked for.
        var frames = 2;
        switch (words[0])
        {
            case "click":
            case "rclick":
                Input.mousePosition = new Vector3(numbers[0], numbers.ElementAtOrDefault(1), 0);
                Input.mouseButtonDown = words[0] == "click" ? 0 : 1;
                break;
            case "key":
                Enum.TryParse(argument, out Input.keyDown);
                break;
            case "button":
                var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => argument.Length > 0 && b.GetComponent<Text>().text.StartsWith(argument));
                if (button == null)
                {
                    return "No button " + argument;
                }

                button.onClick.Invoke();
                break;
            case "wait":
                frames = Math.Max(1, (int)Math.Round(numbers[0] / FrameTime));
                break;
            default:
                return "Commands: click X Y, rclick X Y, key NAME, button TEXT, wait S";
        }

        for (var i = 0; i < frames; i++)
        {
            Engine.Frame(FrameTime);
        }

        return Screen();
    }

    /// <summary>
    /// Each active object's name, position (x, y, z) and text; a button's label in brackets.
    /// </summary>
    public static string Screen()
    {
        var screen = new StringBuilder();
        foreach (var shown in Engine.Objects.Where(o => o.activeSelf))
        {
            var text = shown.GetComponent<Text>()?.text ?? shown.GetComponent<TextMesh>()?.text;
            text = shown.GetComponent<Button>() != null ? $"[{text}]" : text?.TrimEnd().Replace("\n", " | ");
            var p = shown.transform.position;
            screen.AppendLine(FormattableString.Invariant($"{shown.name} ({p.x:0.0}, {p.y:0.0}, {p.z:0.0})") + (string.IsNullOrEmpty(text) ? "" : ": " + text));
        }

        return screen.ToString();
    }
}
