/*
 * The start: does the host's part of a Unity player and no more. It registers the loading scene
 * and the game scene (built in code by Scenes), loads the first, and reads one command a line from
 * standard input (wait, tap, drag, click, focus, show, quit), stepping frames of 1/30 s.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

static class Program
{
    const float Frame = 1f / 30;

    static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host.RegisterScene(Scenes.LoadingScene, Scenes.BuildLoading);
        Host.RegisterScene(Scenes.GameScene, Scenes.BuildGame);
        Host.LoadScene(Scenes.LoadingScene);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try { Run(words); }
            catch (Exception e) { Console.WriteLine("Exception: " + e); }
        }
        Host.Quit();
    }

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "wait": Frames((int)Math.Round(float.Parse(w[1]) * 30)); break;
            case "tap": if (Find(w[1]) is GameObject t) Tap(t); break;
            case "drag": if (Find(w[1]) is GameObject a && Find(w[2]) is GameObject b) Drag(a, b); break;
            case "click": if (Find(w[1]) is GameObject c) Click(c, w[1]); break;
            case "focus": Host.Focus(w[1] == "on"); break;
            case "show":
                var roots = w.Length > 1 ? new[] { Find(w[1]) } : Host.Roots.ToArray();
                foreach (var go in roots.Where(r => r != null)) Show(go, w.Length > 1 ? w[1] : Name(go));
                break;
            default: Console.WriteLine("unknown command " + w[0]); break;
        }
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.Step(Frame);
    }

    static Vector2 ScreenPoint(GameObject go) => Camera.main.WorldToScreenPoint(go.transform.position);

    static void Tap(GameObject go)
    {
        var p = ScreenPoint(go);
        Host.SetTouch(p, TouchPhase.Began);
        Frames(1);
        Host.SetTouch(p, TouchPhase.Ended);
        Frames(1);
        Host.SetTouch(null);
    }

    static void Drag(GameObject from, GameObject to)
    {
        Vector2 a = ScreenPoint(from), b = ScreenPoint(to);
        Host.SetTouch(a, TouchPhase.Began);
        Frames(1);
        for (int i = 1; i <= 5; i++)
        {
            Host.SetTouch(Vector2.Lerp(a, b, i / 5f), TouchPhase.Moved);
            Frames(1);
        }
        Host.SetTouch(b, TouchPhase.Ended);
        Frames(1);
        Host.SetTouch(null);
    }

    static void Click(GameObject go, string path)
    {
        var button = go.GetComponent<Button>();
        var toggle = go.GetComponent<Toggle>();
        Selectable target = (Selectable)button ?? toggle;
        if (target == null) Console.WriteLine($"click {path} ignored: nothing to click");
        else if (!go.activeInHierarchy || !target.enabled) Console.WriteLine($"click {path} ignored: not active");
        else if (!target.IsInteractable()) Console.WriteLine($"click {path} ignored: not interactable");
        else if (button != null) button.onClick.Invoke();
        else toggle.isOn = !toggle.isOn;
    }

    /// <summary>Names joined by '/' from a root; Name#N is the N-th child of that name.</summary>
    static GameObject Find(string path)
    {
        IEnumerable<GameObject> level = Host.Roots;
        GameObject found = null;
        foreach (var part in path.Split('/'))
        {
            var name = part.Split('#')[0];
            int n = part.Contains('#') ? int.Parse(part.Split('#')[1]) : 1;
            found = level.Where(g => g.name == name).Skip(n - 1).FirstOrDefault();
            if (found == null) { Console.WriteLine("no object " + path); return null; }
            level = found.transform.Cast<Transform>().Select(t => t.gameObject);
        }
        return found;
    }

    static string Name(GameObject go)
    {
        var siblings = go.transform.parent == null ? Host.Roots : go.transform.parent.Cast<Transform>().Select(t => t.gameObject);
        var same = siblings.Where(s => s.name == go.name).ToList();
        return same.Count > 1 ? $"{go.name}#{same.IndexOf(go) + 1}" : go.name;
    }

    /// <summary>A line for the object and each active object under it: what a player sees.</summary>
    static void Show(GameObject go, string path)
    {
        if (!go.activeInHierarchy) { Console.WriteLine(path + " (inactive)"); return; }
        var parts = new List<string>();
        var turned = go.transform.localEulerAngles;
        if (turned != Vector3.zero) parts.Add($"turned {turned}");
        foreach (var c in go.components)
        {
            switch (c)
            {
                case Text t: parts.Add($"\"{t.text}\"" + (t.enabled ? "" : " (hidden)")); break;
                case Image i:
                    parts.Add($"image={i.sprite?.name ?? "none"}" + (i.fillAmount < 1 ? $" fill={i.fillAmount:0.00}" : "") + (i.enabled ? "" : " (hidden)"));
                    break;
                case SpriteRenderer s: parts.Add($"sprite={s.sprite?.name ?? "none"} at {(Vector2)go.transform.position}"); break;
                case Collider2D: parts.Add($"at {(Vector2)go.transform.position}"); break;
                case Button b: parts.Add(b.IsInteractable() ? "button" : "button (not interactable)"); break;
                case Toggle g: parts.Add(g.isOn ? "toggle on" : "toggle off"); break;
                case Animator a when a.state != null: parts.Add($"anim={a.state}" + (a.enabled ? "" : " (stopped)")); break;
                case CanvasGroup g: parts.Add($"alpha={g.alpha}" + (g.interactable ? "" : " (not interactable)")); break;
                case Camera cam: parts.Add($"camera size={cam.orthographicSize:0.##} at {cam.transform.position} blits={cam.target.blits}"); break;
                case ParticleSystem p: parts.Add($"particle plays={p.plays}"); break;
                case AudioSource s when s.played.Count > 0: parts.Add($"sound={s.played.Last()} ({s.played.Count})"); break;
                case Light: parts.Add("light"); break;
                case CursorController: parts.Add($"at {(Vector2)go.transform.position}"); break;
                case MonoBehaviour m:
                    foreach (var f in m.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
                        if (f.GetValue(m) is AudioMixer mixer)
                            parts.Add("mixer " + string.Join(" ", mixer.parameters.OrderBy(p => p.Key).Select(p => $"{p.Key}={p.Value}")));
                    break;
            }
        }
        Console.WriteLine(parts.Count == 0 ? path : path + " " + string.Join(" ", parts));
        foreach (Transform child in go.transform)
            if (child.gameObject.activeInHierarchy) Show(child.gameObject, path + "/" + Name(child.gameObject));
    }
}
