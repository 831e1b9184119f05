using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for the game: runs the frame loop, takes typed commands one a line, hands
/// clicks, hovers and keys to the game as Unity's event system would, and prints the screen as text.
/// </summary>
public static class Host
{
    public const float FrameTime = 1f / 30f;
    public const float SettleSeconds = 3f;
    /// <summary> Full-screen panels, topmost first: while one is open, pointer events reach only what it holds. </summary>
    private static readonly string[] overlays = { "Settings", "Pause Menu", "Game Over", "Game Win", "Start Of Level", "New Game Overlay" };
    private static GameObject hovered;
    private static int soundsShown;

    public static void Main()
    {
        Start();
        Console.WriteLine(Render() + Environment.NewLine);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (string.IsNullOrWhiteSpace(line))
                continue;
            Console.WriteLine("> " + line.Trim());
            var error = Execute(line);
            Console.WriteLine((error ?? Render()) + Environment.NewLine);
        }
    }

    /// <summary> Registers the scenes, loads the main menu and lets it settle. </summary>
    public static void Start()
    {
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        RunFrames(SettleSeconds);
    }

    /// <summary> Runs one command, then frames for a few seconds of game time; returns an error message, or null. </summary>
    public static string Execute(string line)
    {
        var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var verb = parts[0].ToLowerInvariant();
        var argument = parts.Length > 1 ? parts[1].Trim() : "";
        var overlay = overlays.Select(o => ActiveObjects().FirstOrDefault(go => go.name == o && !go.GetComponent<Button>())).FirstOrDefault(go => go != null);
        var pointed = verb == "click" || verb == "right" ? Find<IPointerClickHandler>(argument) : verb == "hover" ? Find<IPointerEnterHandler>(argument) : verb == "drag" && argument.Contains(' ') ? Find<IPointerUpHandler>(argument.Substring(0, argument.LastIndexOf(' ')).Trim()) : null;
        if (overlay && pointed && !pointed.transform.IsChildOf(overlay.transform))
            return "'" + argument + "' is behind the open " + overlay.name + ".";
        switch (verb)
        {
            case "click":
            case "right":
                if (pointed == null)
                    return "No clickable object named '" + argument + "'.";
                var button = verb == "click" ? PointerEventData.InputButton.Left : PointerEventData.InputButton.Right;
                ExecuteEvents.Execute(pointed, new PointerEventData { button = button }, ExecuteEvents.pointerClickHandler);
                break;
            case "hover":
                if (pointed == null)
                    return "No object named '" + argument + "' reacts to hovering.";
                if (hovered && hovered != pointed)
                    ExecuteEvents.Execute(hovered, new PointerEventData(), ExecuteEvents.pointerExitHandler);
                hovered = pointed;
                ExecuteEvents.Execute(pointed, new PointerEventData(), ExecuteEvents.pointerEnterHandler);
                break;
            case "key":
                if (!Enum.TryParse(argument, true, out KeyCode key))
                    return "Unknown key '" + argument + "'.";
                Input.PressKey(key);
                break;
            case "scroll":
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var delta))
                    return "scroll takes a number, such as 1 or -1.";
                Input.Scroll(delta);
                break;
            case "drag":
                int split = argument.LastIndexOf(' ');
                if (split < 0 || !float.TryParse(argument.Substring(split + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                    return "drag takes a slider's name and a value, such as: drag Music Volume 0.5";
                var slider = pointed ? pointed.GetComponent<Slider>() : null;
                if (!slider)
                    return "No slider named '" + argument.Substring(0, split).Trim() + "'.";
                slider.value = value;
                ExecuteEvents.Execute(pointed, new PointerEventData(), ExecuteEvents.pointerUpHandler);
                break;
            case "wait":
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                    return "wait takes a number of seconds.";
                RunFrames(seconds);
                return null;
            default:
                return "Unknown command '" + verb + "'. Commands: click, right, hover, key, scroll, drag, wait.";
        }
        RunFrames(SettleSeconds);
        return null;
    }

    public static void RunFrames(float seconds)
    {
        for (float t = 0; t < seconds && !Application.quitRequested; t += FrameTime)
            Engine.Step(FrameTime);
    }

    /// <summary>
    /// The active object that a name stands for: "x,y" for a board tile, else an object's name, else
    /// the text or sprite shown on it; then the handler on it, above it or beside it.
    /// </summary>
    public static GameObject Find<T>(string name) where T : IEventSystemHandler
    {
        var coordinates = Regex.Match(name, @"^(\d)\s*,\s*(\d)$");
        if (coordinates.Success)
        {
            var minefield = FindComponent<Minefield>();
            return minefield ? minefield.GetTileFromCoords(int.Parse(coordinates.Groups[1].Value), int.Parse(coordinates.Groups[2].Value)).gameObject : null;
        }
        var minefieldObject = FindComponent<Minefield>()?.gameObject;
        var all = ActiveObjects().Where(go => !minefieldObject || go.GetComponentInParent<Minefield>() == null).ToList();
        foreach (var matches in new Func<GameObject, bool>[] { go => Same(go.name, name), go => Same(Shown(go), name) })
            foreach (var go in all.Where(matches))
            {
                var handler = ExecuteEvents.GetEventHandler<T>(go);
                if (handler == null && go.transform.parent)
                    handler = go.transform.parent.Cast<Transform>().Select(t => t.gameObject).FirstOrDefault(s => s.activeInHierarchy && s.GetComponent<T>() != null);
                if (handler != null)
                    return handler;
            }
        return null;
    }

    public static T FindComponent<T>()
    {
        return ActiveObjects().Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary> The texts, buttons and board of the screen, then the cursors and the sounds that played. </summary>
    public static string Render()
    {
        var screen = new StringBuilder();
        var minefield = FindComponent<Minefield>();
        foreach (var root in Engine.rootObjects.ToList())
            RenderObject(root, minefield ? minefield.gameObject : null, screen, 0);
        if (minefield && minefield.GetTiles().Count > 0)
            RenderBoard(minefield, screen);
        var sounds = AudioSource.oneShots.Skip(soundsShown).Select(s => $"{s.clip.name} ({s.volume:0.##})").ToList();
        soundsShown = AudioSource.oneShots.Count;
        if (sounds.Count > 0)
            screen.AppendLine("Sounds: " + string.Join(", ", sounds));
        var music = ActiveObjects().Select(go => go.GetComponent<AudioSource>()).FirstOrDefault(s => s != null && s.isPlaying);
        if (music)
            screen.AppendLine($"Music: {music.clip.name} ({music.volume:0.##})");
        return screen.ToString().TrimEnd();
    }

    private static void RenderObject(GameObject go, GameObject minefield, StringBuilder screen, int depth)
    {
        if (!go.activeInHierarchy || go == minefield)
            return;
        var group = go.GetComponent<CanvasGroup>();
        if (group && group.alpha <= 0)
            return;
        string indent = new string(' ', depth * 2);
        var clickable = go.GetComponent<IPointerClickHandler>() != null && (go.GetComponent<EventTrigger>() == null || go.GetComponent<Button>() || go.GetComponent<EventTrigger>().triggers.Any(t => t.eventID == EventTriggerType.PointerClick));
        var slider = go.GetComponent<Slider>();
        if (clickable)
        {
            var selectable = go.GetComponent<Selectable>();
            var blocked = selectable && !selectable.IsInteractable() || group && (!group.interactable || !group.blocksRaycasts);
            var toggle = go.GetComponent<Toggle>();
            var texts = TextsIn(go).ToList();
            string label = toggle ? go.name + ": " + (toggle.isOn ? "on" : "off")
                : go.GetComponent<ToggleButton>() || go.name.EndsWith("(Clone)") ? texts.FirstOrDefault() ?? go.name
                : go.name == "Icon" ? ImageName(go) ?? go.name : go.name;
            var rest = string.Join("  ", texts.Where(t => t != label));
            screen.AppendLine($"{indent}[{label}]{(blocked ? " (can't click)" : "")}{(rest.Length > 0 ? "  " + rest : "")}");
            return;
        }
        if (go.GetComponent<EquipmentButton>())
        {
            screen.AppendLine($"{indent}{go.name}  {string.Join("  ", TextsIn(go))}".TrimEnd());
            return;
        }
        if (slider)
        {
            screen.AppendLine($"{indent}<{go.name}: {slider.value:0.##}>");
            return;
        }
        if (go.GetComponent<TitleScreenGridAnimator>())
            screen.AppendLine(indent + "Title grid: " + string.Concat(go.transform.Cast<Transform>().Select(t => t.GetComponent<Animation>().isPlaying ? '*' : '#')));
        var text = go.GetComponent<TextMeshProUGUI>();
        if (text && text.enabled && Strip(text.text).Length > 0)
            screen.AppendLine(indent + Strip(text.text));
        foreach (Transform child in go.transform)
            RenderObject(child.gameObject, minefield, screen, go.GetComponent<TextMeshProUGUI>() ? depth : depth + (depth < 3 ? 1 : 0));
    }

    private static IEnumerable<string> TextsIn(GameObject go)
    {
        foreach (var t in Descendants(go))
        {
            var text = t.GetComponent<TextMeshProUGUI>();
            if (t.activeInHierarchy && text && text.enabled && Strip(text.text).Length > 0)
                yield return Strip(text.text);
        }
    }

    private static void RenderBoard(Minefield minefield, StringBuilder screen)
    {
        var legend = new Dictionary<char, string>();
        screen.AppendLine("    " + string.Join(" ", Enumerable.Range(0, Minefield.GRID_WIDTH)));
        for (int y = 0; y < Minefield.GRID_HEIGHT; y++)
        {
            var row = new StringBuilder($"  {y} ");
            for (int x = 0; x < Minefield.GRID_WIDTH; x++)
                row.Append(Glyph(minefield.GetTileFromCoords(x, y), legend)).Append(' ');
            screen.AppendLine(row.ToString().TrimEnd());
        }
        screen.AppendLine("  # covered, . empty, digits and symbols are radar, ! in an attack's reach" + string.Concat(legend.OrderBy(l => l.Key).Select(l => $", {l.Key} {l.Value}")));
        var cursor = ServiceLocator.instance ? ServiceLocator.instance.Get<CursorManager>().activeCursor : null;
        if (cursor && cursor.activeInHierarchy)
            screen.AppendLine($"  {cursor.name} on {Coordinates(minefield, cursor)}");
        var lastProbe = ActiveObjects().FirstOrDefault(go => go.name == "Last Probe");
        if (lastProbe)
            screen.AppendLine($"  Last probe on {Coordinates(minefield, lastProbe)}");
    }

    private static char Glyph(Tile tile, Dictionary<char, string> legend)
    {
        var t = tile.transform;
        var upper = t.Find("UpperHighlight").GetComponent<Image>();
        if (upper.IsActive() && upper.sprite)
            return Letter(upper.sprite.name + " marker", char.ToLowerInvariant, legend);
        if (t.Find("Cover").GetComponent<Image>().IsActive())
            return t.Find("LowerHighlight").GetComponent<Image>().IsActive() ? '!' : '#';
        var entity = t.Find("Entity").GetComponent<Image>();
        if (entity.IsActive() && entity.sprite)
            return Letter(entity.sprite.name, char.ToUpperInvariant, legend);
        var radar = t.Find("Radar").GetComponent<TextMeshProUGUI>();
        if (radar.IsActive() && radar.text.Length > 0)
            return radar.text.Length == 1 ? radar.text[0] : '*';
        return '.';
    }

    private static char Letter(string name, Func<char, char> letterCase, Dictionary<char, string> legend)
    {
        foreach (var c in name.Where(char.IsLetter).Select(letterCase).Concat("ABCDEGHIJKLMNOPQRSTUVWXYZ".Select(letterCase)))
        {
            if (legend.TryGetValue(c, out var taken) && taken != name)
                continue;
            legend[c] = name;
            return c;
        }
        return '?';
    }

    private static string Coordinates(Minefield minefield, GameObject marker)
    {
        var tile = minefield.GetTiles().FirstOrDefault(t => t.transform.position == marker.transform.position);
        return tile ? $"{minefield.GetXCoord(tile)},{minefield.GetYCoord(tile)}" : "no tile";
    }

    private static string ImageName(GameObject go)
    {
        var image = go.GetComponent<Image>();
        return image && image.sprite ? image.sprite.name : null;
    }

    private static string Shown(GameObject go)
    {
        var text = go.GetComponent<TextMeshProUGUI>();
        return text && text.enabled ? Strip(text.text) : ImageName(go);
    }

    private static bool Same(string a, string b)
    {
        return a != null && string.Equals(a.Trim(), b, StringComparison.OrdinalIgnoreCase);
    }

    private static string Strip(string text)
    {
        return Regex.Replace(Regex.Replace(text, "<[^>]*>", ""), @"\s+", " ").Trim();
    }

    public static IEnumerable<GameObject> ActiveObjects()
    {
        return Engine.rootObjects.ToList().Where(r => r.activeInHierarchy).SelectMany(Descendants).Where(go => go.activeInHierarchy);
    }

    private static IEnumerable<GameObject> Descendants(GameObject go)
    {
        yield return go;
        foreach (Transform child in go.transform)
            foreach (var d in Descendants(child.gameObject))
                yield return d;
    }
}
