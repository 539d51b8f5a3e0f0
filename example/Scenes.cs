// The two scenes of the game, built in code the way their scene files would hold them: the same
// objects, components, serialized values and button listeners. Dialogue strings hold their own field
// names and every Sprite is a blank placeholder named after its field.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// This only registers the builders, and SceneManager.LoadScene logs an error and loads nothing
    /// for a name not added here. So it must run after Engine.Reset, which empties the table, and
    /// before the first load.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("Title", BuildTitle);
        Engine.AddScene("MainScene", BuildMainScene);
    }

    /// <summary>
    /// Each button gets one listener, a method of the TitleController made just before it.
    /// </summary>
    private static void BuildTitle()
    {
        AddCamera();
        var title = new GameObject("TitleController").AddComponent<TitleController>();
        AddButton("Start", title.StartGame);
        AddButton("Quit", title.QuitGame);
    }

    /// <summary>
    /// Objects are made in the order listed, and the frame loop and Describe walk them in that
    /// order, so CharacterManager's Start and Update run before those of the scripts made after it.
    /// AddComponent has already sent Awake and OnEnable to each active script, so those run before
    /// the Set calls below fill its fields.
    /// </summary>
    private static void BuildMainScene()
    {
        AddCamera();
        var character = new GameObject("CharacterManager").AddComponent<CharacterManager>();
        var talk = new GameObject("TalkUIController").AddComponent<TalkUIController>();
        var day = new GameObject("DayManager").AddComponent<DayManager>();
        var status = new GameObject("StatusLevelUI").AddComponent<StatusLevelUI>();
        var returnToTitle = new GameObject("ReturnToTitleController").AddComponent<ReturnToTitleController>();

        var normalUi = new GameObject("NormalUI");
        Set(character, "normalUiRoot", normalUi);
        Set(character, "dialogueText", AddText("Dialogue", normalUi));
        Set(character, "characterImage", AddImage("Character", normalUi, Color.white));
        // Odd situations get three pages and even ones two. For example, situation1 and situation3
        // hold 3 lines and 3 sprites, while situation2 and situation4 hold 2. The single flash
        // setting at line index 1 fits both sizes.
        for (int n = 1; n <= 4; n++)
        {
            var root = new GameObject("Situation" + n);
            Set(character, $"situation{n}Root", root);
            Set(character, $"situation{n}Image", AddImage($"Situation{n}Image", root, Color.white));
            Set(character, $"situation{n}Text", AddText($"Situation{n}Text", root));
            int pages = n % 2 == 1 ? 3 : 2;
            var lines = new string[pages];
            var sprites = new Sprite[pages];
            for (int page = 0; page < pages; page++)
            {
                lines[page] = $"situation{n}Lines[{page}]";
                sprites[page] = new Sprite { name = $"situation{n}Sprites[{page}]" };
            }
            Set(character, $"situation{n}Lines", lines);
            Set(character, $"situation{n}Sprites", sprites);
            Set(character, $"situation{n}FlashSettings", new[] { new SituationFlashSetting { lineIndex = 1, flashCount = 2 } });
        }
        // This runs after the loop, over CharacterManager's non-public instance fields. Only
        // fields typed exactly string and marked TextArea, or typed Sprite, are filled, so the
        // string[] and Sprite[] arrays set above keep their values.
        foreach (FieldInfo field in typeof(CharacterManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            if (field.FieldType == typeof(string) && field.IsDefined(typeof(TextAreaAttribute))) field.SetValue(character, field.Name);
            if (field.FieldType == typeof(Sprite)) field.SetValue(character, new Sprite { name = field.Name });
        }

        var affectionGauge = AddImage("AffectionGauge", null, Color.white).gameObject.AddComponent<AffectionGauge>();
        Set(affectionGauge, "characterManager", character);
        var curiosityGauge = AddImage("CuriosityGauge", null, Color.white).gameObject.AddComponent<CuriosityGauge>();
        Set(curiosityGauge, "characterManager", character);
        Set(status, "characterManager", character);
        Set(status, "affectionLevelText", AddText("AffectionLevel", null));
        Set(status, "curiosityLevelText", AddText("CuriosityLevel", null));
        Set(day, "dayText", AddText("Day", null));
        Set(day, "actionCountText", AddText("ActionCount", null));
        Set(day, "characterManager", character);
        Set(day, "talkUIController", talk);
        Set(talk, "characterManager", character);
        Set(talk, "dayManager", day);
        Set(character, "talkUIController", talk);

        string[] talkButtons =
        {
            "Talk", "Game", "Skinship", "Love", "LiftUp1", "LiftUp2", "Topic1", "Topic2", "Topic3",
            "Genre1", "Genre2", "Genre3", "Skin1", "Skin2", "Skin3", "Situation1", "Situation2", "Situation3", "Situation4",
        };
        foreach (string button in talkButtons)
        {
            // TrimEnd drops trailing digits 1 to 4, and the rest of the name is the number.
            // LiftUp2 gives handler OnLiftUpButton2Clicked and field liftUpButton2, and Talk gives
            // OnTalkButtonClicked and talkButton. A name with no such method makes CreateDelegate
            // throw, and one with no such field makes Set throw.
            string kind = button.TrimEnd('1', '2', '3', '4');
            string number = button.Substring(kind.Length);
            var handler = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), talk, $"On{kind}Button{number}Clicked");
            Set(talk, char.ToLowerInvariant(kind[0]) + kind.Substring(1) + "Button" + number, AddButton(button, handler));
        }
        // A button's listeners run in the order given. Leave and Load call the DayManager before
        // the CharacterManager, while Save and Delete call the CharacterManager first.
        AddButton("Leave", day.OnLeaveRoomButtonPressed, character.OnLeaveRoomButtonPressed);
        AddButton("Save", character.SaveGame, day.SaveDayData);
        AddButton("Load", day.LoadDayData, character.LoadGame);
        AddButton("Delete", character.DeleteSaveData, day.DeleteDayData);
        AddButton("Title", returnToTitle.OnTitleButtonPressed);

        // Overlays, drawn over everything else: black ones start clear, the flash white.
        var clear = new Color(0f, 0f, 0f, 0f);
        Set(character, "blackoutImage", AddImage("SituationBlackout", null, clear));
        Set(character, "flashImage", AddImage("Flash", null, Color.white));
        Set(character, "demoBlackoutImage", AddImage("DemoBlackout", null, clear));
        Set(day, "fadeImage", AddImage("DayFade", null, clear));
        var titleBlackout = AddImage("TitleBlackout", null, clear);
        // This object is deactivated after its Image has already had Awake. FindObjectsOfType
        // skips inactive objects unless asked for them, so Describe leaves it out until it is
        // activated again.
        titleBlackout.gameObject.SetActive(false);
        Set(returnToTitle, "blackoutImage", titleBlackout);
    }

    private static void AddCamera()
    {
        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<FixedAspectCamera>();
    }

    /// <summary>
    /// Every button, with or without listeners, also gets a ButtonHoverScale on its object. The
    /// GameObject is returned so that callers can store it in a field.
    /// </summary>
    private static GameObject AddButton(string name, params UnityAction[] listeners)
    {
        var go = new GameObject(name);
        var button = go.AddComponent<Button>();
        foreach (UnityAction listener in listeners) button.onClick.AddListener(listener);
        go.AddComponent<ButtonHoverScale>();
        return go;
    }

    /// <summary>
    /// A null parent leaves the image at the top level. Under a parent, it is active in the
    /// hierarchy only while that parent is.
    /// </summary>
    private static Image AddImage(string name, GameObject parent, Color color)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        var image = go.AddComponent<Image>();
        image.color = color;
        return image;
    }

    private static TextMeshProUGUI AddText(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        return go.AddComponent<TextMeshProUGUI>();
    }

    /// <summary>Sets a serialized field, as the scene loader does.</summary>
    private static void Set(object component, string field, object value)
    {
        // Only a non-public instance field matches, so a public field or a misspelled name throws
        // MissingFieldException here and stops the scene build at the first mismatch.
        FieldInfo info = component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)
            ?? throw new MissingFieldException(component.GetType().Name, field);
        info.SetValue(component, value);
    }
}
