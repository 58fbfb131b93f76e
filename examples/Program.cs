// The host's frame loop: reads typed commands, turns them into input for the game, runs frames and
// prints a status line after each pass of time.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public const float FrameTime = 1f / 60f;

    private const string Help =
        "commands: hold KEY | release KEY | press KEY | hold mouse | release mouse | aim X Y | " +
        "click NAME [N] | slider NAME VALUE | wait SECONDS | status | quit";

    public static void Main()
    {
        Start();
        Console.WriteLine(Help);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string output = Execute(line);
            if (output.Length > 0) Console.WriteLine(output);
        }
    }

    /// <summary>
    /// Registers the scenes and opens "Menu", as the player build does.
    /// </summary>
    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        Host.Step(FrameTime);
    }

    /// <summary>
    /// Runs one typed command and returns what it prints.
    /// </summary>
    public static string Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string arg = words.Length > 1 ? words[1] : "";

        switch (words[0].ToLowerInvariant())
        {
            case "hold":
            case "release":
                bool down = words[0] == "hold";
                if (arg == "mouse") Input.SetMouseButton(0, down);
                else if (Key(arg) is KeyCode held) Input.SetKey(held, down);
                else return $"unknown key '{arg}'";
                Host.Step(FrameTime);
                return "";
            case "press":
                if (Key(arg) is not KeyCode key) return $"unknown key '{arg}'";
                Input.SetKey(key, true);
                Host.Step(FrameTime);
                Input.SetKey(key, false);
                Host.Step(FrameTime);
                return "";
            case "aim":
                Input.SetMousePosition(WorldToScreen(new Vector2(Number(words, 1), Number(words, 2))));
                return "";
            case "click":
                int nth = words.Length > 2 ? int.Parse(words[2]) : 1;
                var button = UnityEngine.Object.FindObjectsOfType<Button>()
                    .Where(b => b.gameObject.name.StartsWith(arg, StringComparison.OrdinalIgnoreCase))
                    .Skip(nth - 1).FirstOrDefault();
                if (button == null) return $"no button '{arg}' on screen";
                if (!button.interactable) return $"button '{arg}' is not interactable";
                button.Click();
                Host.Step(FrameTime);
                return "";
            case "slider":
                var slider = UnityEngine.Object.FindObjectsOfType<Slider>().FirstOrDefault(s => s.gameObject.name == arg);
                if (slider == null) return $"no slider '{arg}' on screen";
                slider.value = Number(words, 2);
                Host.Step(FrameTime);
                return $"volumes: master={AudioManager.Instance.GetMasterVolume():F2} sfx={AudioManager.Instance.GetSFXVolume():F2} music={AudioManager.Instance.GetMusicVolume():F2}";
            case "wait":
                for (float t = 0f; t < Number(words, 1); t += FrameTime)
                    Host.Step(FrameTime);
                return Status();
            case "status":
                return Status();
            default:
                return Help;
        }
    }

    /// <summary>
    /// One line: time, scene, pause, ship, experience, enemies and the boss timer as the screen
    /// shows them.
    /// </summary>
    public static string Status()
    {
        var ship = UnityEngine.Object.FindObjectOfType<ShipView>();
        var xp = UnityEngine.Object.FindObjectOfType<PlayerXp>();
        var enemies = UnityEngine.Object.FindObjectsOfType<EnemyView>().Count(e => e.State != null && e.State.IsAlive);
        var timer = Find("TimerText")?.GetComponent<TMP_Text>();
        var hint = Find("Hint")?.GetComponent<CanvasGroup>();

        var music = AudioManager.Instance?.GetComponents<AudioSource>().FirstOrDefault(a => a.isPlaying && a.loop);
        var status = $"[t={Time.unscaledTime:F1}s] scene={SceneManager.GetActiveScene().name} paused={Time.timeScale == 0f}";
        if (music != null)
            status += $" music=\"{music.clip.name}\"";
        if (ship != null)
            status += $" ship=({ship.transform.position.x:F1},{ship.transform.position.y:F1}) hp={ship.State.Hp.Value:F0}/{ship.State.MaxHp:F0}";
        if (xp != null)
            status += $" level={xp.Level} xp={xp.TotalXP}";
        status += $" enemies={enemies}";
        var nearest = UnityEngine.Object.FindObjectsOfType<EnemyView>().Where(e => e.State != null && e.State.IsAlive)
            .OrderBy(e => ship != null ? Vector2.Distance(e.transform.position, ship.transform.position) : 0f).FirstOrDefault();
        if (nearest != null)
            status += $" nearest={nearest.State.GetName()}@({nearest.transform.position.x:F1},{nearest.transform.position.y:F1}) hp={nearest.State.Hp.Value:F0}";
        if (timer != null)
            status += $" boss={timer.text}";
        if (hint != null && hint.alpha > 0f)
            status += $" hint=\"{hint.GetComponentInChildren<TMP_Text>().text}\"";
        var panels = new[] { "SettingsPanel", "SettingMenu", "MutatorPanel", "VictoryScreen", "NextRun" }
            .Where(name => Find(name) != null);
        status += " open=[" + string.Join(",", panels) + "]";
        var cards = UnityEngine.Object.FindObjectsOfType<MutatorChoiceCard>();
        if (cards.Length > 0)
            status += " cards=[" + string.Join(" | ", cards.Select(c => c.GetComponentInChildren<TMP_Text>().text)) + "]";
        return status;
    }

    /// <summary>
    /// The first object with that name that is active in the hierarchy, as the screen shows it.
    /// </summary>
    private static GameObject Find(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.gameObject.name == name)?.gameObject;
    }

    private static KeyCode? Key(string name)
    {
        if (name.Equals("esc", StringComparison.OrdinalIgnoreCase)) return KeyCode.Escape;
        return Enum.TryParse(name, true, out KeyCode key) ? key : null;
    }

    private static float Number(string[] words, int index)
    {
        return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : 0f;
    }

    private static Vector3 WorldToScreen(Vector2 world)
    {
        var cam = Camera.main;
        var half = cam.GetOrthographicBoundsSize();
        var offset = world - (Vector2)cam.transform.position;
        return new Vector3((offset.x / half.x + 1f) * 0.5f * Screen.width, (offset.y / half.y + 1f) * 0.5f * Screen.height, 0f);
    }
}
