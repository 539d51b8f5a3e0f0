using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Each test plays a fresh run of the example's scenes, with its own PlayerPrefs file.</summary>
public abstract class GameTest : IDisposable
{
    protected const string Always = "Leave Save Load Delete Title";
    protected const string MainMenu = "Talk Game Skinship LiftUp1 LiftUp2 " + Always;
    private readonly string prefsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
    protected Host Host;

    protected GameTest()
    {
        PlayerPrefs.FilePath = prefsFile;
        Host = new Host();
    }

    public void Dispose() => File.Delete(prefsFile);

    protected static CharacterManager Character => Object.FindObjectsOfType<CharacterManager>()[0];
    protected static string Buttons => string.Join(" ", Object.FindObjectsOfType<Button>().Select(b => b.name));

    protected void Run(params string[] commands)
    {
        foreach (string command in commands) Host.Run(command);
    }

    /// <summary>Opens the room and loads a save holding these values.</summary>
    protected void LoadSave(params (string Key, int Value)[] save)
    {
        foreach ((string key, int value) in save) PlayerPrefs.SetInt(key, value);
        Run("click Start", "click Load");
    }

    /// <summary>The text of that name, or null when it is not shown.</summary>
    protected static string Text(string name) => Object.FindObjectsOfType<TextMeshProUGUI>().FirstOrDefault(t => t.name == name)?.text;

    /// <summary>The image of that name, or null when it is not shown.</summary>
    protected static Image Image(string name) => Object.FindObjectsOfType<Image>().FirstOrDefault(i => i.name == name);

    /// <summary>Runs frames for that long and counts the white flashes that appear.</summary>
    protected static int CountFlashes(float seconds)
    {
        int flashes = 0;
        bool shown = false;
        for (int frame = 0; frame < seconds / Host.FrameTime; frame++)
        {
            Engine.RunFrame(Host.FrameTime);
            if (Image("Flash") != null && !shown) flashes++;
            shown = Image("Flash") != null;
        }
        return flashes;
    }

    /// <summary>The overlay has faded to black, and a click then loads the title.</summary>
    protected void AssertBlackThenAClickLoadsTheTitle(string overlay)
    {
        Assert.Equal(1f, Image(overlay).color.a);
        Assert.StartsWith("[Title]", Host.Run("click"));
    }

    /// <summary>Love, then situation n, clicking through its pages back to the room.</summary>
    protected void PlaySituation(int n)
    {
        Run("click Love", "click Situation" + n);
        for (int page = 0; page < (n % 2 == 1 ? 3 : 2); page++) Run("wait 3", "click");
        Run("wait 2");
    }
}
