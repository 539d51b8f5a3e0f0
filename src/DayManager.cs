/*
 * Keeps a day counter and a per-day action budget, shows both in text labels, and runs a fade-out
 * and fade-in transition to the next day. OnLeaveRoomButtonPressed starts that transition, which
 * advances the day, refills actions and notifies the character manager and talk UI while the
 * screen is black. Other code spends actions through TryConsumeAction. Day and remaining actions
 * can be written to and read back from PlayerPrefs.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DayManager : MonoBehaviour
{
    [Header("日数設定")]
    [SerializeField] private int currentDay = 1;
    [SerializeField] private TextMeshProUGUI dayText;

    [Header("行動回数設定")]
    [SerializeField] private int maxActionsPerDay = 5;
    [SerializeField] private int actionsRemaining;
    [SerializeField] private TextMeshProUGUI actionCountText;

    [Header("フェード設定")]
    [SerializeField] private Image fadeImage;
    [SerializeField] private float fadeDuration = 1.5f;

    [Header("他のスクリプト(必要なら)")]
    [SerializeField] private CharacterManager characterManager;
    [SerializeField] private TalkUIController talkUIController;

    /// <summary>
    /// Blocks a second transition while one is running; it stays set through both fades.
    /// </summary>
    private bool isTransitioning = false;

    private void Start()
    {
        ResetActions();
        UpdateDayText();

        if (fadeImage != null)
        {
            SetFadeAlpha(0f);
            fadeImage.raycastTarget = false;
        }
    }

    // ボタン用
    public void OnLeaveRoomButtonPressed()
    {
        if (isTransitioning) return;
        StartCoroutine(GoToNextDayRoutine());
    }

    private IEnumerator GoToNextDayRoutine()
    {
        isTransitioning = true;

        // While it is a raycast target, the overlay catches clicks, so buttons underneath get none
        // during the transition.
        if (fadeImage != null)
            fadeImage.raycastTarget = true;

        yield return StartCoroutine(Fade(0f, 1f));

        // Day state changes only after the fade-out finishes, so the updates happen behind the
        // opaque overlay.
        currentDay++;
        UpdateDayText();

        if (characterManager != null)
        {
            characterManager.AddDay(1);
        }

        ResetActions();

        if (characterManager != null)
        {
            characterManager.ResetToStartDialogue();
        }

        if (talkUIController != null)
        {
            talkUIController.OnNewDayStarted();
        }

        yield return new WaitForSeconds(0.3f);

        yield return StartCoroutine(Fade(1f, 0f));

        if (fadeImage != null)
            fadeImage.raycastTarget = false;

        isTransitioning = false;
    }

    private void UpdateDayText()
    {
        if (dayText != null)
        {
            dayText.text = $"{currentDay}日目";
        }
    }

    private void ResetActions()
    {
        actionsRemaining = maxActionsPerDay;
        UpdateActionText();
    }

    private void UpdateActionText()
    {
        if (actionCountText != null)
        {
            actionCountText.text = $"残り回数：{actionsRemaining}";
        }
    }

    public bool HasActionsRemaining()
    {
        return actionsRemaining > 0;
    }

    public bool TryConsumeAction()
    {
        // Returns false and changes nothing once the budget is spent; with 5 per day, the sixth
        // call in a day fails.
        if (actionsRemaining <= 0)
            return false;

        actionsRemaining--;
        UpdateActionText();
        return true;
    }

    private IEnumerator Fade(float from, float to)
    {
        if (fadeImage == null)
            yield break;

        float t = 0f;

        // If fadeDuration is zero or negative the loop is skipped, and the final SetFadeAlpha
        // jumps straight to the target; otherwise it pins the exact end value after the last
        // frame.
        while (t < fadeDuration)
        {
            t += Time.deltaTime;
            float progress = Mathf.Clamp01(t / fadeDuration);
            float alpha = Mathf.Lerp(from, to, progress);

            SetFadeAlpha(alpha);

            yield return null;
        }

        SetFadeAlpha(to);
    }

    private void SetFadeAlpha(float alpha)
    {
        if (fadeImage == null)
            return;

        Color c = fadeImage.color;
        c.a = alpha;
        fadeImage.color = c;
    }

    public int GetCurrentDay()
    {
        return currentDay;
    }

    // ==== セーブ／ロード ====
    private const string KEY_DAY = "DM_CurrentDay";
    private const string KEY_ACTIONS = "DM_ActionsRemaining";

    public void SaveDayData()
    {
        PlayerPrefs.SetInt(KEY_DAY, currentDay);
        PlayerPrefs.SetInt(KEY_ACTIONS, actionsRemaining);
        PlayerPrefs.Save();
        Debug.Log("DayManager: SaveDayData 完了");
    }

    public void LoadDayData()
    {
        // With no saved day, the current values are kept as they are.
        if (!PlayerPrefs.HasKey(KEY_DAY))
        {
            Debug.Log("DayManager: セーブデータなし（LoadDayData スキップ）");
            return;
        }

        currentDay = PlayerPrefs.GetInt(KEY_DAY, currentDay);
        // If only the day key exists, actions fall back to a full day's budget.
        actionsRemaining = PlayerPrefs.GetInt(KEY_ACTIONS, maxActionsPerDay);

        UpdateDayText();
        UpdateActionText();

        Debug.Log("DayManager: LoadDayData 完了");
    }

    public void DeleteDayData()
    {
        PlayerPrefs.DeleteKey(KEY_DAY);
        PlayerPrefs.DeleteKey(KEY_ACTIONS);
        Debug.Log("DayManager: セーブデータ削除完了");
    }
}
