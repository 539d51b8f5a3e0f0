// Does the engine's part for the game, as a Unity player would: loads the scenes built in Scenes,
// runs frames of 1/60 s through the engine stand-in, turns typed commands into mouse input and
// prints what is on the screen after each.
using System;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Host
{
    public const float FrameTime = 1f / 60f;
    private const string Usage = "commands: click [NAME], rclick, wait SECONDS, hover [NAME], screen W H";
    private GameObject hovered;

    public Host()
    {
        Engine.Reset();
        Screen.SetResolution(1920, 1080, false);
        Scenes.Register();
        SceneManager.LoadScene("Title");
    }

    public bool Quit => Engine.QuitRequested;

    public static void Main()
    {
        var host = new Host();
        Console.WriteLine(host.Describe());
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(host.Run(line));
        }
        PlayerPrefs.Save();
    }

    /// <summary>Runs one command and returns the screen after it, or why it was refused.</summary>
    public string Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string name = words.Length == 2 ? words[1] : null;
        Button button = null;
        if (name != null && (words[0] == "click" || words[0] == "hover") && !TryFindButton(name, out button, out string refusal))
        {
            return refusal;
        }
        switch (words.Length > 0 ? words[0] : "")
        {
            case "click" when words.Length <= 2:
                Click(0, button);
                break;
            case "rclick" when words.Length == 1:
                Click(1, null);
                break;
            case "wait" when words.Length == 2 && float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                for (int i = 0; i < Math.Round(seconds / FrameTime) && !Quit; i++) Engine.RunFrame(FrameTime);
                break;
            case "hover" when words.Length <= 2:
                hovered?.GetComponent<IPointerExitHandler>()?.OnPointerExit(new PointerEventData());
                hovered = button?.gameObject;
                hovered?.GetComponent<IPointerEnterHandler>()?.OnPointerEnter(new PointerEventData());
                break;
            case "screen" when words.Length == 3 && int.TryParse(words[1], out int width) && int.TryParse(words[2], out int height):
                Screen.SetResolution(width, height, false);
                Engine.RunFrame(FrameTime);
                break;
            default:
                return Usage;
        }
        return Describe();
    }

    /// <summary>A click: one frame with the button down (a button under the pointer gets it then),
    /// one with it up.</summary>
    private void Click(int mouseButton, Button target)
    {
        Engine.SetMouseButton(mouseButton, true);
        Engine.RunFrame(FrameTime, target == null ? null : target.onClick.Invoke);
        Engine.SetMouseButton(mouseButton, false);
        if (!Quit) Engine.RunFrame(FrameTime);
    }

    private static bool TryFindButton(string name, out Button button, out string refusal)
    {
        button = Array.Find(Object.FindObjectsOfType<Button>(true), b => b.name == name);
        refusal = button == null ? $"no button '{name}' here" : $"button '{name}' is hidden";
        return button != null && button.gameObject.activeInHierarchy;
    }

    /// <summary>The scene's name, the texts and images active in the hierarchy, the visible
    /// buttons and the camera's viewport.</summary>
    public string Describe()
    {
        var screen = new StringBuilder($"[{SceneManager.GetActiveScene().name}]\n");
        foreach (TextMeshProUGUI text in Object.FindObjectsOfType<TextMeshProUGUI>())
        {
            screen.Append($"  {text.name}: {text.text}\n");
        }
        foreach (Image image in Object.FindObjectsOfType<Image>())
        {
            screen.Append(FormattableString.Invariant($"  image {image.name}: {image.sprite?.name ?? "-"} alpha {image.color.a:0.##} fill {image.fillAmount:0.##}\n"));
        }
        screen.Append("  buttons:");
        foreach (Button button in Object.FindObjectsOfType<Button>())
        {
            float scale = button.transform.localScale.x;
            screen.Append(scale == 1f ? $" {button.name}" : FormattableString.Invariant($" {button.name}(x{scale:0.##})"));
        }
        foreach (Camera camera in Object.FindObjectsOfType<Camera>())
        {
            Rect r = camera.rect;
            screen.Append(FormattableString.Invariant($"\n  camera: x {r.x:0.###} y {r.y:0.###} w {r.width:0.###} h {r.height:0.###}"));
        }
        return screen.ToString();
    }
}
