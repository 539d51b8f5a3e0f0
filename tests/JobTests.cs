/*
 * Plays each job of the game end to end through typed commands: starting, the menus and their
 * choices, lifts, situations, running out of actions, days, the trial end, gauges, levels, saving,
 * the title fade, hover and the camera. Every test drives the shared Host with click, rclick,
 * hover, wait and screen commands. It then reads the shown state back through the GameTest helpers
 * (Text, Image, Buttons, Character) and PlayerPrefs. A test that needs a starting state writes
 * PlayerPrefs keys and loads them through LoadSave instead of playing up to it.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>One test a job of the game, played through the example's scenes with typed commands.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void TitleStartOpensTheRoomAndQuitEnds()
    {
        Assert.StartsWith("[MainScene]", Host.Run("click Start"));
        // A second Host starts a new run, so Quit is clicked on the title rather than in the room
        // that Start opened.
        Host = new Host();
        Run("click Quit");
        Assert.True(Host.Quit);
    }

    [Fact]
    public void RoomOpensOnDayOneWithTheMainMenu()
    {
        Run("click Start");
        Assert.Equal("startLv1", Text("Dialogue"));
        Assert.Equal("1日目", Text("Day"));
        Assert.Equal("残り回数：5", Text("ActionCount"));
        Assert.Equal("normalSprite", Image("Character").sprite.name);
        Assert.Equal(MainMenu, Buttons);
        // At the start of the room none of the overlays or the situation image are shown, so the
        // chain of ?? is null only when all five are absent.
        Assert.Null(Image("SituationBlackout") ?? Image("Flash") ?? Image("DemoBlackout") ?? Image("TitleBlackout") ?? Image("Situation1Image"));
        // The day fade is always present but fully transparent until a Leave.
        Assert.Equal(0f, Image("DayFade").color.a);
    }

    [Theory]
    [InlineData("Talk", "talkLv1", "Topic2", "topic2Lv1", 3, 3)]
    [InlineData("Game", "gameLv1", "Genre1", "genre1Lv1", 2, 5)]
    [InlineData("Skinship", "skinshipLv1", "Skin3", "skin3Lv1", 4, 2)]
    public void SubMenuChoiceSpendsAnActionAndAClickReturns(string menu, string menuLine, string choice, string line, int affection, int curiosity)
    {
        Run("click Start", "click " + menu, "wait 1");
        Assert.Equal(menuLine, Text("Dialogue"));
        // Trimming the trailing digit turns a choice such as Topic2 into Topic, which names the
        // three sibling buttons the submenu must show.
        string kind = choice.TrimEnd('1', '2', '3');
        Assert.Equal($"{kind}1 {kind}2 {kind}3 {Always}", Buttons);

        Run("click " + choice, "wait 1");
        Assert.Equal("残り回数：4", Text("ActionCount"));
        // From a fresh room one choice adds these amounts, so Topic2 gives 3 and 3, and Genre1
        // gives 2 and 5.
        Assert.Equal((affection, curiosity), (Character.Affection, Character.Curiosity));
        Assert.Equal(line, Text("Dialogue"));
        Assert.Equal(Always, Buttons);

        Run("wait 3", "click");
        Assert.Equal(MainMenu, Buttons);
        Assert.Equal("startLv1", Text("Dialogue"));
    }

    [Theory]
    [InlineData(1, 27, 28)]
    [InlineData(2, 27, 28)]
    public void LiftUpShowsTheLineAndSpriteOfTheNewLevel(int n, int affection, int curiosity)
    {
        // 24 is one below the level 2 threshold of 25, and caps of 49 let the lift pass it, so
        // either lift takes both values from 24 to 27 and 28.
        LoadSave(("CM_Affection", 24), ("CM_Curiosity", 24), ("CM_AffectionSoftCap", 49), ("CM_CuriositySoftCap", 49));
        Run("click LiftUp" + n, "wait 1");
        Assert.Equal("残り回数：4", Text("ActionCount"));
        Assert.Equal((affection, curiosity), (Character.Affection, Character.Curiosity));
        Assert.Equal($"liftUp{n}Lv2", Text("Dialogue"));
        Assert.Equal($"liftUpSprite{n}Lv2", Image("Character").sprite.name);
        Assert.Equal(Always, Buttons);

        Run("wait 3", "click");
        // Affection of 27 is past the Love threshold of 20, so Love joins the menu once the line
        // is clicked away.
        Assert.Equal("Talk Game Skinship Love LiftUp1 LiftUp2 " + Always, Buttons);
        Assert.Equal("normalSprite", Image("Character").sprite.name);
    }

    [Fact]
    public void RightClickLeavesASubMenuForFree()
    {
        Run("click Start", "click Game", "rclick");
        Assert.Equal(MainMenu, Buttons);
        Assert.Equal("残り回数：5", Text("ActionCount"));
        Assert.Equal("startLv1", Text("Dialogue"));
    }

    [Fact]
    public void LoveSituationPlaysItsPagesAndRaisesTheSoftCaps()
    {
        LoadSave(("CM_Affection", 20));
        Run("click Love", "wait 1");
        Assert.Equal("loveLv1", Text("Dialogue"));
        Assert.Equal("Situation1 " + Always, Buttons);

        Run("click Situation1");
        Assert.Equal("残り回数：4", Text("ActionCount"));
        // Right after the click the blackout has only begun to fade in.
        Assert.InRange(Image("SituationBlackout").color.a, 0.01f, 0.1f);
        Run("wait 3");
        Assert.Null(Text("Dialogue"));
        Assert.Equal("situation1Lines[0]", Text("Situation1Text"));
        Assert.Equal("situation1Sprites[0]", Image("Situation1Image").sprite.name);
        Run("click");
        // Page 1 of situation 1 is expected to flash twice within two seconds.
        Assert.Equal(2, CountFlashes(2f));
        Assert.Equal("situation1Lines[1]", Text("Situation1Text"));
        Assert.Equal("situation1Sprites[1]", Image("Situation1Image").sprite.name);
        Run("click", "wait 1.5");
        Assert.Equal("situation1Lines[2]", Text("Situation1Text"));
        Assert.Equal("situation1Sprites[2]", Image("Situation1Image").sprite.name);

        Run("click", "wait 2");
        Assert.Null(Image("Situation1Image"));
        Assert.Equal("startLv1", Text("Dialogue"));
        Assert.Equal("Talk Game Skinship Love LiftUp1 LiftUp2 " + Always, Buttons);
        Run("click Save");
        // Situation 1 raises both soft caps to 49, which is read back by saving and reading the
        // keys.
        Assert.Equal((49, 49), (PlayerPrefs.GetInt("CM_AffectionSoftCap", 0), PlayerPrefs.GetInt("CM_CuriositySoftCap", 0)));
    }

    [Fact]
    public void NoActionsLeftLocksTheMenuUntilTheNextDay()
    {
        Run("click Start");
        // Each round spends one action, waits out the typing and clicks back, so five rounds use
        // the whole day.
        for (int i = 0; i < 5; i++) Run("click LiftUp1", "wait 4", "click");
        Assert.Equal("残り回数：0", Text("ActionCount"));
        Assert.Equal(MainMenu, Buttons);

        Run("click Talk", "wait 1");
        Assert.Equal("noActionLv1", Text("Dialogue"));
        Assert.Equal(Always, Buttons);
        // With no actions left, clicking after the refusal line does not bring the menu back.
        Run("wait 5", "click");
        Assert.Equal(Always, Buttons);

        Run("click Leave", "wait 4");
        Assert.Equal(MainMenu, Buttons);
        Assert.Equal("残り回数：5", Text("ActionCount"));
    }

    [Fact]
    public void LeavingFadesIntoTheNextDay()
    {
        Run("click Start", "click Talk", "click Topic1", "click Leave", "wait 0.7");
        // About 0.7 seconds into the fade it is roughly half dark, and the day label has not
        // changed yet.
        Assert.InRange(Image("DayFade").color.a, 0.4f, 0.6f);
        Assert.Equal("1日目", Text("Day"));
        Run("wait 1");
        // By 1.7 seconds the fade is opaque, and the day turns over while the screen is covered:
        // the label reads day 2, ElapsedDays is 1 and the actions are back to 5.
        Assert.Equal(1f, Image("DayFade").color.a);
        Assert.Equal("2日目", Text("Day"));
        Assert.Equal(1, Character.ElapsedDays);
        Assert.Equal("残り回数：5", Text("ActionCount"));
        Assert.Equal("startLv1", Text("Dialogue"));
        Assert.Equal(MainMenu, Buttons);
        Run("wait 2");
        // Two seconds later the fade has cleared again.
        Assert.Equal(0f, Image("DayFade").color.a);
    }

    [Fact]
    public void TrialEndsOnceElevenDaysHavePassed()
    {
        // A save with 11 elapsed days ends the trial as soon as it loads: the dialogue goes and
        // the demo blackout fades in.
        LoadSave(("CM_Affection", 0), ("CM_ElapsedDays", 11));
        Run("wait 1");
        Assert.Null(Text("Dialogue"));
        Assert.InRange(Image("DemoBlackout").color.a, 0.2f, 0.6f);
        Run("wait 2");
        AssertBlackThenAClickLoadsTheTitle("DemoBlackout");
    }

    [Fact]
    public void GaugesEaseTowardTheirValues()
    {
        Run("click Start", "click Game", "click Genre1");
        float affectionFill = Image("AffectionGauge").fillAmount;
        float curiosityFill = Image("CuriosityGauge").fillAmount;
        // Right after the choice the gauges have only begun to move from empty.
        Assert.InRange(affectionFill, 0.001f, 0.01f);
        Assert.InRange(curiosityFill, 0.001f, 0.02f);
        Run("wait 3");
        // Fill is value / 100: Genre1 gives 2 and 5, so the gauges settle at 0.02 and 0.05.
        Assert.Equal(0.02f, Image("AffectionGauge").fillAmount, 0.0005f);
        Assert.Equal(0.05f, Image("CuriosityGauge").fillAmount, 0.0005f);
    }

    [Theory]
    [InlineData(24, 24, "startLv1", 1, 1)]
    [InlineData(25, 49, "startLv2", 2, 2)]
    [InlineData(74, 50, "startLv3", 3, 3)]
    [InlineData(75, 99, "startLv4", 4, 4)]
    [InlineData(100, 100, "startLvMax", 5, 5)]
    public void LevelLabelsAndStartLineFollowTheThresholds(int affection, int curiosity, string line, int affectionLevel, int curiosityLevel)
    {
        LoadSave(("CM_Affection", affection), ("CM_Curiosity", curiosity));
        Assert.Equal(line, Text("Dialogue"));
        Assert.Equal($"❤Lv.{affectionLevel}", Text("AffectionLevel"));
        Assert.Equal($"？Lv.{curiosityLevel}", Text("CuriosityLevel"));
    }

    [Fact]
    public void SaveLoadsInALaterRunAndDeleteRemovesIt()
    {
        Run("click Start", "click Leave", "wait 4", "click Skinship", "click Skin1", "click Save");
        Host = new Host();
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        Run("click Start", "click Load");
        // Skin1 adds 4 and 2 on day 2, so the new run loads those values with ElapsedDays 1 and
        // one of the five actions spent.
        Assert.Equal((4, 2, 1), (Character.Affection, Character.Curiosity, Character.ElapsedDays));
        Assert.Equal("2日目", Text("Day"));
        Assert.Equal("残り回数：4", Text("ActionCount"));

        Run("click Delete");
        // Delete removes both the character keys and the day keys.
        Assert.False(PlayerPrefs.HasKey("CM_Affection") || PlayerPrefs.HasKey("DM_CurrentDay"));
    }

    [Fact]
    public void TitleButtonFadesToBlackThenAClickLoadsTheTitle()
    {
        Run("click Start", "click Title");
        // The title blackout starts from nearly transparent and is opaque after 2.6 seconds.
        Assert.InRange(Image("TitleBlackout").color.a, 0f, 0.02f);
        Run("wait 2.6");
        AssertBlackThenAClickLoadsTheTitle("TitleBlackout");
    }

    [Fact]
    public void HoveredButtonGrowsAndReturnsOnLeavingOrBeingShownAgain()
    {
        Run("click Start");
        // Hovering Talk shows it scaled by 1.1 in the Host output, and a hover with no name puts
        // the scale back to 1.
        Assert.Contains(" Talk(x1.1) ", Host.Run("hover Talk"));
        Run("hover");
        Assert.Equal(1f, Object.FindObjectsOfType<UnityEngine.UI.Button>()[0].transform.localScale.x);
        // Hiding the menu behind a submenu and showing it again also restores the scale.
        Run("hover Talk", "click Talk", "rclick");
        Assert.Equal(MainMenu, Buttons);
        Assert.Equal(1f, Object.FindObjectsOfType<UnityEngine.UI.Button>()[0].transform.localScale.x);
    }

    [Fact]
    public void CameraLetterboxesOrPillarboxesToSixteenByNine()
    {
        // 1440x1080 is 4:3, so a 16:9 picture is 1440 × 9/16 = 810 high, which is 0.75 of the
        // height with 0.125 bars above and below.
        Assert.EndsWith("camera: x 0 y 0.125 w 1 h 0.75", Host.Run("screen 1440 1080"));
        // 2560x1080 is wider than 16:9, so the picture is 1080 × 16/9 = 1920 wide, which is 0.75
        // of the width with 0.125 bars at each side.
        Assert.EndsWith("camera: x 0.125 y 0 w 0.75 h 1", Host.Run("screen 2560 1080"));
    }
}
