// The start: builds the scene, runs frames in real time and reads one command a line from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    static Scene s_Scene;
    static readonly Stopwatch s_Clock = Stopwatch.StartNew();
    static double s_Last;

    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        s_Scene = SceneBuilder.Build(new Settings());
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Frame();
        while (!lines.IsCompleted)
        {
            while (lines.TryTake(out string line))
            {
                if (line.Trim() == "quit") return;
                string output = Execute(s_Scene, line, Wait);
                if (output.Length > 0) Console.WriteLine(output);
                Console.Out.Flush();
            }
            Thread.Sleep(15);
            Frame();
        }
    }

    static void Frame()
    {
        double now = s_Clock.Elapsed.TotalSeconds;
        Engine.Step((float)Math.Min(now - s_Last, 0.1));
        s_Last = now;
    }

    static void Wait(float seconds)
    {
        double end = s_Clock.Elapsed.TotalSeconds + seconds;
        while (s_Clock.Elapsed.TotalSeconds < end)
        {
            Thread.Sleep(15);
            Frame();
        }
    }

    /// <summary>Runs one command on the scene and returns what it prints; wait runs frames for that long.</summary>
    public static string Execute(Scene scene, string line, Action<float> wait)
    {
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return string.Empty;
        try
        {
            switch (w[0])
            {
                case "call": return Call(Component(scene, w[1], w[2]), w[3], string.Join(" ", w.Skip(4)));
                case "set": return Set(Component(scene, w[1], w[2]), w[3], string.Join(" ", w.Skip(4)));
                case "show": return Show(w.Length > 1 ? Object(scene, w[1]) : null, scene);
                case "wait": wait(float.Parse(w[1])); return string.Empty;
                case "drag": Drag(Object(scene, w[1]), float.Parse(w[2]), float.Parse(w[3]), w.Length > 4 ? int.Parse(w[4]) : 5, wait); return string.Empty;
                case "press": Engine.Press(float.Parse(w[1]), float.Parse(w[2])); return string.Empty;
                case "release": Engine.Release(); return string.Empty;
                case "screen": Engine.SetScreen(int.Parse(w[1]), int.Parse(w[2])); return string.Empty;
                default: return "error: unknown command " + w[0];
            }
        }
        catch (Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            return "error: " + e.GetType().Name + ": " + e.Message;
        }
        finally
        {
            // A command is handled within a frame, as the engine handles input; that frame then ends.
            Engine.EndOfFrame();
        }
    }

    static GameObject Object(Scene scene, string path)
    {
        return scene.Find(path) ?? throw new ArgumentException("no object " + path);
    }

    /// <summary>The component of that type on the object, or the object itself for "GameObject".</summary>
    static object Component(Scene scene, string path, string type)
    {
        GameObject go = Object(scene, path);
        if (type == "GameObject") return go;
        return go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == type)
            ?? throw new ArgumentException("no " + type + " on " + path);
    }

    static object Convert(string value, Type type)
    {
        if (type == typeof(string)) return value;
        if (type == typeof(bool)) return value == "1" || value.ToLowerInvariant() == "true";
        if (type.IsEnum) return Enum.Parse(type, value);
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>What a button or slider bound to the method does: the call, with its arguments.</summary>
    static string Call(object target, string method, string args)
    {
        string[] a = args.Length == 0 ? new string[0] : args.Split(' ');
        MethodInfo m = target.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == a.Length)
            ?? throw new ArgumentException("no method " + method + " with " + a.Length + " arguments");
        object[] values = m.GetParameters().Select((p, i) => Convert(a[i], p.ParameterType)).ToArray();
        object result = m.Invoke(target, values);
        return m.ReturnType == typeof(void) ? string.Empty : result?.ToString();
    }

    /// <summary>Typing into a field (which then ends its edit), moving a slider, or setting a public flag.</summary>
    static string Set(object target, string member, string value)
    {
        PropertyInfo p = target.GetType().GetProperty(member);
        if (p != null) p.SetValue(target, Convert(value, p.PropertyType));
        else
        {
            FieldInfo f = target.GetType().GetField(member) ?? throw new ArgumentException("no member " + member);
            f.SetValue(target, Convert(value, f.FieldType));
        }
        if (target is InputField field && member == "text") field.onEndEdit.Invoke(field.text);
        return string.Empty;
    }

    /// <summary>The screen: each active, visible Text under the object as "path: text".</summary>
    public static string Show(GameObject under, Scene scene)
    {
        var lines = new System.Collections.Generic.List<string>();
        foreach (GameObject root in under != null ? new[] { under } : new[] { scene.Canvas })
        {
            foreach (Text t in root.GetComponentsInChildren<Text>())
            {
                if (!t || !t.enabled || t.color.a == 0 || t.text.Length == 0) continue;
                lines.Add(PathOf(t.transform, root.transform) + ": " + t.text.Replace("\n", "\\n"));
            }
        }
        return string.Join("\n", lines);
    }

    static string PathOf(Transform t, Transform root)
    {
        string path = t.name;
        for (Transform p = t.parent; p != null && p != root.parent; p = p.parent) path = p.name + "/" + path;
        return path;
    }

    /// <summary>A press on the object, then a drag of (dx, dy) in steps, one a frame, and the release.</summary>
    static void Drag(GameObject target, float dx, float dy, int steps, Action<float> wait)
    {
        var data = new PointerEventData { position = (Vector2)target.transform.position };
        Handle<IPointerDownHandler>(target, h => h.OnPointerDown(data));
        if (dx == 0 && dy == 0) return;
        data.delta = new Vector2(dx / steps, dy / steps);
        Handle<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
        for (int i = 0; i < steps; i++)
        {
            data.position += data.delta;
            Handle<IDragHandler>(target, h => h.OnDrag(data));
            wait(0.02f);
        }
        Handle<IEndDragHandler>(target, h => h.OnEndDrag(data));
    }

    // As the event system does: every handler on the nearest object, from the target up, that has one.
    static void Handle<T>(GameObject target, Action<T> action)
    {
        for (Transform t = target.transform; t != null; t = t.parent)
        {
            T[] handlers = t.GetComponents<T>();
            if (handlers.Length == 0) continue;
            foreach (T h in handlers) action(h);
            return;
        }
    }
}
