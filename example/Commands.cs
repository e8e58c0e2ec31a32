// The host: a user's typed commands (type, press, click, wait, show, quit) and the screen that show prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Commands
{
    // Set by the last command: `wait S` asks the host to run the game S seconds; `quit` (or the end of input) to stop.
    public float Wait { get; private set; }
    public bool Quit { get; private set; }

    const string Help = "commands: type NAME TEXT, press NAME, click NAME, wait SECONDS, show [NAME], quit";

    // Runs one command line and returns what it prints (lines ending in a newline, or nothing).
    public string Run(string line)
    {
        Wait = 0;
        line = line.TrimEnd('\r', '\n');
        string trimmed = line.Trim();
        if (trimmed.Length == 0) return "";
        int space = trimmed.IndexOf(' ');
        string command = space < 0 ? trimmed : trimmed.Substring(0, space);
        string rest = space < 0 ? "" : trimmed.Substring(space + 1).TrimStart();
        var output = new StringBuilder();
        switch (command)
        {
            case "type":
                Type(line.TrimStart().Substring(4).TrimStart(' '), output);
                break;
            case "press":
                Press(rest, output);
                break;
            case "click":
                Click(rest, output);
                break;
            case "wait":
                if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0)
                    Wait = seconds;
                else
                    output.AppendLine("wait SECONDS: a number, e.g. wait 2.5");
                break;
            case "show":
                Show(rest, output);
                break;
            case "quit":
                Quit = true;
                break;
            default:
                output.AppendLine("unknown command: " + command + "; " + Help);
                break;
        }
        return output.ToString();
    }

    // `type NAME TEXT`: the text is everything after the name and one space (it may be empty or hold spaces).
    void Type(string args, StringBuilder output)
    {
        int space = args.IndexOf(' ');
        string name = space < 0 ? args : args.Substring(0, space);
        string text = space < 0 ? "" : args.Substring(space + 1);
        var go = Find(name, output);
        if (go == null) return;
        var field = go.GetComponent<TMP_InputField>();
        if (field == null)
        {
            output.AppendLine(name + " is not an input field");
            return;
        }
        field.text = text;
    }

    void Press(string name, StringBuilder output)
    {
        var go = Find(name, output);
        if (go == null) return;
        var button = go.GetComponent<Button>();
        if (button == null)
            output.AppendLine(name + " is not a button");
        else if (!button.enabled)
            output.AppendLine(name + " is not enabled");
        else if (!button.interactable)
            output.AppendLine(name + " is not interactable");
        else
            Guard(() => button.onClick.Invoke());
    }

    // A touch at the object's place on the screen, taken by the scripts in the next frame.
    void Click(string name, StringBuilder output)
    {
        var go = Find(name, output);
        if (go == null) return;
        var camera = Camera.main;
        if (camera == null)
        {
            output.AppendLine("no main camera");
            return;
        }
        Host.Touch(camera.WorldToScreenPoint(go.transform.position));
    }

    // Each active object that shows something, one a line, by its path: the whole screen, or one object's part of it.
    void Show(string name, StringBuilder output)
    {
        if (name.Length > 0)
        {
            var go = Find(name, output);
            if (go != null) Show(go.transform, output);
            return;
        }
        foreach (var root in Host.Roots)
        {
            if (root != null && root.activeInHierarchy) Show(root.transform, output);
        }
    }

    void Show(Transform t, StringBuilder output)
    {
        string parts = Describe(t.gameObject);
        if (parts.Length > 0) output.AppendLine(PathOf(t) + parts);
        for (int i = 0; i < t.childCount; i++)
        {
            var child = t.GetChild(i);
            if (child.gameObject.activeSelf) Show(child, output);
        }
    }

    static string Describe(GameObject go)
    {
        var s = new StringBuilder();
        var text = go.GetComponent<TextMeshProUGUI>();
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) s.Append(' ').Append(Quote(text.text));
        var field = go.GetComponent<TMP_InputField>();
        if (field != null) s.Append(" [input] ").Append(Quote(field.text));
        var image = go.GetComponent<Image>();
        if (image != null && image.enabled && image.sprite != null)
        {
            s.Append(" sprite ").Append(image.sprite.name);
            if (image.fillAmount < 1) s.Append(" fill ").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        }
        var sprite = go.GetComponent<SpriteRenderer>();
        if (sprite != null && sprite.enabled && sprite.sprite != null)
        {
            Vector3 p = go.transform.position;
            s.Append(" sprite ").Append(sprite.sprite.name).Append(" at (")
                .Append(p.x.ToString("0.0", CultureInfo.InvariantCulture)).Append(", ")
                .Append(p.y.ToString("0.0", CultureInfo.InvariantCulture)).Append(')');
        }
        var button = go.GetComponent<Button>();
        if (button != null)
        {
            s.Append(!button.enabled ? " [button, not enabled]" : button.interactable ? " [button]" : " [button, not interactable]");
            // A chosen option is drawn bigger (LoginUIManager scales it by 1.2).
            float scale = go.transform.localScale.x;
            if (scale != 1) s.Append(" scale ").Append(scale.ToString("0.0#", CultureInfo.InvariantCulture));
        }
        return s.ToString();
    }

    static string Quote(string s)
    {
        return "\"" + (s ?? "").Replace("\n", "\\n") + "\"";
    }

    static string PathOf(Transform t)
    {
        string path = t.name;
        for (var p = t.parent; p != null; p = p.parent) path = p.name + "/" + path;
        return path;
    }

    // NAME is an object's name or the end of its path (`ChallengeItem(Clone)/JoinButton`): the first active match,
    // depth first in the order of Host.Roots.
    static GameObject Find(string name, StringBuilder output)
    {
        if (name.Length == 0)
        {
            output.AppendLine("which object? " + Help);
            return null;
        }
        string[] parts = name.Split('/');
        bool hidden = false;
        var stack = new Stack<Transform>();
        var roots = new List<GameObject>(Host.Roots);
        for (int i = roots.Count - 1; i >= 0; i--)
        {
            if (roots[i] != null) stack.Push(roots[i].transform);
        }
        while (stack.Count > 0)
        {
            var t = stack.Pop();
            if (Matches(t, parts))
            {
                if (t.gameObject.activeInHierarchy) return t.gameObject;
                hidden = true;
            }
            for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
        }
        output.AppendLine(hidden ? name + " is not shown" : "no object " + name);
        return null;
    }

    static bool Matches(Transform t, string[] parts)
    {
        for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
        {
            if (t == null || t.name != parts[i]) return false;
        }
        return true;
    }

    // A handler's exception is logged, as the engine logs it, and the game goes on.
    static void Guard(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
        }
    }
}
