/*
 * Runs the game without a window. Main registers both scenes, loads the menu, then passes each
 * standard-input line to Command until input ends or a script asks to quit. Command splits the
 * line into a verb and a name and drives Engine with a key press, held axes, a timed run, a click
 * or a pointer event. Look prints active objects with their position, z rotation and one line per
 * recognised component. Show and Fields format values recursively through the fields that
 * Engine.SerializedFields reports.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// The start: loads the menu scene, then reads one command a line from standard input and plays
/// it on the engine stand-in, until end of input or Quit.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Registration must come first: LoadScene looks the builder up by name, and an
        // unregistered name throws an exception that nothing here catches.
        Scenes.Register();
        Engine.LoadScene(Scenes.Menu);
        string line;
        // Application.Quit sets QuitRequested, so a quit ends the loop even with input left; a
        // null from ReadLine means end of input.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Command(line);
        }
    }

    /// <summary>press KEY, axis H V, wait SECONDS, click NAME, hover NAME, leave NAME, look [NAME].</summary>
    public static void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }

        // The rest of the line, rejoined with single spaces, so "hover Main   Camera" names the
        // object "Main Camera".
        string name = string.Join(" ", words.Skip(1));
        try
        {
            switch (words[0])
            {
                case "press":
                    // Case is ignored, so "press e" works; an unknown key name throws
                    // ArgumentException, which the filter below reports.
                    Engine.Press(Enum.Parse<KeyCode>(name, true));
                    break;
                case "axis":
                    // Fewer than two numbers gives IndexOutOfRangeException, which is reported;
                    // extra words are ignored.
                    Engine.Axes(Number(words[1]), Number(words[2]));
                    break;
                case "wait":
                    Engine.Run(Number(name));
                    break;
                case "click":
                    Engine.Click(Named(name));
                    break;
                case "hover":
                case "leave":
                    Engine.Pointer(Named(name), words[0] == "hover");
                    break;
                case "look":
                    Look(name);
                    break;
                default:
                    Console.WriteLine("Unknown command: " + line.Trim());
                    break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("Cannot " + line.Trim() + ": " + e.Message);
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same in every locale.
    /// </summary>
    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    private static GameObject Named(string name)
    {
        // Among objects sharing a name, the first in build order wins; inactive objects are never
        // matched.
        return Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name)
            ?? throw new ArgumentException("no active object named " + name);
    }

    /// <summary>Each active object (or the named one and its children): where it is and what the screen and the Inspector show.</summary>
    private static void Look(string name)
    {
        foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            Transform t = o.transform;
            // With no name, the loop is skipped and every active object prints. With "Player", the
            // child Body walks Body, then Player, matches and prints. An object with no ancestor
            // of that name ends with t null and is skipped.
            while (name.Length > 0 && t != null && t.name != name)
            {
                t = t.parent;
            }

            if (t == null)
            {
                continue;
            }

            // The z rotation from the quaternion: at 90 degrees z and w are both about 0.707,
            // Atan2 gives 45 degrees, and doubling gives 90.
            float angle = 2f * Mathf.Atan2(o.transform.rotation.z, o.transform.rotation.w) * Mathf.Rad2Deg;
            Console.WriteLine(o.name + " at " + o.transform.position + (Mathf.Abs(angle) > 0.01f ? " angle " + Show(angle) : ""));
            foreach (string shown in o.GetComponents<Component>().Select(Show).Where(s => s != null))
            {
                Console.WriteLine("  " + shown);
            }
        }
    }

    private static string Show(Component component)
    {
        switch (component)
        {
            case MonoBehaviour script:
                return script.GetType().Name + ": " + Fields(script);
            case SpriteRenderer r:
                return $"sprite {Show(r.sprite)}, order {r.sortingOrder}, flipX {r.flipX}, alpha {Show(r.color.a)}";
            case Light2D light:
                return $"light {light.lightType}, intensity {Show(light.intensity)}, colour {light.color}";
            case Camera camera:
                return "camera size " + Show(camera.orthographicSize);
            case TMP_Text text:
                return "text " + Show(text.text);
            case Image image:
                return "image " + image.color;
            case Animator animator:
                return "animator " + animator;
            case Rigidbody2D body:
                return "velocity " + body.linearVelocity;
            default:
                return null;
        }
    }

    private static string Fields(object target)
    {
        return string.Join(", ", Engine.SerializedFields(target.GetType()).Select(f => f.Name + "=" + Show(f.GetValue(target))));
    }

    private static string Show(object value)
    {
        switch (value)
        {
            case null:
                return "None";
            case float f:
                return f.ToString("0.##", CultureInfo.InvariantCulture);
            case string s:
                return "\"" + s + "\"";
            case UnityEngine.Object o:
                // Unity's == treats a destroyed object as null, so a dangling reference shows
                // "Missing", while a true null was already caught above as "None".
                return o == null ? "Missing" : o.name;
            case IEnumerable items:
                // The string case must come before this one, or "ab" would print as [a, b].
                return "[" + string.Join(", ", items.Cast<object>().Select(Show)) + "]";
            default:
                // Values of non-enum types from the game's own assembly expand into their fields
                // as {name=value}; all other values use ToString.
                return value.GetType().Assembly == typeof(Menu).Assembly && !value.GetType().IsEnum ? "{" + Fields(value) + "}" : value.ToString();
        }
    }
}
