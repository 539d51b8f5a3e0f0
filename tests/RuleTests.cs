/*
 * Checks the rules the jobs rest on, mostly by loading a crafted save through LoadSave and
 * watching buttons, values and overlays. Some tests reach past the UI: they call CharacterManager
 * or TalkUIController handlers directly, or set private fields through reflection, to reach states
 * no button offers.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules the jobs rest on: soft caps, unlocks, running out of actions, the auto-return,
/// flashes, the trial end and loading without a save.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void GaugesStopAtTheStartingSoftCap()
    {
        LoadSave(("CM_Affection", 22), ("CM_Curiosity", 23));
        Run("click LiftUp1");
        // Without soft cap keys the caps start at 24, so a lift from 22 and 23 stops at 24 and 24.
        Assert.Equal((24, 24), (Character.Affection, Character.Curiosity));
    }

    [Theory]
    [InlineData(1, 49, 49)]
    [InlineData(2, 74, 74)]
    [InlineData(3, 99, 30)]
    [InlineData(4, 30, 99)]
    public void EachSituationRaisesItsSoftCaps(int situation, int affectionCap, int curiosityCap)
    {
        // Caps of 30 sit below every value a situation sets, and 70 affection opens situations 1
        // to 3 while 70 curiosity opens 4.
        LoadSave(("CM_Affection", 70), ("CM_Curiosity", 70), ("CM_AffectionSoftCap", 30), ("CM_CuriositySoftCap", 30));
        PlaySituation(situation);
        Run("click Save");
        // Odd situations raise affection's cap, and situation 3 takes it to 99; even ones raise
        // curiosity's cap, and situation 4 takes it to 99. Situations 1 and 2 raise both caps.
        Assert.Equal((affectionCap, curiosityCap), (PlayerPrefs.GetInt("CM_AffectionSoftCap", 0), PlayerPrefs.GetInt("CM_CuriositySoftCap", 0)));
    }

    [Fact]
    public void SituationFiveAndSixClearedLiftTheCapsToTheMaximum()
    {
        LoadSave(("CM_Affection", 99), ("CM_Curiosity", 99), ("CM_AffectionSoftCap", 99), ("CM_CuriositySoftCap", 99));
        Run("click LiftUp1", "wait 4", "click");
        // At caps of 99 a lift leaves both values at 99.
        Assert.Equal((99, 99), (Character.Affection, Character.Curiosity));

        // The handlers are called directly; once both have run, the next lift reaches 100 and
        // shows the max line, sprite and level.
        Character.OnSituation5Cleared();
        Character.OnSituation6Cleared();
        Run("click LiftUp2", "wait 1");
        Assert.Equal((100, 100), (Character.Affection, Character.Curiosity));
        Assert.Equal("liftUp2LvMax", Text("Dialogue"));
        Assert.Equal("liftUpSprite2LvMax", Image("Character").sprite.name);
        Assert.Equal("❤Lv.5", Text("AffectionLevel"));
    }

    [Theory]
    [InlineData(19, 0, MainMenu, Always)]
    [InlineData(20, 69, "Talk Game Skinship Love LiftUp1 LiftUp2 " + Always, "Situation1 " + Always)]
    [InlineData(45, 0, "Talk Game Skinship Love LiftUp1 LiftUp2 " + Always, "Situation1 Situation2 " + Always)]
    [InlineData(70, 0, "Talk Game Skinship Love LiftUp1 LiftUp2 " + Always, "Situation1 Situation2 Situation3 " + Always)]
    [InlineData(20, 70, "Talk Game Skinship Love LiftUp1 LiftUp2 " + Always, "Situation1 Situation4 " + Always)]
    public void LoveAndSituationsOpenAtTheirThresholds(int affection, int curiosity, string menu, string situations)
    {
        LoadSave(("CM_Affection", affection), ("CM_Curiosity", curiosity));
        Assert.Equal(menu, Buttons);
        if (affection < 20) return;
        Run("click Love");
        Assert.Equal(situations, Buttons);
    }

    [Fact]
    public void LockedSituationCostsNothing()
    {
        LoadSave(("CM_Affection", 20));
        Run("click Love");
        // Situation 2 needs 45 affection and has no button at 20, so its handler is called
        // directly; it must spend no action and start no blackout.
        Object.FindObjectsOfType<TalkUIController>()[0].OnSituationButton2Clicked();
        Run("wait 1");
        Assert.Equal("残り回数：5", Text("ActionCount"));
        Assert.Null(Image("SituationBlackout"));
        Assert.Equal("loveLv1", Text("Dialogue"));
    }

    [Fact]
    public void NoActionLeftKeepsTheCountAndLocksUntilALoad()
    {
        LoadSave(("CM_Affection", 0), ("DM_CurrentDay", 3), ("DM_ActionsRemaining", 0));
        // A save with no actions left loads with the menu locked.
        Assert.Equal(Always, Buttons);

        PlayerPrefs.SetInt("DM_ActionsRemaining", 1);
        Run("click Load");
        Assert.Equal(MainMenu, Buttons);
        Run("click LiftUp1", "wait 4", "click", "click LiftUp1", "wait 1");
        Assert.Equal("残り回数：0", Text("ActionCount"));
        // The first lift spends the last action and adds 3. The second is refused with the
        // no-action line and leaves the count at 0 and affection at 3.
        Assert.Equal(3, Character.Affection);
        Assert.Equal("noActionLv1", Text("Dialogue"));
        Assert.Equal(Always, Buttons);

        PlayerPrefs.SetInt("DM_ActionsRemaining", 2);
        Run("click Load");
        Assert.Equal(MainMenu, Buttons);
        Assert.Equal("残り回数：2", Text("ActionCount"));
        // Loading again takes the action count from the save and unlocks the menu, while day 3
        // stays.
        Assert.Equal("3日目", Text("Day"));
    }

    [Fact]
    public void AutoReturnWaitsForTheTypingToFinish()
    {
        Run("click Start", "click Talk", "click Topic1", "wait 3.1", "click");
        // 3.1 seconds after the choice the line is still typing, so a click does not return yet;
        // half a second later it does.
        Assert.Equal(Always, Buttons);
        Run("wait 0.5", "click");
        Assert.Equal(MainMenu, Buttons);
    }

    [Fact]
    public void FirstFlashSettingForAPageWinsAndANegativeCountIsNone()
    {
        LoadSave(("CM_Affection", 20));
        // The private setting list is replaced through reflection. Page 0 asks for -1 flashes,
        // which means none. Page 1 has no entry, and page 2 has two entries, of which the first,
        // with 1 flash, is the one that counts.
        typeof(CharacterManager).GetField("situation1FlashSettings", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Character, new[]
        {
            new SituationFlashSetting { lineIndex = 0, flashCount = -1 },
            new SituationFlashSetting { lineIndex = 2, flashCount = 1 },
            new SituationFlashSetting { lineIndex = 2, flashCount = 3 },
        });
        Run("click Love", "click Situation1");
        Assert.Equal(0, CountFlashes(3f));
        Run("click");
        Assert.Equal(0, CountFlashes(2f));
        Run("click");
        Assert.Equal(1, CountFlashes(2f));
    }

    [Fact]
    public void TrialEndsOnLeavingOnceElevenDaysHavePassedAndStopsCountingDays()
    {
        // With 10 elapsed days a Leave still reaches day 11 in the room. The next Leave leaves the
        // count at 11 and ends the trial.
        LoadSave(("CM_Affection", 0), ("CM_ElapsedDays", 10), ("DM_CurrentDay", 11));
        Run("click Leave", "wait 4");
        Assert.Equal(11, Character.ElapsedDays);
        Assert.Equal("startLv1", Text("Dialogue"));

        Run("click Leave", "wait 4");
        Assert.Equal(11, Character.ElapsedDays);
        Assert.Null(Text("Dialogue"));
        AssertBlackThenAClickLoadsTheTitle("DemoBlackout");
    }

    [Fact]
    public void TrialEndsAtTheStartOfARoomPastTheLastDay()
    {
        SceneManager.LoadScene("MainScene");
        // The scene is loaded without the title, and elapsedDays is set to 11 through reflection
        // before the wait, so the room's start alone must bring the blackout up fully.
        typeof(CharacterManager).GetField("elapsedDays", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Character, 11);
        Run("wait 3");
        Assert.Null(Text("Dialogue"));
        Assert.Equal(1f, Image("DemoBlackout").color.a);
    }

    [Fact]
    public void LoadWithoutASaveKeepsTheGameAsItIs()
    {
        Run("click Start", "click Talk", "click Topic1", "click Save", "wait 4", "click", "click Talk", "click Topic2", "click Delete", "click Load");
        // Topic1 and Topic2 each add 3, giving 6 and 6 with 3 of 5 actions left. The Load after
        // Delete finds no save and changes nothing, so Topic2's line stays up with only the fixed
        // buttons.
        Assert.Equal((6, 6), (Character.Affection, Character.Curiosity));
        Assert.Equal("残り回数：3", Text("ActionCount"));
        Assert.Equal(Always, Buttons);
    }
}
