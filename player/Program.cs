// The player: builds the game's scenes, runs frames and feeds them the commands typed on standard input
// (see README.md for the commands).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    static void Main(string[] args)
    {
        int data = Array.IndexOf(args, "--data");
        Engine.DevelopmentBuild = args.Contains("--development");
        Engine.DataPath = Path.GetFullPath(data >= 0 ? args[data + 1] : "save");
        Scenes.Register();
        Engine.LoadScene("Loading");

        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) Command(line);
        // The end of input closes the game, as quitting it on the device would.
        if (!Engine.QuitRequested) Application.Quit();
    }

    /// <summary>Carries out one typed command (the tests send theirs here too).</summary>
    public static void Command(string line)
    {
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (word.Length == 0) return;
        Console.WriteLine("> " + line.Trim());
        switch (word[0])
        {
            case "wait":
                for (int i = (int)Math.Round(Number(word[1]) * 60); i > 0 && !Engine.QuitRequested; i--) Engine.Frame();
                break;
            case "tap": Tap(word[1]); break;
            case "touch": Engine.Touch(new Vector2(Number(word[1]), Number(word[2]))); break;
            case "release": Engine.Release(); break;
            case "key": Engine.PressKey(Enum.Parse<KeyCode>(word[1])); break;
            case "show": Show(); break;
            default: Console.WriteLine("unknown command: " + word[0]); break;
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // Pointer enter, down, click and exit on the newest active object of that name.
    static void Tap(string name)
    {
        GameObject go = UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => t.name == name && t.gameObject.activeInHierarchy).Select(t => t.gameObject).LastOrDefault();
        if (go == null)
        {
            Console.WriteLine("no active object named " + name);
            return;
        }
        var data = new PointerEventData(null);
        MonoBehaviour[] parts = go.GetComponents<MonoBehaviour>();
        foreach (var h in parts.OfType<IPointerEnterHandler>()) h.OnPointerEnter(data);
        foreach (var h in parts.OfType<IPointerDownHandler>()) h.OnPointerDown(data);
        foreach (var h in parts.OfType<IPointerClickHandler>()) h.OnPointerClick(data);
        foreach (var h in parts.OfType<IPointerExitHandler>()) h.OnPointerExit(data);
    }

    // What the screen shows: the states, the texts and images of the UI (not the transparent or empty ones)
    // and the sprites in the camera's view.
    static void Show()
    {
        Console.WriteLine($"run {StateManager.StateRun}, ui {StateManager.StateUI}, title {StateManager.StateTitle}");
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            if (t.isActiveAndEnabled && t.color.a > 0) Console.WriteLine($"{t.name}: {t.text.Replace("\r", "").Replace("\n", " / ")}");
        foreach (Image i in UnityEngine.Object.FindObjectsOfType<Image>())
            if (i.isActiveAndEnabled && i.sprite != null && i.color.a > 0 && i.fillAmount > 0) Console.WriteLine($"{i.name}: {i.sprite.name}");
        Camera camera = Camera.main;
        if (camera == null) return;
        float h = camera.orthographicSize, w = h * camera.aspect;
        foreach (SpriteRenderer s in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>())
        {
            Vector3 p = s.transform.position, c = camera.transform.position;
            // A sprite scaled to nothing (a hidden reticle) is not seen.
            if (s.enabled && s.gameObject.activeInHierarchy && s.transform.lossyScale.x != 0 && Math.Abs(p.x - c.x) <= w && Math.Abs(p.y - c.y) <= h)
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} at {1:0.##},{2:0.##}", s.name, p.x, p.y));
        }
    }
}
