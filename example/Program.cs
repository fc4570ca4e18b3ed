using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays Unity's part for stage 07: loads the scene, runs its frames and delivers the player's taps,
/// read from standard input one a line, then prints what the screen shows.
/// </summary>
public static class Host {
    public const float frame = 1f / 30;
    public static Manager07 manager;
    // Each object's state as last printed, and how many sounds were printed.
    static readonly Dictionary<string, string> shown = new Dictionary<string, string>();
    static int heard;

    public static void Main () {
        Load();
        Console.WriteLine("Stage 07. Type a tap a line, e.g. BackBtnAction or OnSt07CancelScrew 2.");
        Print();
        string line;
        while ((line = Console.ReadLine()) != null) {
            if (line.Trim().Length == 0) {
                continue;
            }
            if (Tap(line)) {
                Print();
            }
            else {
                Console.WriteLine("unknown tap: " + line.Trim() + " (a public method of the manager, and its argument if it takes one)");
            }
        }
    }

    /// <summary>
    /// Clears the stand-ins, loads the scene and runs its Start.
    /// </summary>
    public static Manager07 Load () {
        AudioController.Clear();
        FrameLoop.Clear();
        manager = Stage07Scene.Load();
        shown.Clear();
        Changes();
        heard = 0;
        Settle();
        return manager;
    }

    /// <summary>
    /// Calls the manager's public method named first in line, with the argument after it, as a
    /// button would, and runs the frames until no coroutine waits.
    /// </summary>
    public static bool Tap (string line) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        MethodInfo method = typeof(Manager07).GetMethods()
            .FirstOrDefault(m => m.Name == words[0] && typeof(GameManager).IsAssignableFrom(m.DeclaringType));
        if (method == null || method.GetParameters().Length != words.Length - 1) {
            return false;
        }
        // A button whose collider is off takes no tap.
        if (Stage07Scene.colliders.TryGetValue(string.Join(" ", words), out Collider collider) && !collider.enabled) {
            return true;
        }
        object[] args = method.GetParameters().Select((p, i) => Convert.ChangeType(words[i + 1], p.ParameterType)).ToArray();
        method.Invoke(manager, args);
        Settle();
        return true;
    }

    public static void Settle () {
        do {
            FrameLoop.Step(frame);
        } while (FrameLoop.Waiting);
    }

    static void Print () {
        GameManager.UIObj ui = manager.ui;
        Console.WriteLine("  text: " + (ui.text.obj.activeSelf ? ui.text.label.text : "-"));
        List<string> open = new List<string>();
        foreach (Transform child in manager.upscreen.transform) {
            if (child.gameObject.activeSelf) {
                open.Add(child.name);
            }
        }
        Console.WriteLine("  up-screens: " + string.Join(", ", open));
        Console.WriteLine("  location: " + manager.screen.locations.Find(location => location.activeSelf)?.name);
        foreach (string change in Changes()) {
            Console.WriteLine("  " + change);
        }
        foreach (string sound in AudioController.log.Skip(heard)) {
            Console.WriteLine("  sound: " + sound);
        }
        heard = AudioController.log.Count;
        Console.WriteLine("  music: " + (AudioController.music ?? "-"));
        Console.WriteLine("  items: " + string.Join(", ", manager.item.item_state));
        if (SceneManager.loaded != null) {
            Console.WriteLine("  scene loaded: " + SceneManager.loaded);
        }
    }

    // What turned on or off, and the colliders, tweens and animations, since the last print.
    static List<string> Changes () {
        List<string> changes = new List<string>();
        foreach (KeyValuePair<string, GameObject> pair in Stage07Scene.objects) {
            GameObject obj = pair.Value;
            string state = obj.activeSelf ? "on" : "off";
            if (obj.GetComponent<Collider>() is Collider collider && !collider.enabled) {
                state += ", untappable";
            }
            if (obj.GetComponent<UITweener>() is UITweener tween && tween.direction != null) {
                state += ", tween " + tween.direction;
            }
            if (obj.GetComponent<Animator>() is Animator animator && animator.state != null) {
                state += ", animation " + animator.state;
            }
            if (shown.TryGetValue(pair.Key, out string before) && before != state) {
                changes.Add(pair.Key + ": " + state);
            }
            shown[pair.Key] = state;
        }
        return changes;
    }
}
