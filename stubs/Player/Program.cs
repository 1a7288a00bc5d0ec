// The start: a console stand-in for the Unity player. It does the engine's part and no more: sets the
// data folder, creates the boot object carrying TensBootstrap as the boot scene would, runs the frame
// loop and reads one command a line from standard input (screen, tap, drag, wait, pause, resume, quit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    const int SETTLE_FRAMES = 600;

    public static int Main(string[] args)
    {
        string dataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
        Directory.CreateDirectory(dataPath);
        EngineLoop.Reset(dataPath);
        Boot();
        Settle();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit")
            {
                break;
            }
            try
            {
                Run(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            Settle();
        }
        EngineLoop.Quit();
        return 0;
    }

    /// <summary>The boot scene: one object carrying TensBootstrap, wired as a placeholder.</summary>
    static void Boot()
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        Object.Instantiate(Resources.Load<GameObject>("Scenes/Boot"));
    }

    static void Settle()
    {
        EngineLoop.RunUntilIdle(SETTLE_FRAMES);
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "screen":
                PrintScreen();
                break;
            case "tap":
                Tap(words);
                break;
            case "drag":
                Drag(int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3]));
                break;
            case "pause":
            case "resume":
                EngineLoop.Pause(words[0] == "pause");
                break;
            case "wait":
                // Seconds become frames at a fixed 30 per second, whereas a Unity player's frame
                // rate is not fixed.
                EngineLoop.Frames((int)(float.Parse(words[1]) * 30));
                break;
            default:
                Console.WriteLine("commands: screen | tap Type[#N].Method [args] | drag SLOT COLUMN ROW | wait SECONDS | pause | resume | quit");
                break;
        }
    }

    static void PrintScreen()
    {
        foreach (GameObject go in ActiveObjectsInOrder())
        {
            Text text = go.GetComponent<Text>();
            TMPro.TMP_Text tmp = go.GetComponent<TMPro.TMP_Text>();
            string value = text != null ? text.text : tmp != null ? tmp.text : null;
            if (!string.IsNullOrEmpty(value))
            {
                Console.WriteLine(PathOf(go.transform) + ": " + value.Replace("\n", "\\n"));
            }
        }
    }

    /// <summary>Calls a public handler on the topmost active component of the type (or on the N-th, 0-based, for
    /// `Type#N.Method`), as its button would.</summary>
    static void Tap(string[] words)
    {
        int dot = words[1].LastIndexOf('.');
        string[] typeAndIndex = words[1].Substring(0, dot).Split('#');
        string typeName = typeAndIndex[0];
        int pick = typeAndIndex.Length > 1 ? int.Parse(typeAndIndex[1]) : -1;
        string methodName = words[1].Substring(dot + 1);
        Type type = typeof(TensBootstrap).Assembly.GetType(typeName);
        Component target = null;
        int seen = 0;
        foreach (GameObject go in ActiveObjectsInOrder())
        {
            Component c = type == null ? null : go.GetComponent(type);
            // The handler is found by type among active objects and called directly, without the
            // raycast and button click Unity's event system would use. Without #N, the last match
            // in hierarchy order wins.
            if (c != null && (pick < 0 || seen++ == pick))
            {
                target = c;
            }
        }
        if (target == null)
        {
            Console.WriteLine("no active " + typeName);
            return;
        }
        int argc = words.Length - 2;
        // A pointer handler (a Toggle's OnPointerClick) gets the finger's event.
        MethodInfo method = Array.Find(type.GetMethods(BindingFlags.Public | BindingFlags.Instance),
            m => m.Name == methodName && (m.GetParameters().Length == argc || argc == 0 && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(PointerEventData)));
        if (method == null)
        {
            Console.WriteLine("no public " + methodName + " with " + argc + " arguments on " + typeName);
            return;
        }
        ParameterInfo[] ps = method.GetParameters();
        object[] values = new object[ps.Length];
        if (ps.Length > argc)
        {
            values[0] = new PointerEventData(EventSystem.current);
        }
        for (int i = 0; i < argc; i++)
        {
            Type p = ps[i].ParameterType;
            values[i] = p.IsEnum ? Enum.Parse(p, words[i + 2], true) : Convert.ChangeType(words[i + 2], p);
        }
        method.Invoke(target, values);
    }

    /// <summary>Drags the tray's group in SLOT so that its first die lands on the grid cell, through the
    /// pointer handlers that a finger reaches.</summary>
    static void Drag(int slot, int column, int row)
    {
        DiceGroupTray tray = Object.FindObjectOfType<DiceGroupTray>();
        GridCreator grid = Object.FindObjectOfType<GridCreator>();
        if (tray == null || grid == null)
        {
            Console.WriteLine("no game on screen");
            return;
        }
        DiceGroup group = ((DiceGroup[])typeof(DiceGroupTray).GetField("m_groups", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tray))[slot];
        if (group == null)
        {
            Console.WriteLine("tray slot " + slot + " is empty");
            return;
        }
        GridPiece[][] cells = (GridPiece[][])typeof(GridCreator).GetField("m_grid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
        Vector2 from = Centre(group.GetComponentsInChildren<Dice>()[0].transform);
        Vector2 to = Centre(cells[row][column].transform);
        PointerEventData data = new PointerEventData(EventSystem.current) { position = from, pressPosition = from };
        // Events go straight to the group without a raycast. Unity's input module would also send
        // initializePotentialDrag, send pointerUp before endDrag, and send drop on release; here
        // endDrag comes first and no drop is sent.
        ExecuteEvents.Execute(group.gameObject, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(group.gameObject, data, ExecuteEvents.beginDragHandler);
        EngineLoop.Frame();
        data.delta = to - from;
        data.position = to;
        ExecuteEvents.Execute(group.gameObject, data, ExecuteEvents.dragHandler);
        EngineLoop.Frame();
        ExecuteEvents.Execute(group.gameObject, data, ExecuteEvents.endDragHandler);
        ExecuteEvents.Execute(group.gameObject, data, ExecuteEvents.pointerUpHandler);
    }

    static Vector2 Centre(Transform t)
    {
        RectTransform rt = t as RectTransform;
        if (rt == null)
        {
            return t.position;
        }
        Vector3[] corners = new Vector3[4];
        rt.GetWorldCorners(corners);
        return (corners[0] + corners[2]) * 0.5f;
    }

    static List<GameObject> ActiveObjectsInOrder()
    {
        List<GameObject> list = new List<GameObject>();
        // Roots are visited in the order FindObjectsOfType returns them; only the children under
        // each root are walked in hierarchy order.
        foreach (GameObject root in Object.FindObjectsOfType<GameObject>())
        {
            if (root.transform.parent == null)
            {
                Collect(root.transform, list);
            }
        }
        return list;
    }

    static void Collect(Transform t, List<GameObject> list)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        list.Add(t.gameObject);
        for (int i = 0; i < t.childCount; i++)
        {
            Collect(t.GetChild(i), list);
        }
    }

    static string PathOf(Transform t)
    {
        StringBuilder sb = new StringBuilder(t.name);
        for (Transform p = t.parent; p != null; p = p.parent)
        {
            sb.Insert(0, p.name + "/");
        }
        return sb.ToString();
    }
}
