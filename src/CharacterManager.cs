/*
 * Runs a character-raising screen in Unity. It holds two clamped stats, affection and curiosity,
 * maps affection to one of five levels, and shows a level-specific line for each button the UI
 * calls. Button handlers change the stats first, recompute the level, then start a typewriter that
 * writes the chosen line into the dialogue text. Four love situations play as coroutines: each
 * fades to black, swaps the normal UI for a situation layer, pages through lines with sprites and
 * white flashes on mouse clicks, then raises the soft caps that limit further growth. In demo
 * builds, reaching a set day count fades to black and loads the title scene, and a flag set at
 * that point makes the button handlers return early; progress is stored in PlayerPrefs under five
 * keys.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// A MonoBehaviour whose Inspector fields supply all thresholds, lines, sprites, UI references and
/// timings. The state that changes while running is affection, curiosity, the two soft caps,
/// elapsedDays, CurrentLevel, the typing and situation flags, and the demo-ending flag.
/// </summary>
public class CharacterManager : MonoBehaviour
{
    // 好感度：0〜maxValue
    [Range(0, 100)]
    [Header("好感度パラメータ")]
    [SerializeField] int affection;
    /// <summary>
    /// Hard ceiling for affection. ChangeAffection clamps to the smaller of this and
    /// affectionSoftCap, so with the default values this ceiling takes effect only after
    /// OnSituation5Cleared lifts the soft cap up to it.
    /// </summary>
    [SerializeField] private int affectionMax = 100;   // 好感度のシステム上限
    /// <summary>
    /// Lower bound used by ChangeAffection; negative deltas stop here, e.g. 2 + (-5) clamps to 0.
    /// </summary>
    [SerializeField] private int affectionMin = 0;

    /// <summary>
    /// UpdateAffectionLevel tests these from the top down and takes the first one met, so they are
    /// expected in ascending order. Example: affection 50 fails 100 and 75 and passes 50, giving
    /// Level3.
    /// </summary>
    [Header("好感度レベルしきい値")]
    [SerializeField] private int level2Threshold = 25; // 0〜24 → Level1, 25〜49 → Level2
    [SerializeField] private int level3Threshold = 50; // 25〜49 → Lv2, 50〜74 → Lv3
    [SerializeField] private int level4Threshold = 75; // 50〜74 → Lv3, 75〜99 → Lv4
    /// <summary>
    /// Equals affectionMax by default, so the Max level needs affection 100. Of the clear methods,
    /// the soft caps allow that only after OnSituation5Cleared, since the other affection clears
    /// stop at 99.
    /// </summary>
    [SerializeField] private int maxThreshold = 100;  // 100 → LvMax

    // 好奇心：0〜maxValue
    [Range(0, 100)]
    [Header("好奇心パラメータ")]
    [SerializeField] int curiosity;
    /// <summary>
    /// Hard ceiling for curiosity. ChangeCuriosity uses the smaller of this and curiositySoftCap,
    /// and among the clear methods only OnSituation6Cleared raises that soft cap past 99.
    /// </summary>
    [SerializeField] private int curiosityMax = 100;
    [SerializeField] private int curiosityMin = 0;

    // ゲージ増加の現在の上限（ソフトキャップ）
    [Header("ゲージ現在上限（ソフトキャップ）")]
    [SerializeField] private int affectionSoftCap = 24; // 最初は25%側から
    /// <summary>
    /// Curiosity's current ceiling, raised by situations 1, 2, 4 and 6 in the steps 49, 74, 99 and
    /// curiosityMax; situation 3 leaves it alone. It is saved and loaded with the other progress
    /// values.
    /// </summary>
    [SerializeField] private int curiositySoftCap = 24;

    /// <summary>
    /// The count is advanced by AddDay, compared with demoEndDay by TryStartDemoEnd, and stored by
    /// SaveGame.
    /// </summary>
    [Header("経過日数")]
    [SerializeField] private int elapsedDays;

    [Header("通常UI")]
    [SerializeField] private GameObject normalUiRoot; // キャラ名〜ドット絵までのルート
    /// <summary>
    /// Target of the normal dialogue. SetDialogue does nothing when it is unassigned, and the
    /// situation and demo-end coroutines clear it directly.
    /// </summary>
    [SerializeField] private TextMeshProUGUI dialogueText;
    /// <summary>
    /// Standing picture. Start and ResetToStartDialogue put normalSprite back, and the LiftUp
    /// buttons swap it through ChangeCharacterSprite.
    /// </summary>
    [SerializeField] private Image characterImage;
    [SerializeField] private Sprite normalSprite;

    /// <summary>
    /// Each dialogue group below has five entries, one per AffectionLevel, and a matching getter
    /// picks one by CurrentLevel. A null entry shows as an empty box, because SetDialogue
    /// substitutes an empty string.
    /// </summary>
    [Header("開始時セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string startLv1;
    [TextArea]
    [SerializeField] private string startLv2;
    [TextArea]
    [SerializeField] private string startLv3;
    [TextArea]
    [SerializeField] private string startLv4;
    [TextArea]
    [SerializeField] private string startLvMax;

    // 現在の好感度レベル
    public AffectionLevel CurrentLevel { get; private set; }
    /// <summary>
    /// Alias of CurrentLevel with the same value; both are recomputed only by UpdateAffectionLevel.
    /// </summary>
    public AffectionLevel CurrentAffectionLevel => CurrentLevel;
    /// <summary>
    /// Uses the same fixed affection threshold of 20 as IsSituation1Unlocked, not one of the level
    /// thresholds.
    /// </summary>
    public bool IsLoveUnlocked => affection >= 20;


    // タイプライター管理用
    private Coroutine typewriterCoroutine;
    /// <summary>
    /// True while TypewriterRoutine is writing a line. WaitUntilTypingFinished polls it, and the
    /// instant path, the situation coroutines and the demo ending force it back to false.
    /// </summary>
    private bool isTyping;

    /// <summary>
    /// Seconds between characters of the normal dialogue; zero or below makes SetDialogue write the
    /// whole line at once.
    /// </summary>
    [Header("タイプライター設定（通常ダイアログ）")]
    [SerializeField] private float typewriterCharInterval = 0.03f;

    /// <summary>
    /// These lines are shown by OnNoActionRemaining, which changes no stats.
    /// </summary>
    [Header("行動回数ゼロ時セリフ（好感度レベル別）")]
    [TextArea]
    [SerializeField] private string noActionLv1;
    [TextArea]
    [SerializeField] private string noActionLv2;
    [TextArea]
    [SerializeField] private string noActionLv3;
    [TextArea]
    [SerializeField] private string noActionLv4;
    [TextArea]
    [SerializeField] private string noActionLvMax;

    [Header("ラブボタン後セリフ（好感度レベル別）")]
    [TextArea]
    [SerializeField] private string loveLv1;
    [TextArea]
    [SerializeField] private string loveLv2;
    [TextArea]
    [SerializeField] private string loveLv3;
    [TextArea]
    [SerializeField] private string loveLv4;
    [TextArea]
    [SerializeField] private string loveLvMax;

    [Header("トークボタン後セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string talkLv1;
    [TextArea]
    [SerializeField] private string talkLv2;
    [TextArea]
    [SerializeField] private string talkLv3;
    [TextArea]
    [SerializeField] private string talkLv4;
    [TextArea]
    [SerializeField] private string talkLvMax;

    [Header("トピック1セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string topic1Lv1;
    [TextArea]
    [SerializeField] private string topic1Lv2;
    [TextArea]
    [SerializeField] private string topic1Lv3;
    [TextArea]
    [SerializeField] private string topic1Lv4;
    [TextArea]
    [SerializeField] private string topic1LvMax;

    [Header("トピック2セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string topic2Lv1;
    [TextArea]
    [SerializeField] private string topic2Lv2;
    [TextArea]
    [SerializeField] private string topic2Lv3;
    [TextArea]
    [SerializeField] private string topic2Lv4;
    [TextArea]
    [SerializeField] private string topic2LvMax;

    [Header("トピック3セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string topic3Lv1;
    [TextArea]
    [SerializeField] private string topic3Lv2;
    [TextArea]
    [SerializeField] private string topic3Lv3;
    [TextArea]
    [SerializeField] private string topic3Lv4;
    [TextArea]
    [SerializeField] private string topic3LvMax;

    [Header("ゲームボタン後セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string gameLv1;
    [TextArea]
    [SerializeField] private string gameLv2;
    [TextArea]
    [SerializeField] private string gameLv3;
    [TextArea]
    [SerializeField] private string gameLv4;
    [TextArea]
    [SerializeField] private string gameLvMax;

    [Header("ジャンル1セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string genre1Lv1;
    [TextArea]
    [SerializeField] private string genre1Lv2;
    [TextArea]
    [SerializeField] private string genre1Lv3;
    [TextArea]
    [SerializeField] private string genre1Lv4;
    [TextArea]
    [SerializeField] private string genre1LvMax;

    [Header("ジャンル2セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string genre2Lv1;
    [TextArea]
    [SerializeField] private string genre2Lv2;
    [TextArea]
    [SerializeField] private string genre2Lv3;
    [TextArea]
    [SerializeField] private string genre2Lv4;
    [TextArea]
    [SerializeField] private string genre2LvMax;

    [Header("ジャンル3セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string genre3Lv1;
    [TextArea]
    [SerializeField] private string genre3Lv2;
    [TextArea]
    [SerializeField] private string genre3Lv3;
    [TextArea]
    [SerializeField] private string genre3Lv4;
    [TextArea]
    [SerializeField] private string genre3LvMax;

    [Header("スキンシップボタン後セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string skinshipLv1;
    [TextArea]
    [SerializeField] private string skinshipLv2;
    [TextArea]
    [SerializeField] private string skinshipLv3;
    [TextArea]
    [SerializeField] private string skinshipLv4;
    [TextArea]
    [SerializeField] private string skinshipLvMax;

    [Header("スキン1セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string skin1Lv1;
    [TextArea]
    [SerializeField] private string skin1Lv2;
    [TextArea]
    [SerializeField] private string skin1Lv3;
    [TextArea]
    [SerializeField] private string skin1Lv4;
    [TextArea]
    [SerializeField] private string skin1LvMax;

    [Header("スキン2セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string skin2Lv1;
    [TextArea]
    [SerializeField] private string skin2Lv2;
    [TextArea]
    [SerializeField] private string skin2Lv3;
    [TextArea]
    [SerializeField] private string skin2Lv4;
    [TextArea]
    [SerializeField] private string skin2LvMax;

    [Header("スキン3セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string skin3Lv1;
    [TextArea]
    [SerializeField] private string skin3Lv2;
    [TextArea]
    [SerializeField] private string skin3Lv3;
    [TextArea]
    [SerializeField] private string skin3Lv4;
    [TextArea]
    [SerializeField] private string skin3LvMax;

    [Header("LiftUp①セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string liftUp1Lv1;
    [TextArea]
    [SerializeField] private string liftUp1Lv2;
    [TextArea]
    [SerializeField] private string liftUp1Lv3;
    [TextArea]
    [SerializeField] private string liftUp1Lv4;
    [TextArea]
    [SerializeField] private string liftUp1LvMax;

    [Header("LiftUp②セリフ（レベル別）")]
    [TextArea]
    [SerializeField] private string liftUp2Lv1;
    [TextArea]
    [SerializeField] private string liftUp2Lv2;
    [TextArea]
    [SerializeField] private string liftUp2Lv3;
    [TextArea]
    [SerializeField] private string liftUp2Lv4;
    [TextArea]
    [SerializeField] private string liftUp2LvMax;

    // 各ボタンの好感度変化量
    [Header("各ボタンの好感度変化量")]
    [SerializeField] private int topic1AffectionDelta = 3;
    /// <summary>
    /// The per-button deltas are applied before the line is chosen and are clamped to the current
    /// soft cap, so a large value cannot pass a cap. At cap 24, affection 23 plus 3 ends at 24.
    /// </summary>
    [SerializeField] private int topic2AffectionDelta = 3;
    [SerializeField] private int topic3AffectionDelta = 3;

    /// <summary>
    /// Genre buttons default to 2 affection and 5 curiosity, so they grow curiosity faster than
    /// affection.
    /// </summary>
    [SerializeField] private int genre1AffectionDelta = 2;
    [SerializeField] private int genre2AffectionDelta = 2;
    [SerializeField] private int genre3AffectionDelta = 2;

    [SerializeField] private int skin1AffectionDelta = 4;
    [SerializeField] private int skin2AffectionDelta = 4;
    [SerializeField] private int skin3AffectionDelta = 4;

    [SerializeField] private int liftUp1AffectionDelta = 3;
    [SerializeField] private int liftUp2AffectionDelta = 3;

    // 各ボタンの好奇心変化量（0だと増えない）

    [Header("各ボタンの好奇心変化量")]
    [SerializeField] private int topic1CuriosityDelta = 3;
    /// <summary>
    /// Curiosity deltas go through the same clamp in ChangeCuriosity. Curiosity does not affect
    /// CurrentLevel; here it only feeds IsSituation4Unlocked and IsSituation6Unlocked.
    /// </summary>
    [SerializeField] private int topic2CuriosityDelta = 3;
    [SerializeField] private int topic3CuriosityDelta = 3;

    [SerializeField] private int genre1CuriosityDelta = 5;
    [SerializeField] private int genre2CuriosityDelta = 5;
    [SerializeField] private int genre3CuriosityDelta = 5;

    [SerializeField] private int skin1CuriosityDelta = 2;
    [SerializeField] private int skin2CuriosityDelta = 2;
    [SerializeField] private int skin3CuriosityDelta = 2;

    [SerializeField] private int liftUp1CuriosityDelta = 4;
    [SerializeField] private int liftUp2CuriosityDelta = 4;

    /// <summary>
    /// GetLiftUp1Sprite and GetLiftUp2Sprite choose from these by level. A null slot leaves the
    /// current standing picture in place, because ChangeCharacterSprite ignores null.
    /// </summary>
    [Header("LiftUp①画像（レベル別）")]
    [SerializeField] private Sprite liftUpSprite1Lv1;
    [SerializeField] private Sprite liftUpSprite1Lv2;
    [SerializeField] private Sprite liftUpSprite1Lv3;
    [SerializeField] private Sprite liftUpSprite1Lv4;
    [SerializeField] private Sprite liftUpSprite1LvMax;

    [Header("LiftUp②画像（レベル別）")]
    [SerializeField] private Sprite liftUpSprite2Lv1;
    [SerializeField] private Sprite liftUpSprite2Lv2;
    [SerializeField] private Sprite liftUpSprite2Lv3;
    [SerializeField] private Sprite liftUpSprite2Lv4;
    [SerializeField] private Sprite liftUpSprite2LvMax;

    /// <summary>
    /// Applied once when a situation button passes its checks, before the sequence plays. A zero
    /// value skips the call entirely, so it neither clamps the stat nor recomputes the level.
    /// </summary>
    [Header("ラブシチュ選択時の好感度変化量")]
    [SerializeField] private int loveSituation1AffectionDelta = 0;
    [SerializeField] private int loveSituation2AffectionDelta = 0;
    [SerializeField] private int loveSituation3AffectionDelta = 0;
    [SerializeField] private int loveSituation4AffectionDelta = 0;

    // ラブシチュ選択時の好奇心変化量
    [Header("ラブシチュ選択時の好奇心変化量")]
    [SerializeField] private int loveSituation1CuriosityDelta = 10;
    /// <summary>
    /// Situation 1 adds 10 curiosity by default, still clamped by curiositySoftCap: at the starting
    /// cap of 24, curiosity 20 becomes 24.
    /// </summary>
    [SerializeField] private int loveSituation2CuriosityDelta = 0;
    [SerializeField] private int loveSituation3CuriosityDelta = 0;
    [SerializeField] private int loveSituation4CuriosityDelta = 0;


    /// <summary>
    /// Each situation has its own root, image and text. Start hides the roots, and the matching
    /// coroutine shows its root only while that situation plays.
    /// </summary>
    [Header("シチュエーション1用 UI")]
    [SerializeField] private GameObject situation1Root;
    [SerializeField] private Image situation1Image;
    [SerializeField] private TextMeshProUGUI situation1Text;

    // セリフ列（その場所ラインに、思いついたセリフを紐づければOKです）
    [Header("シチュエーション1：セリフとイラスト差分")]
    [TextArea]
    [SerializeField] private string[] situation1Lines;

    // イラスト差分（セリフ切替に合わせて、表示する画像を即変更します）
    [SerializeField] private Sprite[] situation1Sprites;

    // タイプライター速度
    [SerializeField] private float situation1CharInterval = 0.03f;
    /// <summary>
    /// Pause after a page has finished typing and flashing, before the coroutine starts watching
    /// for a click.
    /// </summary>
    [SerializeField] private float situation1ClickDelay = 0.3f;
    // 再生中フラグ
    private bool isPlayingSituation1 = false;
    /// <summary>
    /// Holds the running situation 1 coroutine; it is set when the sequence starts and reset to
    /// null when it finishes.
    /// </summary>
    private Coroutine situation1Coroutine;

    [Header("シチュエーション2用 UI")]
    [SerializeField] private GameObject situation2Root;
    [SerializeField] private Image situation2Image;
    [SerializeField] private TextMeshProUGUI situation2Text;

    [Header("シチュエーション2：セリフとイラスト差分")]
    [TextArea]
    [SerializeField] private string[] situation2Lines;

    /// <summary>
    /// Page N uses situation2Sprites[N], held at the last entry when there are more lines than
    /// sprites.
    /// </summary>
    [SerializeField] private Sprite[] situation2Sprites;

    [SerializeField] private float situation2CharInterval = 0.03f;
    [SerializeField] private float situation2ClickDelay = 0.3f;

    private bool isPlayingSituation2 = false;
    private Coroutine situation2Coroutine;

    [Header("シチュエーション3用 UI")]
    [SerializeField] private GameObject situation3Root;
    [SerializeField] private Image situation3Image;
    [SerializeField] private TextMeshProUGUI situation3Text;

    [Header("シチュエーション3：セリフとイラスト差分")]
    [TextArea]
    [SerializeField] private string[] situation3Lines;
    [SerializeField] private Sprite[] situation3Sprites;

    [SerializeField] private float situation3CharInterval = 0.03f;
    [SerializeField] private float situation3ClickDelay = 0.3f;

    private bool isPlayingSituation3 = false;
    private Coroutine situation3Coroutine;

    [Header("シチュエーション4用 UI")]
    [SerializeField] private GameObject situation4Root;
    [SerializeField] private Image situation4Image;
    [SerializeField] private TextMeshProUGUI situation4Text;

    [Header("シチュエーション4：セリフとイラスト差分")]
    [TextArea]
    [SerializeField] private string[] situation4Lines;
    [SerializeField] private Sprite[] situation4Sprites;

    [SerializeField] private float situation4CharInterval = 0.03f;
    [SerializeField] private float situation4ClickDelay = 0.3f;

    private bool isPlayingSituation4 = false;
    private Coroutine situation4Coroutine;

    // ブラックアウト＆フラッシュ用のホワイトアウト
    [Header("シチュ共通ブラックアウト")]
    [SerializeField] private Image blackoutImage;

    /// <summary>
    /// White overlay shared by all situations. FlashWhite shows it at full alpha, fades it out and
    /// hides it again.
    /// </summary>
    [Header("シチュ共通ホワイトフラッシュ")]
    [SerializeField] private Image flashImage;

    // フラッシュ設定
    [Header("シチュ1：フラッシュ設定")]
    [SerializeField] private SituationFlashSetting[] situation1FlashSettings;

    /// <summary>
    /// Each entry pairs a page index with a flash count; GetFlashCount uses the first entry whose
    /// lineIndex matches.
    /// </summary>
    [Header("シチュ2：フラッシュ設定")]
    [SerializeField] private SituationFlashSetting[] situation2FlashSettings;

    [Header("シチュ3：フラッシュ設定")]
    [SerializeField] private SituationFlashSetting[] situation3FlashSettings;

    [Header("シチュ4：フラッシュ設定")]
    [SerializeField] private SituationFlashSetting[] situation4FlashSettings;

    // フラッシュに使う秒数
    [SerializeField] private float blackoutFadeDuration = 0.8f;
    /// <summary>
    /// One flash holds full white for flashHoldDuration, then fades over this time, and
    /// flashBetweenInterval separates consecutive flashes on one page. With the defaults, three
    /// flashes take about 3 × (0.05 + 0.2) + 2 × 0.05 = 0.85 seconds.
    /// </summary>
    [SerializeField] private float flashFadeOutDuration = 0.2f;
    [SerializeField] private float flashHoldDuration = 0.05f;
    [SerializeField] private float flashBetweenInterval = 0.05f;

    /// <summary>
    /// Optional. After a situation it receives ShowMainButtons, and after LoadGame it is refreshed
    /// from this object's status.
    /// </summary>
    [Header("UI制御")]
    [SerializeField] private TalkUIController talkUIController;


    // ===== 体験版終了（Day制限） =====
    [Header("体験版終了（Day制限）")]
    [SerializeField] private bool isDemoBuild = true; // 体験版用フラグ
    /// <summary>
    /// Compared with elapsedDays using &gt;=, so any count at or beyond this value starts the
    /// ending at the next check.
    /// </summary>
    [SerializeField] private int demoEndDay = 11; // ※Dayが「通過した後」に終了。例：DayUIが11を表示中に通過→11へ加算→11到達で終了
    /// <summary>
    /// Scene loaded by name after the final click of the demo ending.
    /// </summary>
    [SerializeField] private string titleSceneName = "Title"; // タイトルシーン名（必要なら変更）
    [SerializeField] private float demoBlackoutFadeDuration = 2.5f; // ゆっくりブラックアウト（秒）
    /// <summary>
    /// Kept apart from blackoutImage; when it is unassigned, TryStartDemoEnd never starts the
    /// ending.
    /// </summary>
    [SerializeField] private Image demoBlackoutImage; // Inspectorで割り当て（ブラックアウト専用Image推奨）

    /// <summary>
    /// DemoEndCoroutine sets this, and nothing in this class clears it. While it is true, every
    /// button handler, SetDialogue, ResetToStartDialogue and AddDay return early, and the situation
    /// loops stop at their next page.
    /// </summary>
    private bool isDemoEnding = false;
    /// <summary>
    /// Holds the demo-end coroutine once it has been started.
    /// </summary>
    private Coroutine demoEndCoroutine;

    /// <summary>
    /// PlayerPrefs keys for the five saved values. Changing a key string leaves existing saves
    /// under the old key, which LoadGame would then not find.
    /// </summary>
    private const string KEY_AFFECTION = "CM_Affection";
    private const string KEY_CURIOSITY = "CM_Curiosity";
    private const string KEY_AFFECTION_SOFTCAP = "CM_AffectionSoftCap";
    private const string KEY_CURIOSITY_SOFTCAP = "CM_CuriositySoftCap";
    private const string KEY_ELAPSED_DAYS = "CM_ElapsedDays";


    /// <summary>
    /// Read-only views of the stats for other components; LoadGame hands this object to
    /// TalkUIController.
    /// </summary>
    public int Affection => affection;

    public int Curiosity => curiosity;

    public int ElapsedDays => elapsedDays;

    // ★ タイプライターが動いている間プロパティが終わるまで待つやつ
    public System.Collections.IEnumerator WaitUntilTypingFinished()
    {
        // Yields one frame at a time until isTyping is false, so a caller can yield on this to run
        // after the current line finishes. It returns at once when nothing is typing.
        while (isTyping)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Sets up the first screen: normal sprite, level from the serialized affection, all situation
    /// layers hidden, all overlays transparent and inactive, then the start line. The level must be
    /// computed before ResetToStartDialogue picks its line by CurrentLevel.
    /// </summary>
    private void Start()
    {
        if (characterImage != null && normalSprite != null)
        {
            characterImage.sprite = normalSprite;
        }

        // 起動時にレベルとセリフを更新
        UpdateAffectionLevel();


        // Situation layers start hidden; each PlaySituation coroutine turns its own root on.
        if (situation1Root != null)
        {
            situation1Root.SetActive(false);
        }
        if (situation2Root != null)
        {
            situation2Root.SetActive(false);
        }
        if (situation3Root != null)
        {
            situation3Root.SetActive(false);
        }
        if (situation4Root != null)
        {
            situation4Root.SetActive(false);
        }

        if (blackoutImage != null)
        {
            // Color is a struct, so the alpha is changed on a copy and assigned back. The overlay
            // starts fully transparent and inactive, so FadeBlackout can fade it in from 0.
            var c = blackoutImage.color;
            c.a = 0f;
            blackoutImage.color = c;
            blackoutImage.gameObject.SetActive(false);
        }

        if (flashImage != null)
        {
            var c = flashImage.color;
            c.a = 0f;
            flashImage.color = c;
            flashImage.gameObject.SetActive(false);
        }

        // 体験版終了用のブラックアウト（最初は非表示＆透明）
        if (demoBlackoutImage != null)
        {
            // The demo overlay starts the same way; FadeImageAlpha activates it when the ending
            // begins.
            Color c = demoBlackoutImage.color;
            c.a = 0f;
            demoBlackoutImage.color = c;
            demoBlackoutImage.gameObject.SetActive(false);
        }

        // 起動時のセリフ
        ResetToStartDialogue();


        // もし「起動直後に既に条件を満たしている」場合も終了演出に入る
        TryStartDemoEnd();

    }

    // 好感度とかを数値で変動させるメソッド
    private void ChangeAffection(int delta)
    {
        // CurrentMaxは「今いる帯域の上限（ソフトキャップ）」を参照する
        int currentMax = Mathf.Min(affectionMax, affectionSoftCap);
        // Clamps to the band the player is in, min(affectionMax, affectionSoftCap). With cap 49,
        // affection 47 + 4 gives 49, and a value already above the cap, such as a loaded one, is
        // pulled down to the cap on the next change. The level is recomputed right after, so
        // callers then read the new CurrentLevel.
        affection = Mathf.Clamp(affection + delta, affectionMin, currentMax);
        UpdateAffectionLevel();
    }

    /// <summary>
    /// Same clamp as ChangeAffection, but no level is derived from curiosity, so nothing else is
    /// updated.
    /// </summary>
    private void ChangeCuriosity(int delta)
    {
        int currentMax = Mathf.Min(curiosityMax, curiositySoftCap);
        curiosity = Mathf.Clamp(curiosity + delta, curiosityMin, currentMax);
    }

    // 好感度レベル更新
    private void UpdateAffectionLevel()
    {
        // Checks from the highest threshold down and stops at the first match. For example, 74
        // fails 100 and 75 and passes 50, giving Level3, while 24 falls through to Level1.
        if (affection >= maxThreshold)
        {
            CurrentLevel = AffectionLevel.Max;
        }
        else if (affection >= level4Threshold)
        {
            CurrentLevel = AffectionLevel.Level4;
        }
        else if (affection >= level3Threshold)
        {
            CurrentLevel = AffectionLevel.Level3;
        }
        else if (affection >= level2Threshold)
        {
            CurrentLevel = AffectionLevel.Level2;
        }
        else
        {
            CurrentLevel = AffectionLevel.Level1;
        }
    }

    // 日数を n 日分進める（朝・夜の切り替え回数として想定）
    public void AddDay(int add = 1)
    {
        // The day count is frozen once the ending has started.
        if (isDemoEnding) return;

        elapsedDays += add;
        // A negative add can lower the count but not below zero, e.g. 1 + (-3) becomes 0. Adding
        // days does not check the demo limit; TryStartDemoEnd does that.
        if (elapsedDays < 0) elapsedDays = 0;
    }

    // シチュエーション1をプレイ可能かどうか
    public bool IsSituation1Unlocked
    {
        // Unlock checks use fixed numbers rather than the level thresholds. With the default soft
        // caps they fit the cap ladder: 20 is reachable under the starting cap of 24, 45 under 49
        // after situation 1, 70 under 74 after situation 2, and 90 under 99 after situation 3.
        get
        {
            return affection >= 20;
        }
    }

    public bool IsSituation2Unlocked
    {
        get
        {
            return affection >= 45;
        }
    }

    public bool IsSituation3Unlocked
    {
        get
        {
            return affection >= 70;
        }
    }

    /// <summary>
    /// Curiosity gate. With the default caps, curiosity stops at 49 until situation 2 lifts its cap
    /// to 74, which makes 70 reachable.
    /// </summary>
    public bool IsSituation4Unlocked
    {
        get
        {
            return curiosity >= 70;
        }
    }

    /// <summary>
    /// Pairs with OnSituation5Cleared, which lifts the affection cap to affectionMax; 90 becomes
    /// reachable once the cap is 99.
    /// </summary>
    public bool IsSituation5Unlocked
    {
        get
        {
            return affection >= 90;
        }
    }

    /// <summary>
    /// Pairs with OnSituation6Cleared; 90 curiosity needs the cap of 99 that OnSituation4Cleared
    /// sets.
    /// </summary>
    public bool IsSituation6Unlocked
    {
        get
        {
            return curiosity >= 90;
        }
    }


    // ダイアログセットと表示
    private void SetDialogue(string text, bool instant = false)
    {
        // The guards run in order: demo ending, missing text component, then any situation
        // playing. In each case the line is dropped, not queued.
        if (isDemoEnding) return;


        if (dialogueText == null)
        {
            return;
        }
        if (isPlayingSituation1 || isPlayingSituation2 || isPlayingSituation3 || isPlayingSituation4)
        {
            return;
        }

        // すでに動いているタイプライターがあればキャンセル
        if (typewriterCoroutine != null)
        {
            // Stops the previous line so two typewriters never write to the same text; the new one
            // restarts from an empty string.
            StopCoroutine(typewriterCoroutine);
        }

        if (instant || typewriterCharInterval <= 0f)
        {
            // 即時表示モード
            isTyping = false;
            // Null lines become empty text here and in the coroutine path, so an unfilled
            // Inspector slot clears the box.
            dialogueText.text = text ?? "";
        }
        else
        {

            typewriterCoroutine = StartCoroutine(TypewriterRoutine(text ?? ""));
        }
    }

    // handleTypeWriter
    private System.Collections.IEnumerator TypewriterRoutine(string text)
    {
        // Typing is marked before the first frame, so WaitUntilTypingFinished sees it immediately.
        isTyping = true;
        dialogueText.text = "";

        // Runs Length + 1 steps, starting from the empty prefix. For "abc" it shows "", "a", "ab"
        // and "abc", waiting one interval after each, about 0.12 s at the default 0.03.
        for (int i = 0; i <= text.Length; i++)
        {
            dialogueText.text = text.Substring(0, i);
            yield return new WaitForSeconds(typewriterCharInterval);
        }

        // Reached only after the whole line has been written. Every place in this class that stops
        // this routine resets isTyping itself.
        isTyping = false;
    }

    // シチュ共通のブラックアウト演出
    private System.Collections.IEnumerator FadeBlackout(float from, float to)
    {
        // When there is no overlay or the endpoints match, there is nothing to animate and the
        // caller continues at once.
        if (blackoutImage == null || Mathf.Approximately(from, to))
        {
            yield break;
        }

        // The overlay is activated before the first alpha write, so the fade is visible from its
        // first frame.
        blackoutImage.gameObject.SetActive(true);

        Color c = blackoutImage.color;
        c.a = from;
        blackoutImage.color = c;

        float t = 0f;
        // A time-based fade: ratio = t / duration, clamped to 1. At the default 0.8 s and 60 fps,
        // each frame moves alpha by about 1/48.
        while (t < blackoutFadeDuration)
        {
            t += Time.deltaTime;
            float ratio = Mathf.Clamp01(t / blackoutFadeDuration);
            float alpha = Mathf.Lerp(from, to, ratio);
            c.a = alpha;
            blackoutImage.color = c;
            yield return null;
        }

        // This covers the case where the loop never ran, such as a blackoutFadeDuration of zero or
        // below, and lands on the exact target.
        c.a = to;
        blackoutImage.color = c;

        // The overlay is hidden again only when it is fully transparent. A fade to 1 leaves the
        // black overlay active, so the next fade starts from it.
        if (Mathf.Approximately(to, 0f))
        {
            blackoutImage.gameObject.SetActive(false);
        }
    }

    // ホワイトフラッシュ一回分
    private System.Collections.IEnumerator FlashWhite()
    {
        // With no overlay assigned, the flash is skipped and the page loop moves on without delay.
        if (flashImage == null)
        {
            yield break;
        }

        flashImage.gameObject.SetActive(true);

        Color c = flashImage.color;
        // Jumps straight to full white with no fade-in, holds, then fades out.
        c.a = 1f;
        flashImage.color = c;

        // 最初にしばらく白で止める
        yield return new WaitForSeconds(flashHoldDuration); 

        float t = 0f;
        while (t < flashFadeOutDuration)
        {
            t += Time.deltaTime;
            float ratio = Mathf.Clamp01(t / flashFadeOutDuration);
            float alpha = Mathf.Lerp(1f, 0f, ratio);
            c.a = alpha;
            flashImage.color = c;
            yield return null;
        }

        c.a = 0f;
        flashImage.color = c;
        // Each flash ends transparent and inactive, so repeated flashes each start fresh at alpha
        // 1.
        flashImage.gameObject.SetActive(false);
    }

    // 指定された行に対するフラッシュ回数を返す
    private int GetFlashCount(SituationFlashSetting[] settings, int lineIndex)
    {
        // With no settings, no page has flashes.
        if (settings == null || settings.Length == 0)
        {
            return 0;
        }

        for (int i = 0; i < settings.Length; i++)
        {
            SituationFlashSetting s = settings[i];
            // Null entries are skipped and the first match wins, so later entries with the same
            // index are ignored. A negative flashCount is treated as zero.
            if (s != null && s.lineIndex == lineIndex)
            {
                return Mathf.Max(0, s.flashCount);
            }
        }

        // 設定がない場合は 0回＝フラッシュなし
        return 0;
    }

    // ==== レベル毎の開始時セリフ選択用のやつ ====
    private string GetStartDialogueForCurrentLevel()
    {
        // Maps the five levels to their lines, and the default branch returns the Level1 line for
        // any value outside the five cases. The getters below use the same mapping for their own
        // groups.
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return startLv1;
            case AffectionLevel.Level2:
                return startLv2;
            case AffectionLevel.Level3:
                return startLv3;
            case AffectionLevel.Level4:
                return startLv4;
            case AffectionLevel.Max:
                return startLvMax;
            default:
                return startLv1;
        }
    }

    // 行動回数ゼロ時のセリフを取得
    private string GetNoActionDialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return noActionLv1;
            case AffectionLevel.Level2:
                return noActionLv2;
            case AffectionLevel.Level3:
                return noActionLv3;
            case AffectionLevel.Level4:
                return noActionLv4;
            case AffectionLevel.Max:
                return noActionLvMax;
            default:
                return noActionLv1;
        }
    }

    // ラブボタン後セリフを取得
    private string GetLoveDialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return loveLv1;
            case AffectionLevel.Level2:
                return loveLv2;
            case AffectionLevel.Level3:
                return loveLv3;
            case AffectionLevel.Level4:
                return loveLv4;
            case AffectionLevel.Max:
                return loveLvMax;
            default:
                return loveLv1;
        }
    }

    // トークボタン後セリフを取得
    private string GetTalkDialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return talkLv1;
            case AffectionLevel.Level2:
                return talkLv2;
            case AffectionLevel.Level3:
                return talkLv3;
            case AffectionLevel.Level4:
                return talkLv4;
            case AffectionLevel.Max:
                return talkLvMax;
            default:
                return talkLv1;
        }
    }

    // トピック1セリフを取得
    private string GetTopic1DialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return topic1Lv1;
            case AffectionLevel.Level2:
                return topic1Lv2;
            case AffectionLevel.Level3:
                return topic1Lv3;
            case AffectionLevel.Level4:
                return topic1Lv4;
            case AffectionLevel.Max:
                return topic1LvMax;
            default:
                return topic1Lv1;
        }
    }

    // トピック2セリフを取得
    private string GetTopic2DialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return topic2Lv1;
            case AffectionLevel.Level2:
                return topic2Lv2;
            case AffectionLevel.Level3:
                return topic2Lv3;
            case AffectionLevel.Level4:
                return topic2Lv4;
            case AffectionLevel.Max:
                return topic2LvMax;
            default:
                return topic2Lv1;
        }
    }

    // トピック3セリフを取得
    private string GetTopic3DialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return topic3Lv1;
            case AffectionLevel.Level2:
                return topic3Lv2;
            case AffectionLevel.Level3:
                return topic3Lv3;
            case AffectionLevel.Level4:
                return topic3Lv4;
            case AffectionLevel.Max:
                return topic3LvMax;
            default:
                return topic3Lv1;
        }
    }

    // ゲームボタン後セリフを取得
    private string GetGameDialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return gameLv1;
            case AffectionLevel.Level2:
                return gameLv2;
            case AffectionLevel.Level3:
                return gameLv3;
            case AffectionLevel.Level4:
                return gameLv4;
            case AffectionLevel.Max:
                return gameLvMax;
            default:
                return gameLv1;
        }
    }

    // ジャンル1セリフを取得
    private string GetGenre1DialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return genre1Lv1;
            case AffectionLevel.Level2:
                return genre1Lv2;
            case AffectionLevel.Level3:
                return genre1Lv3;
            case AffectionLevel.Level4:
                return genre1Lv4;
            case AffectionLevel.Max:
                return genre1LvMax;
            default:
                return genre1Lv1;
        }
    }

    // ジャンル2セリフを取得
    private string GetGenre2DialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return genre2Lv1;
            case AffectionLevel.Level2:
                return genre2Lv2;
            case AffectionLevel.Level3:
                return genre2Lv3;
            case AffectionLevel.Level4:
                return genre2Lv4;
            case AffectionLevel.Max:
                return genre2LvMax;
            default:
                return genre2Lv1;
        }
    }

    // ジャンル3セリフを取得
    private string GetGenre3DialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return genre3Lv1;
            case AffectionLevel.Level2:
                return genre3Lv2;
            case AffectionLevel.Level3:
                return genre3Lv3;
            case AffectionLevel.Level4:
                return genre3Lv4;
            case AffectionLevel.Max:
                return genre3LvMax;
            default:
                return genre3Lv1;
        }
    }

    // スキンシップボタン後セリフを取得
    private string GetSkinshipDialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return skinshipLv1;
            case AffectionLevel.Level2:
                return skinshipLv2;
            case AffectionLevel.Level3:
                return skinshipLv3;
            case AffectionLevel.Level4:
                return skinshipLv4;
            case AffectionLevel.Max:
                return skinshipLvMax;
            default:
                return skinshipLv1;
        }
    }

    // スキン1セリフを取得
    private string GetSkin1DialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return skin1Lv1;
            case AffectionLevel.Level2:
                return skin1Lv2;
            case AffectionLevel.Level3:
                return skin1Lv3;
            case AffectionLevel.Level4:
                return skin1Lv4;
            case AffectionLevel.Max:
                return skin1LvMax;
            default:
                return skin1Lv1;
        }
    }

    // スキン2セリフを取得
    private string GetSkin2DialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return skin2Lv1;
            case AffectionLevel.Level2:
                return skin2Lv2;
            case AffectionLevel.Level3:
                return skin2Lv3;
            case AffectionLevel.Level4:
                return skin2Lv4;
            case AffectionLevel.Max:
                return skin2LvMax;
            default:
                return skin2Lv1;
        }
    }

    // スキン3セリフを取得
    private string GetSkin3DialogueForCurrentLevel()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return skin3Lv1;
            case AffectionLevel.Level2:
                return skin3Lv2;
            case AffectionLevel.Level3:
                return skin3Lv3;
            case AffectionLevel.Level4:
                return skin3Lv4;
            case AffectionLevel.Max:
                return skin3LvMax;
            default:
                return skin3Lv1;
        }
    }

    // ---- LiftUp① セリフ ----
    private string GetLiftUp1Dialogue()
    {
        // Same level mapping as the other dialogue getters, applied to the first LiftUp group.
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return liftUp1Lv1;
            case AffectionLevel.Level2:
                return liftUp1Lv2;
            case AffectionLevel.Level3:
                return liftUp1Lv3;
            case AffectionLevel.Level4:
                return liftUp1Lv4;
            case AffectionLevel.Max:
                return liftUp1LvMax;
            default:
                return liftUp1Lv1;
        }
    }

    // ---- LiftUp② セリフ ----
    private string GetLiftUp2Dialogue()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return liftUp2Lv1;
            case AffectionLevel.Level2:
                return liftUp2Lv2;
            case AffectionLevel.Level3:
                return liftUp2Lv3;
            case AffectionLevel.Level4:
                return liftUp2Lv4;
            case AffectionLevel.Max:
                return liftUp2LvMax;
            default:
                return liftUp2Lv1;
        }
    }

    // ---- LiftUp① 画像 ----
    private Sprite GetLiftUp1Sprite()
    {
        // Same mapping for sprites. A null result leaves the current standing picture, because
        // ChangeCharacterSprite ignores null.
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return liftUpSprite1Lv1;
            case AffectionLevel.Level2:
                return liftUpSprite1Lv2;
            case AffectionLevel.Level3:
                return liftUpSprite1Lv3;
            case AffectionLevel.Level4:
                return liftUpSprite1Lv4;
            case AffectionLevel.Max:
                return liftUpSprite1LvMax;
            default:
                return liftUpSprite1Lv1;
        }
    }

    // ---- LiftUp② 画像 ----
    private Sprite GetLiftUp2Sprite()
    {
        switch (CurrentLevel)
        {
            case AffectionLevel.Level1:
                return liftUpSprite2Lv1;
            case AffectionLevel.Level2:
                return liftUpSprite2Lv2;
            case AffectionLevel.Level3:
                return liftUpSprite2Lv3;
            case AffectionLevel.Level4:
                return liftUpSprite2Lv4;
            case AffectionLevel.Max:
                return liftUpSprite2LvMax;
            default:
                return liftUpSprite2Lv1;
        }
    }

    // ダイアログを現在のレベルの開始セリフに戻す＆立ち絵を通常に戻す
    public void ResetToStartDialogue()
    {
        // Does nothing during the demo ending, so the screen stays hidden.
        if (isDemoEnding) return;

        if (normalUiRoot != null)
        {
            // Turns the normal UI back on, since the situation coroutines hide it while they play.
            normalUiRoot.SetActive(true);
        }

        // レベルに応じた開始セリフをセット
        SetDialogue(GetStartDialogueForCurrentLevel(), instant: true);

        // Start and this reset are the only places that return the standing picture to
        // normalSprite after a LiftUp button has changed it.
        if (characterImage != null && normalSprite != null)
        {
            characterImage.sprite = normalSprite;
        }
    }

    // ==== ここからボタンに紐づけるやつ ====

    public void OnNoActionRemaining()
    {
        // Changes no stats; it only shows the level's line for when no actions are left.
        if (isDemoEnding) return;
        // 行動回数ゼロの時用。好感度レベル別セリフを表示
        SetDialogue(GetNoActionDialogueForCurrentLevel(), instant: false);
    }

    /// <summary>
    /// Talk, game and skinship show a level line without changing any stat. Among the regular
    /// buttons, the topic, genre, skin and LiftUp handlers below are the ones that change affection
    /// and curiosity.
    /// </summary>
    public void OnTalkButtonPressed()
    {
        if (isDemoEnding) return;

        SetDialogue(GetTalkDialogueForCurrentLevel(), instant: false);
    }

    public void OnGameButtonPressed()
    {
        if (isDemoEnding) return;

        SetDialogue(GetGameDialogueForCurrentLevel(), instant: false);
    }

    public void OnSkinshipButtonPressed()
    {
        if (isDemoEnding) return;

        SetDialogue(GetSkinshipDialogueForCurrentLevel(), instant: false);
    }

    // ---- トーク系ボタン ----
    public void OnTopic1ButtonPressed()
    {
        if (isDemoEnding) return;

        // Stats change before the line is picked, so a level crossing shows the new level's line.
        // With cap 49, affection 23 + 3 = 26 reaches Level2 and topic1Lv2 is shown.
        ChangeAffection(topic1AffectionDelta);
        ChangeCuriosity(topic1CuriosityDelta);

        SetDialogue(GetTopic1DialogueForCurrentLevel(), instant: false);
    }

    public void OnTopic2ButtonPressed()
    {
        if (isDemoEnding) return;

        ChangeAffection(topic2AffectionDelta);
        ChangeCuriosity(topic2CuriosityDelta);

        SetDialogue(GetTopic2DialogueForCurrentLevel(), instant: false);
    }

    public void OnTopic3ButtonPressed()
    {
        if (isDemoEnding) return;

        ChangeAffection(topic3AffectionDelta);
        ChangeCuriosity(topic3CuriosityDelta);

        SetDialogue(GetTopic3DialogueForCurrentLevel(), instant: false);
    }


    // ---- ゲーム系ボタン ----
    public void OnGenre1ButtonPressed()
    {
        // Same order as the topic buttons: stats first, then the line for the possibly new level.
        if (isDemoEnding) return;

        ChangeAffection(genre1AffectionDelta);
        ChangeCuriosity(genre1CuriosityDelta);

        SetDialogue(GetGenre1DialogueForCurrentLevel(), instant: false);
    }

    public void OnGenre2ButtonPressed()
    {
        if (isDemoEnding) return;

        ChangeAffection(genre2AffectionDelta);
        ChangeCuriosity(genre2CuriosityDelta);

        SetDialogue(GetGenre2DialogueForCurrentLevel(), instant: false);
    }

    public void OnGenre3ButtonPressed()
    {
        if (isDemoEnding) return;

        ChangeAffection(genre3AffectionDelta);
        ChangeCuriosity(genre3CuriosityDelta);

        SetDialogue(GetGenre3DialogueForCurrentLevel(), instant: false);
    }

    // ---- スキンシップ系ボタン ----
    public void OnSkin1ButtonPressed()
    {
        // Skin buttons default to 4 affection and 2 curiosity, the largest affection gain of the
        // regular buttons.
        if (isDemoEnding) return;

        ChangeAffection(skin1AffectionDelta);
        ChangeCuriosity(skin1CuriosityDelta);

        SetDialogue(GetSkin1DialogueForCurrentLevel(), instant: false);
    }

    public void OnSkin2ButtonPressed()
    {
        if (isDemoEnding) return;

        ChangeAffection(skin2AffectionDelta);
        ChangeCuriosity(skin2CuriosityDelta);

        SetDialogue(GetSkin2DialogueForCurrentLevel(), instant: false);
    }

    public void OnSkin3ButtonPressed()
    {
        if (isDemoEnding) return;

        ChangeAffection(skin3AffectionDelta);
        ChangeCuriosity(skin3CuriosityDelta);

        SetDialogue(GetSkin3DialogueForCurrentLevel(), instant: false);
    }

    // ---- LiftUp① ボタン ----
    public void OnLiftUp1ButtonPressed()
    {
        // Same order as the other stat buttons, plus a level-specific standing picture. The sprite
        // is chosen after the affection change, so it matches the new level.
        if (isDemoEnding) return;

        ChangeAffection(liftUp1AffectionDelta);
        ChangeCuriosity(liftUp1CuriosityDelta);

        SetDialogue(GetLiftUp1Dialogue(), instant: false);

        // レベルごとの画像
        ChangeCharacterSprite(GetLiftUp1Sprite());
    }

    // ---- LiftUp② ボタン ----
    public void OnLiftUp2ButtonPressed()
    {
        // Mirrors OnLiftUp1ButtonPressed with the second set of deltas, lines and sprites.
        if (isDemoEnding) return;

        ChangeAffection(liftUp2AffectionDelta);
        ChangeCuriosity(liftUp2CuriosityDelta);

        SetDialogue(GetLiftUp2Dialogue(), instant: false);

        // レベルごとの画像
        ChangeCharacterSprite(GetLiftUp2Sprite());
    }


    // ▼▼▼ ラブボタン後セリフ ▼▼▼
    public void OnLoveButtonPressed()
    {
        // Shows the love line only; the situations themselves are started by the OnLoveSituation
        // buttons below.
        if (isDemoEnding) return;

        SetDialogue(GetLoveDialogueForCurrentLevel(), instant: false);
    }

    // ▼▼▼ ラブシチュ選択ボタン ▼▼▼

    // シチュエーション1
    public void OnLoveSituation1ButtonPressed()
    {
        // The checks run in a fixed order: demo ending, any situation already playing, then the
        // unlock condition. The situation's own deltas are applied only after all of them pass, so
        // a rejected press changes nothing.
        if (isDemoEnding) return;

        // 再生中は二重起動防止
        if (isPlayingSituation1 || isPlayingSituation2 || isPlayingSituation3 || isPlayingSituation4)
        {
            return;
        }

        // 条件を満たしていない場合は何もしない
        if (!IsSituation1Unlocked)
        {
            return;
        }

        // ここでラブシチュ専用の変化量を適用
        if (loveSituation1AffectionDelta != 0)
        {
            // Goes through ChangeAffection, so the soft cap still applies and the level is
            // recomputed before the sequence starts.
            ChangeAffection(loveSituation1AffectionDelta);
        }
        if (loveSituation1CuriosityDelta != 0)
        {
            ChangeCuriosity(loveSituation1CuriosityDelta);
        }

        // StartCoroutine runs the coroutine up to its first yield inside this call, so
        // isPlayingSituation1 is already set and a second press is rejected right away.
        situation1Coroutine = StartCoroutine(PlaySituation1Coroutine());
    }

    // シチュエーション2
    public void OnLoveSituation2ButtonPressed()
    {
        // Same checks and order as situation 1, gated on affection 45.
        if (isDemoEnding) return;

        // 再生中は二重起動防止
        if (isPlayingSituation1 || isPlayingSituation2 || isPlayingSituation3 || isPlayingSituation4)
        {
            return;
        }

        // 条件を満たしていない場合は何もしない
        if (!IsSituation2Unlocked)
        {
            return;
        }

        if (loveSituation2AffectionDelta != 0)
        {
            ChangeAffection(loveSituation2AffectionDelta);
        }
        if (loveSituation2CuriosityDelta != 0)
        {
            ChangeCuriosity(loveSituation2CuriosityDelta);
        }


        situation2Coroutine = StartCoroutine(PlaySituation2Coroutine());
    }

    // シチュエーション3
    public void OnLoveSituation3ButtonPressed()
    {
        if (isDemoEnding) return;

        // 再生中は二重起動防止
        if (isPlayingSituation1 || isPlayingSituation2 || isPlayingSituation3 || isPlayingSituation4)
        {
            return;
        }

        // 条件を満たしていない場合は何もしない
        if (!IsSituation3Unlocked)
        {
            return;
        }

        if (loveSituation3AffectionDelta != 0)
        {
            ChangeAffection(loveSituation3AffectionDelta);
        }
        if (loveSituation3CuriosityDelta != 0)
        {
            ChangeCuriosity(loveSituation3CuriosityDelta);
        }

        situation3Coroutine = StartCoroutine(PlaySituation3Coroutine());
    }

    // シチュエーション4（好奇心システムを使う版）
    public void OnLoveSituation4ButtonPressed()
    {
        // Gated on curiosity 70 instead of affection; with the default deltas it adds nothing to
        // either stat.
        if (isDemoEnding) return;

        // 再生中は二重起動防止
        if (isPlayingSituation1 || isPlayingSituation2 || isPlayingSituation3 || isPlayingSituation4)
        {
            return;
        }

        // 条件を満たしていない場合は何もしない
        if (!IsSituation4Unlocked)
        {
            return;
        }

        if (loveSituation4AffectionDelta != 0)
        {
            ChangeAffection(loveSituation4AffectionDelta);
        }

        if (loveSituation4CuriosityDelta != 0)
        {
            ChangeCuriosity(loveSituation4CuriosityDelta);
        }


        situation4Coroutine = StartCoroutine(PlaySituation4Coroutine());
    }


    /// <summary>
    /// Plays situation 1 as one coroutine. It clears the dialogue, fades to black, swaps the normal
    /// UI for the situation layer, fades in, pages through the lines on clicks, raises the soft
    /// caps, then fades back to the normal UI. Each root change happens while the overlay is fully
    /// black, so the swaps are never seen.
    /// </summary>
    private System.Collections.IEnumerator PlaySituation1Coroutine()
    {
        // Set before anything else, so SetDialogue and the other situation buttons are blocked for
        // the whole sequence.
        isPlayingSituation1 = true;

        if (dialogueText != null)
        {
            // The normal dialogue is cleared directly, because SetDialogue would now return early.
            // A line still being typed is stopped first, or it would write itself back.
            if (typewriterCoroutine != null) StopCoroutine(typewriterCoroutine);
            isTyping = false;
            dialogueText.text = "";
        }

        // 1) ゆっくりブラックアウト
        yield return FadeBlackout(0f, 1f);

        // 2) 通常UIを非表示、シチュ1専用レイヤーをON
        if (normalUiRoot != null)
        {
            // The normal UI is hidden while the screen is black; FadeBlackout left the overlay
            // active at alpha 1.
            normalUiRoot.SetActive(false);
        }

        if (situation1Root != null)
        {
            situation1Root.SetActive(true);
        }

        // 表示を初期化
        if (situation1Text != null)
        {
            situation1Text.text = "";
        }

        if (situation1Image != null)
        {
            // The first sprite is set before the fade-in, so the picture is already in place when
            // the black lifts. With no sprites, the image is cleared.
            if (situation1Sprites != null && situation1Sprites.Length > 0)
            {
                // 1ページ目イラストを先に表示しておく
                situation1Image.sprite = situation1Sprites[0];
            }
            else
            {
                situation1Image.sprite = null;
            }
        }

        // 画面が黒いうちにシチュも黒いソレを下敷きにして準備完了

        // 3) 上のブラックアウトだけ解除して、シチュ本体を見せる
        yield return FadeBlackout(1f, 0f);

        // 4) セリフを順番に進める
        if (situation1Lines != null)
        {
            // One iteration per page: set the sprite, type the line, play any flashes, pause, then
            // wait for a click. A null lines array skips straight to the cap raise.
            for (int i = 0; i < situation1Lines.Length; i++)
            {
                // Exits at the start of a page once the demo ending has begun. DemoEndCoroutine
                // hides the situation roots itself, so nothing here restores them.
                if (isDemoEnding) yield break;

                // A page advances only on a new left-button press after the delay.
                // Input.GetMouseButtonDown is true only in the frame the button goes down, so
                // holding the button does not skip pages.
                string line = situation1Lines[i];

                //ページ NのときはSprite[N]に表示変更
                if (situation1Image != null && situation1Sprites != null && situation1Sprites.Length > 0)
                {
                    // Page i shows sprite i, held at the last sprite when lines outnumber sprites.
                    // With 5 lines and 3 sprites, pages 3 and 4 keep sprite 2, and a null entry
                    // keeps whatever was shown before.
                    int spriteIndex = Mathf.Clamp(i, 0, situation1Sprites.Length - 1);
                    Sprite s = situation1Sprites[spriteIndex];
                    if (s != null)
                    {
                        situation1Image.sprite = s;
                    }
                }

                // このページのセリフをタイプライター表示
                yield return StartCoroutine(TypeSituation1Line(line));

                // このページに紐づくフラッシュ回数を確認
                int flashCount = GetFlashCount(situation1FlashSettings, i);
                // Flashes run after the line is fully typed, and the interval goes only between
                // flashes, not after the last one.
                if (flashCount > 0)
                {
                    for (int f = 0; f < flashCount; f++)
                    {
                        // ホワイトアウト・フェードアウトの演出
                        yield return StartCoroutine(FlashWhite());

                        // 連続フラッシュの場合、フラッシュ間隔を少し空けるモード用
                        if (f < flashCount - 1 && flashBetweenInterval > 0f)
                        {
                            yield return new WaitForSeconds(flashBetweenInterval);
                        }
                    }
                }

                // 全部表示し終えた後に、一瞬間を置いてから次のクリック入力を待つ
                yield return new WaitForSeconds(situation1ClickDelay);

                // マウスクリックを待つ

                yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

            }
        }

        // シチュ1終了でソフトキャップを少しだけ上げる
        // Lv1帯 0〜24 → 0〜49 にする
        affectionSoftCap = Mathf.Max(affectionSoftCap, 49);
        // Curiosity's cap rises the same way. Mathf.Max keeps a higher cap already reached, so
        // replaying situation 1 never lowers either cap.
        curiositySoftCap = Mathf.Max(curiositySoftCap, 49);


        // シチュ表示が終わったら、通常UI表示中に世界をブラックアウト
        // 5) いったん画面を黒くする
        yield return FadeBlackout(0f, 1f);

        // 6) シチュ専用UIを隠し、通常UIを復帰
        if (situation1Root != null)
        {
            situation1Root.SetActive(false);
        }
        if (normalUiRoot != null)
        {
            normalUiRoot.SetActive(true);
        }

        // 7) 黒から通常UIに戻す
        yield return FadeBlackout(1f, 0f);


        // Flags are cleared before ResetToStartDialogue, because SetDialogue ignores lines while
        // any situation is playing; in the reverse order the start line would not appear.
        isPlayingSituation1 = false;
        situation1Coroutine = null;

        // ポストシチュ用 トークダイアログに戻す
        ResetToStartDialogue();
        // Lets the talk UI show its main buttons again; this is skipped when no controller is
        // assigned.
        if (talkUIController != null)
        {
            talkUIController.ShowMainButtons();
        }
    }

    // 1行分のタイプライター
    private System.Collections.IEnumerator TypeSituation1Line(string text)
    {
        // Without a text target, the page shows no text and goes straight to flashes and the click
        // wait.
        if (situation1Text == null)
        {
            yield break;
        }

        situation1Text.text = "";

        // A null or empty line leaves the box blank and takes no typing time.
        if (string.IsNullOrEmpty(text))
        {
            yield break;
        }

        // Same prefix stepping as TypewriterRoutine, but with this situation's interval and its
        // own text, and without touching isTyping.
        for (int i = 0; i <= text.Length; i++)
        {
            situation1Text.text = text.Substring(0, i);
            yield return new WaitForSeconds(situation1CharInterval);
        }
    }

    /// <summary>
    /// Same sequence as situation 1, using situation 2's layer, lines, sprites and flash settings.
    /// After the last page it calls OnSituation2Cleared, which lifts both caps to 74.
    /// </summary>
    private System.Collections.IEnumerator PlaySituation2Coroutine()
    {
        isPlayingSituation2 = true;

        if (dialogueText != null)
        {
            if (typewriterCoroutine != null) StopCoroutine(typewriterCoroutine);
            isTyping = false;
            dialogueText.text = "";
        }

        // 1) ゆっくりブラックアウト
        yield return FadeBlackout(0f, 1f);

        // 2) 通常UIを非表示、シチュ2専用レイヤーをON
        if (normalUiRoot != null)
        {
            normalUiRoot.SetActive(false);
        }

        if (situation2Root != null)
        {
            situation2Root.SetActive(true);
        }

        // 表示を初期化
        if (situation2Text != null)
        {
            situation2Text.text = "";
        }

        if (situation2Image != null)
        {
            if (situation2Sprites != null && situation2Sprites.Length > 0)
            {
                // 1ページ目イラストを先に表示しておく
                situation2Image.sprite = situation2Sprites[0];
            }
            else
            {
                situation2Image.sprite = null;
            }
        }

        // 画面が黒いうちにシチュも黒いソレを下敷きにして準備完了

        // 3) 上のブラックアウトだけ解除して、シチュ本体を見せる
        yield return FadeBlackout(1f, 0f);

        // 4) セリフを順番に進める
        if (situation2Lines != null)
        {
            for (int i = 0; i < situation2Lines.Length; i++)
            {
                if (isDemoEnding) yield break;

                string line = situation2Lines[i];

                //ページ NのときはSprite[N]に表示変更
                if (situation2Image != null && situation2Sprites != null && situation2Sprites.Length > 0)
                {
                    int spriteIndex = Mathf.Clamp(i, 0, situation2Sprites.Length - 1);
                    Sprite s = situation2Sprites[spriteIndex];
                    if (s != null)
                    {
                        situation2Image.sprite = s;
                    }
                }

                // このページのセリフをタイプライター表示
                yield return StartCoroutine(TypeSituation2Line(line));

                // このページに紐づくフラッシュ回数を確認
                int flashCount = GetFlashCount(situation2FlashSettings, i);
                if (flashCount > 0)
                {
                    for (int f = 0; f < flashCount; f++)
                    {
                        // ホワイトアウト・フェードアウトの演出
                        yield return StartCoroutine(FlashWhite());

                        // 連続フラッシュの場合、フラッシュ間隔を少し空けるモード用
                        if (f < flashCount - 1 && flashBetweenInterval > 0f)
                        {
                            yield return new WaitForSeconds(flashBetweenInterval);
                        }
                    }
                }

                // 全部表示し終えた後に、一瞬間を置いてから次のクリック入力を待つ
                yield return new WaitForSeconds(situation2ClickDelay);

                // マウスクリックを待つ

                yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

            }
        }

        // 好感度・好奇心のソフトキャップを74まで開放
        OnSituation2Cleared();

        // シチュ表示が終わったら、通常UI表示中に世界をブラックアウト
        // 5) いったん画面を黒くする
        yield return FadeBlackout(0f, 1f);

        // 6) シチュ専用UIを隠し、通常UIを復帰
        if (situation2Root != null)
        {
            situation2Root.SetActive(false);
        }
        if (normalUiRoot != null)
        {
            normalUiRoot.SetActive(true);
        }

        // 7) 黒から通常UIに戻す
        yield return FadeBlackout(1f, 0f);


        isPlayingSituation2 = false;
        situation2Coroutine = null;

        // ポストシチュ用 トークダイアログに戻す
        ResetToStartDialogue();
        if (talkUIController != null)
        {
            talkUIController.ShowMainButtons();
        }

    }

    // 1行分のタイプライター
    private System.Collections.IEnumerator TypeSituation2Line(string text)
    {
        if (situation2Text == null)
        {
            yield break;
        }

        situation2Text.text = "";

        if (string.IsNullOrEmpty(text))
        {
            yield break;
        }

        for (int i = 0; i <= text.Length; i++)
        {
            situation2Text.text = text.Substring(0, i);
            yield return new WaitForSeconds(situation2CharInterval);
        }
    }


    /// <summary>
    /// Same sequence again for situation 3. Its clear raises only the affection cap, to 99, so
    /// curiosity keeps whatever cap it had.
    /// </summary>
    private System.Collections.IEnumerator PlaySituation3Coroutine()
    {
        isPlayingSituation3 = true;

        if (dialogueText != null)
        {
            if (typewriterCoroutine != null) StopCoroutine(typewriterCoroutine);
            isTyping = false;
            dialogueText.text = "";
        }

        // 1) ゆっくりブラックアウト
        yield return FadeBlackout(0f, 1f);

        // 2) 通常UIを非表示、シチュ3専用レイヤーをON
        if (normalUiRoot != null)
        {
            normalUiRoot.SetActive(false);
        }

        if (situation3Root != null)
        {
            situation3Root.SetActive(true);
        }

        // 表示を初期化
        if (situation3Text != null)
        {
            situation3Text.text = "";
        }

        if (situation3Image != null)
        {
            if (situation3Sprites != null && situation3Sprites.Length > 0)
            {
                // 1ページ目イラストを先に表示しておく
                situation3Image.sprite = situation3Sprites[0];
            }
            else
            {
                situation3Image.sprite = null;
            }
        }

        // 画面が黒いうちにシチュも黒いソレを下敷きにして準備完了

        // 3) 上のブラックアウトだけ解除して、シチュ本体を見せる
        yield return FadeBlackout(1f, 0f);

        // 4) セリフを順番に進める
        if (situation3Lines != null)
        {
            for (int i = 0; i < situation3Lines.Length; i++)
            {
                if (isDemoEnding) yield break;

                string line = situation3Lines[i];

                //ページ NのときはSprite[N]に表示変更
                if (situation3Image != null && situation3Sprites != null && situation3Sprites.Length > 0)
                {
                    int spriteIndex = Mathf.Clamp(i, 0, situation3Sprites.Length - 1);
                    Sprite s = situation3Sprites[spriteIndex];
                    if (s != null)
                    {
                        situation3Image.sprite = s;
                    }
                }

                // このページのセリフをタイプライター表示
                yield return StartCoroutine(TypeSituation3Line(line));

                // このページに紐づくフラッシュ回数を確認
                int flashCount = GetFlashCount(situation3FlashSettings, i);
                if (flashCount > 0)
                {
                    for (int f = 0; f < flashCount; f++)
                    {
                        // ホワイトアウト・フェードアウトの演出
                        yield return StartCoroutine(FlashWhite());

                        // 連続フラッシュの場合、フラッシュ間隔を少し空けるモード用
                        if (f < flashCount - 1 && flashBetweenInterval > 0f)
                        {
                            yield return new WaitForSeconds(flashBetweenInterval);
                        }
                    }
                }

                // 全部表示し終えた後に、一瞬間を置いてから次のクリック入力を待つ
                yield return new WaitForSeconds(situation3ClickDelay);

                // マウスクリックを待つ

                yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

            }
        }
        // 好感度ソフトキャップを99まで開放
        OnSituation3Cleared();

        // シチュ表示が終わったら、通常UI表示中に世界をブラックアウト
        // 5) いったん画面を黒くする
        yield return FadeBlackout(0f, 1f);

        // 6) シチュ専用UIを隠し、通常UIを復帰
        if (situation3Root != null)
        {
            situation3Root.SetActive(false);
        }
        if (normalUiRoot != null)
        {
            normalUiRoot.SetActive(true);
        }

        // 7) 黒から通常UIに戻す
        yield return FadeBlackout(1f, 0f);


        isPlayingSituation3 = false;
        situation3Coroutine = null;

        // ポストシチュ用 トークダイアログに戻す
        ResetToStartDialogue();
        if (talkUIController != null)
        {
            talkUIController.ShowMainButtons();
        }
    }

    // 1行分のタイプライター
    private System.Collections.IEnumerator TypeSituation3Line(string text)
    {
        if (situation3Text == null)
        {
            yield break;
        }

        situation3Text.text = "";

        if (string.IsNullOrEmpty(text))
        {
            yield break;
        }

        for (int i = 0; i <= text.Length; i++)
        {
            situation3Text.text = text.Substring(0, i);
            yield return new WaitForSeconds(situation3CharInterval);
        }
    }


    /// <summary>
    /// Same sequence for situation 4, which is gated by curiosity. Its clear raises only the
    /// curiosity cap, to 99.
    /// </summary>
    private System.Collections.IEnumerator PlaySituation4Coroutine()
    {
        isPlayingSituation4 = true;

        if (dialogueText != null)
        {
            if (typewriterCoroutine != null) StopCoroutine(typewriterCoroutine);
            isTyping = false;
            dialogueText.text = "";
        }

        // 1) ゆっくりブラックアウト
        yield return FadeBlackout(0f, 1f);

        // 2) 通常UIを非表示、シチュ4専用レイヤーをON
        if (normalUiRoot != null)
        {
            normalUiRoot.SetActive(false);
        }

        if (situation4Root != null)
        {
            situation4Root.SetActive(true);
        }

        // 表示を初期化
        if (situation4Text != null)
        {
            situation4Text.text = "";
        }

        if (situation4Image != null)
        {
            if (situation4Sprites != null && situation4Sprites.Length > 0)
            {
                // 1ページ目イラストを先に表示しておく
                situation4Image.sprite = situation4Sprites[0];
            }
            else
            {
                situation4Image.sprite = null;
            }
        }

        // 画面が黒いうちにシチュも黒いソレを下敷きにして準備完了

        // 3) 上のブラックアウトだけ解除して、シチュ本体を見せる
        yield return FadeBlackout(1f, 0f);

        // 4) セリフを順番に進める
        if (situation4Lines != null)
        {
            for (int i = 0; i < situation4Lines.Length; i++)
            {
                if (isDemoEnding) yield break;

                string line = situation4Lines[i];

                //ページ NのときはSprite[N]に表示変更
                if (situation4Image != null && situation4Sprites != null && situation4Sprites.Length > 0)
                {
                    int spriteIndex = Mathf.Clamp(i, 0, situation4Sprites.Length - 1);
                    Sprite s = situation4Sprites[spriteIndex];
                    if (s != null)
                    {
                        situation4Image.sprite = s;
                    }
                }

                // このページのセリフをタイプライター表示
                yield return StartCoroutine(TypeSituation4Line(line));

                // このページに紐づくフラッシュ回数を確認
                int flashCount = GetFlashCount(situation4FlashSettings, i);
                if (flashCount > 0)
                {
                    for (int f = 0; f < flashCount; f++)
                    {
                        // ホワイトアウト・フェードアウトの演出
                        yield return StartCoroutine(FlashWhite());

                        // 連続フラッシュの場合、フラッシュ間隔を少し空けるモード用
                        if (f < flashCount - 1 && flashBetweenInterval > 0f)
                        {
                            yield return new WaitForSeconds(flashBetweenInterval);
                        }
                    }
                }

                // 全部表示し終えた後に、一瞬間を置いてから次のクリック入力を待つ
                yield return new WaitForSeconds(situation4ClickDelay);

                // マウスクリックを待つ

                yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
            }
        }

        // 好奇心ソフトキャップを99まで開放
        OnSituation4Cleared();

        // シチュ表示が終わったら、通常UI表示中に世界をブラックアウト
        // 5) いったん画面を黒くする
        yield return FadeBlackout(0f, 1f);

        // 6) シチュ専用UIを隠し、通常UIを復帰
        if (situation4Root != null)
        {
            situation4Root.SetActive(false);
        }
        if (normalUiRoot != null)
        {
            normalUiRoot.SetActive(true);
        }

        // 7) 黒から通常UIに戻す
        yield return FadeBlackout(1f, 0f);


        isPlayingSituation4 = false;
        situation4Coroutine = null;

        // ポストシチュ用 トークダイアログに戻す
        ResetToStartDialogue();
        if (talkUIController != null)
        {
            talkUIController.ShowMainButtons();
        }
    }

    // 1行分のタイプライター
    private System.Collections.IEnumerator TypeSituation4Line(string text)
    {
        if (situation4Text == null)
        {
            yield break;
        }

        situation4Text.text = "";

        if (string.IsNullOrEmpty(text))
        {
            yield break;
        }

        for (int i = 0; i <= text.Length; i++)
        {
            situation4Text.text = text.Substring(0, i);
            yield return new WaitForSeconds(situation4CharInterval);
        }
    }


    // シチュ2,3,4完了時のゲージ解放処理
    public void OnSituation2Cleared()
    {
        // Lv2帯 25〜49 → 25〜74
        affectionSoftCap = Mathf.Max(affectionSoftCap, 74);
        // Both caps rise to 74 here, which makes the 70 checks of situations 3 and 4 reachable.
        // Mathf.Max leaves a higher cap untouched, so a call after a later clear changes nothing.
        curiositySoftCap = Mathf.Max(curiositySoftCap, 74);
    }

    /// <summary>
    /// Raises the affection cap to 99, one below the default maxThreshold, so the Max level stays
    /// out of reach until OnSituation5Cleared.
    /// </summary>
    public void OnSituation3Cleared()
    {
        // 好感度ソフトキャップのみ解放
        // Lv3帯 50〜74 → 50〜99
        affectionSoftCap = Mathf.Max(affectionSoftCap, 99);
    }

    /// <summary>
    /// Raises curiosity's cap to 99, which makes the curiosity 90 check of IsSituation6Unlocked
    /// reachable.
    /// </summary>
    public void OnSituation4Cleared()
    {
        // 好奇心ソフトキャップのみ解放（99まで）
        curiositySoftCap = Mathf.Max(curiositySoftCap, 99);
    }


    /// <summary>
    /// Lifts the affection cap to affectionMax, which by default is 100 and equal to maxThreshold,
    /// so the Max level becomes reachable.
    /// </summary>
    public void OnSituation5Cleared()
    {
        // 好感度側を上限まで完全解放
        affectionSoftCap = Mathf.Max(affectionSoftCap, affectionMax);

    }

    /// <summary>
    /// Lifts the curiosity cap to curiosityMax, the last step of the curiosity ladder.
    /// </summary>
    public void OnSituation6Cleared()
    {
        // 好奇心をMax解放
        curiositySoftCap = Mathf.Max(curiositySoftCap, curiosityMax);
    }

    // ▲▲▲ ラブシチュ選択ボタン ▲▲▲


    // =========================================
    // 退室（外にでる）ボタン

    public void OnLeaveRoomButtonPressed()
    {
        // Leaving the room only runs the demo-limit check here; nothing else in this class
        // changes.
        if (isDemoEnding) return;

        TryStartDemoEnd();
    }


    // =========================================
    // 体験版終了：Day判定とブラックアウト遷移


    private void TryStartDemoEnd()
    {
        // The ending needs a demo build, no ending already running, and an assigned demo overlay.
        // Without the overlay, the limit is never enforced.
        if (!isDemoBuild) return;
        if (isDemoEnding) return;
        if (demoBlackoutImage == null) return;

        // 条件：Dayが demoEndDay に到達（=10表示中に退室をクリックするとDayが11になり、11時点で遷移）
        if (elapsedDays >= demoEndDay)
        {
            // Reads elapsedDays as it stands when called from Start, LoadGame or the leave-room
            // button. For example, 11 >= 11 starts the ending while 10 does not.
            demoEndCoroutine = StartCoroutine(DemoEndCoroutine());
        }
    }

    /// <summary>
    /// Ends the demo in steps: block the handlers, wait for the button to be released, stop typing,
    /// hide every UI root and the dialogue, fade the dedicated overlay to black, then load the
    /// title scene on the next click.
    /// </summary>
    private System.Collections.IEnumerator DemoEndCoroutine()
    {
        // Set first, before any yield, so the handlers already return during the wait that
        // follows.
        isDemoEnding = true;

        // 退室クリックの入力をここで受けない（押しっぱなし等の取りこぼし防止）
        yield return new WaitUntil(() => !Input.GetMouseButton(0));

        // 現在のタイプライターを止める（余計な代入を止める）
        if (typewriterCoroutine != null)
        {
            StopCoroutine(typewriterCoroutine);
            typewriterCoroutine = null;
        }
        // Reset here because the stopped routine never reaches its own reset, which would leave
        // WaitUntilTypingFinished waiting.
        isTyping = false;

        // どのUIが表示中でもブラックアウト演出中は見えないようにする（保険）
        if (normalUiRoot != null) normalUiRoot.SetActive(false);
        // The situation layers are hidden too, which covers a situation whose loop stopped on
        // isDemoEnding.
        if (situation1Root != null) situation1Root.SetActive(false);
        if (situation2Root != null) situation2Root.SetActive(false);
        if (situation3Root != null) situation3Root.SetActive(false);
        if (situation4Root != null) situation4Root.SetActive(false);
        if (dialogueText != null) dialogueText.text = "";

        // ゆっくりブラックアウト
        yield return FadeImageAlpha(demoBlackoutImage, 0f, 1f, demoBlackoutFadeDuration);
        // フェードアウトが終わった後は何か1回のクリックを待つ
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        // 左クリックでタイトルへ
        SceneManager.LoadScene(titleSceneName);
    }


    /// <summary>
    /// Generic fade of one image's alpha over a given duration; the demo ending uses it with its
    /// own overlay and length.
    /// </summary>
    private System.Collections.IEnumerator FadeImageAlpha(Image target, float from, float to, float duration)
    {
        if (target == null)
        {
            yield break;
        }

        // The target is activated even for a zero-length fade, so the final alpha is visible.
        target.gameObject.SetActive(true);

        Color c = target.color;
        c.a = from;
        target.color = c;

        // A zero or negative duration jumps straight to the target instead of dividing by it.
        if (duration <= 0f)
        {
            c.a = to;
            target.color = c;
            yield break;
        }

        float t = 0f;
        // Unlike FadeBlackout, this never deactivates the image afterwards, so the black screen
        // stays up until the scene loads.
        while (t < duration)
        {
            t += Time.deltaTime;
            float ratio = Mathf.Clamp01(t / duration);
            c.a = Mathf.Lerp(from, to, ratio);
            target.color = c;
            yield return null;
        }

        c.a = to;
        target.color = c;
    }

    // =========================================
    // セーブ・ロード関連（PlayerPrefs使用）

    // ゲームの進行状況をPlayerPrefsに保存する
    public void SaveGame()
    {
        // Stores the five progress values. CurrentLevel is not saved, because LoadGame recomputes
        // it from affection.
        PlayerPrefs.SetInt(KEY_AFFECTION, affection);
        PlayerPrefs.SetInt(KEY_CURIOSITY, curiosity);
        PlayerPrefs.SetInt(KEY_AFFECTION_SOFTCAP, affectionSoftCap);
        PlayerPrefs.SetInt(KEY_CURIOSITY_SOFTCAP, curiositySoftCap);
        PlayerPrefs.SetInt(KEY_ELAPSED_DAYS, elapsedDays);
        // Writes the values to storage right away rather than leaving it to application exit.
        PlayerPrefs.Save();

        Debug.Log("CharacterManager: SaveGame 完了");
    }

    // PlayerPrefsからゲーム進行状況を復元する
    public void LoadGame()
    {
        // The affection key alone decides whether a save exists; the other values fall back to
        // their current in-memory values when their keys are absent.
        if (!PlayerPrefs.HasKey(KEY_AFFECTION))
        {
            Debug.Log("CharacterManager: セーブデータなし（LoadGame スキップ）");
            return;
        }

        // Loaded values are not clamped here. A loaded affection above the loaded cap stays as it
        // is until the next ChangeAffection pulls it down.
        affection = PlayerPrefs.GetInt(KEY_AFFECTION, affection);
        curiosity = PlayerPrefs.GetInt(KEY_CURIOSITY, curiosity);
        affectionSoftCap = PlayerPrefs.GetInt(KEY_AFFECTION_SOFTCAP, affectionSoftCap);
        curiositySoftCap = PlayerPrefs.GetInt(KEY_CURIOSITY_SOFTCAP, curiositySoftCap);
        elapsedDays = PlayerPrefs.GetInt(KEY_ELAPSED_DAYS, elapsedDays);

        // 読み込んだ好感度からレベルを再計算してセリフも更新
        UpdateAffectionLevel();
        // Runs after UpdateAffectionLevel, so the start line matches the loaded level; it also
        // resets the standing picture and shows the normal UI.
        ResetToStartDialogue();

        // UI表示の反映（好感度ゲージ・好奇心ゲージ・Day表示・ボタン一括）
        if (talkUIController != null)
        {
            // The controller is given this object to rebuild its buttons from the new status, and
            // then refreshes the rest of its UI.
            talkUIController.RefreshButtonsByStatus(this);
            talkUIController.RefreshUIAfterLoad();
        }

        Debug.Log("CharacterManager: LoadGame 完了");
        // Checked last, so loading a save at or past demoEndDay starts the ending right after the
        // UI has been refreshed.
        TryStartDemoEnd();
    }

    // セーブデータをすべて削除する
    public void DeleteSaveData()
    {
        // Removes only the five keys. Affection, curiosity, the caps and the day count in memory
        // keep their values.
        PlayerPrefs.DeleteKey(KEY_AFFECTION);
        PlayerPrefs.DeleteKey(KEY_CURIOSITY);
        PlayerPrefs.DeleteKey(KEY_AFFECTION_SOFTCAP);
        PlayerPrefs.DeleteKey(KEY_CURIOSITY_SOFTCAP);
        PlayerPrefs.DeleteKey(KEY_ELAPSED_DAYS);

        Debug.Log("CharacterManager: セーブデータ削除完了");
    }


    // 立ち絵を変えるやつ
    private void ChangeCharacterSprite(Sprite sprite)
    {
        // A null sprite or a missing image leaves the current picture unchanged.
        if (characterImage != null && sprite != null)
        {
            characterImage.sprite = sprite;
        }
    }
}
