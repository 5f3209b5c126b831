/*
 * Start resets the pointer and hover list and loads the main menu; each later Run call applies its
 * input before running frames, so the screen it returns already shows the effect. The pointer and
 * the hovered list persist between calls: hover and drag only move the pointer, and every frame
 * compares what lies under it with the last frame to send pointer exit and enter events before the
 * engine's Update runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Turns typed commands into the player's input, runs the frames and prints the screen as text.
/// </summary>
public static class Commands
{
    /// <summary>
    /// 1/32 is exact in binary, so frame sums such as 0.125 (four frames) add up without rounding.
    /// </summary>
    public const float FrameLength = 1f / 32;
    public const string Usage = "usage: click NAME | key Escape | drag FROM TO | hover [NAME] | wait SECONDS | show | quit";

    // Where the pointer is, and the objects under it that take pointer enter and exit events.
    static Vector2 pointer;
    static List<GameObject> hovered = new List<GameObject>();

    public static string Start()
    {
        Scenes.Register();
        pointer = new Vector2(-1, -1);
        hovered.Clear();
        Engine.QuitRequested = false;
        Engine.Load("MainMenu");
        return Screen();
    }

    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank line gives an empty command, which falls through to the usage text, as do a bad
        // number or a key name KeyCode lacks.
        string command = words.Length > 0 ? words[0] : "";
        if (command == "show" && words.Length == 1) return Screen();
        if (command == "quit" && words.Length == 1)
        {
            Engine.QuitRequested = true;
            return "";
        }
        if (command == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            // Rounds up to whole frames: wait 0.03 runs one frame, wait 10 runs 320, and wait 0 or
            // less runs none.
            for (int i = 0; i < Math.Ceiling(seconds / FrameLength); i++) Frame();
            return Screen();
        }
        if (command == "key" && words.Length == 2 && Enum.TryParse(words[1], out KeyCode key))
        {
            Engine.Press(key);
        }
        else if (command == "click" && words.Length == 2)
        {
            // Find takes the first active object of that name, so of two buttons named Menu only
            // the one under a shown parent is clicked.
            Button button = Find(words[1])?.GetComponent<Button>();
            if (button == null) return "no button " + words[1] + " on the screen";
            button.onClick();
        }
        else if (command == "hover" && words.Length <= 2)
        {
            GameObject target = words.Length == 2 ? Find(words[1]) : null;
            if (words.Length == 2 && target == null) return "no " + words[1] + " on the screen";
            // Only the pointer moves here; the enter and exit events come in the frame that
            // follows.
            pointer = target == null ? new Vector2(-1, -1) : (Vector2)target.transform.position;
        }
        else if (command == "drag" && words.Length == 3)
        {
            string refused = Drag(words[1], words[2]);
            if (refused != null) return refused;
        }
        else
        {
            return Usage;
        }

        // The input falls in one frame; a scene loaded at its end gets a frame of its own to start.
        string scene = Engine.SceneName;
        Frame();
        if (Engine.SceneName != scene) Frame();
        return Screen();
    }

    // Like the engine's input module, each frame finds what lies under the pointer anew.
    static void Frame()
    {
        // Pointer events come before the engine frame, so Update already sees their effects.
        MovePointer();
        Engine.Frame(FrameLength);
    }

    static string Drag(string from, string to)
    {
        GameObject fromObject = Find(from), toObject = Find(to);
        if (fromObject == null || toObject == null) return "no " + (fromObject == null ? from : to) + " on the screen";
        var data = new PointerEventData { position = fromObject.transform.position };
        // The last object in scene order with a begin-drag handler is taken, so an object made
        // later lies on top of an earlier one at the same place.
        GameObject dragged = Under(data.position).LastOrDefault(o => o.GetComponent<IBeginDragHandler>() != null);
        if (dragged == null) return "nothing to drag at " + from;

        // The whole drag happens in this call: begin at the source, one drag step and the end at
        // the target, with no frame between.
        foreach (IBeginDragHandler handler in dragged.GetComponents<IBeginDragHandler>()) handler.OnBeginDrag(data);
        data.position = toObject.transform.position;
        foreach (IDragHandler handler in dragged.GetComponents<IDragHandler>()) handler.OnDrag(data);
        foreach (IEndDragHandler handler in dragged.GetComponents<IEndDragHandler>()) handler.OnEndDrag(data);
        pointer = data.position;
        return null;
    }

    static void MovePointer()
    {
        var data = new PointerEventData { position = pointer };
        // Only objects with an enter handler are tracked; exits go out before enters, and an
        // object that stays under the pointer gets neither.
        List<GameObject> now = Under(pointer).Where(o => o.GetComponent<IPointerEnterHandler>() != null).ToList();
        foreach (GameObject o in hovered.Except(now))
        {
            foreach (IPointerExitHandler handler in o.GetComponents<IPointerExitHandler>()) handler.OnPointerExit(data);
        }
        foreach (GameObject o in now.Except(hovered))
        {
            foreach (IPointerEnterHandler handler in o.GetComponents<IPointerEnterHandler>()) handler.OnPointerEnter(data);
        }
        hovered = now;
    }

    static IEnumerable<GameObject> Under(Vector2 position)
    {
        return Engine.Objects.Where(o => o.activeInHierarchy && ((RectTransform)o.transform).Contains(position));
    }

    static GameObject Find(string name)
    {
        // Children of an inactive parent are never found, so hidden buttons cannot be clicked.
        return Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
    }

    // A text stand-in for the renderer: each active object that shows something.
    public static string Screen()
    {
        var screen = new StringBuilder("== " + Engine.SceneName);
        foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            // Distinct drops repeated texts, and an object whose components all give null is left
            // off; a line reads, for instance, Tutorial/Frame1 at 100,220: tutorial:1.
            string shows = string.Join(", ", o.GetComponents<Component>().Select(c => c.Shows()).Where(s => s != null).Distinct());
            if (shows == "") continue;
            Transform parent = o.transform.parent;
            Vector2 at = o.transform.position;
            screen.Append("\n  " + (parent == null ? "" : parent.gameObject.name + "/") + o.name + " at " + at.x + "," + at.y + ": " + shows);
        }
        return screen.ToString();
    }
}
