/*
 * Drives a button menu for interacting with a character: a row of main buttons, three three-button
 * sub-menus, a four-button situation sub-menu, and a locked state when the day's actions run out.
 * Opening a sub-menu from a main button only checks that actions remain. Picking a sub-option or a
 * lift-up button spends one action through dayManager, forwards the choice to characterManager,
 * and hides the buttons. StartOrRestartAutoReturn then waits for typing to finish plus
 * autoReturnTime, after which the next left click restores the main buttons. The isSelecting
 * flags, the coroutine handle and isWaitingReturnClick are shared state that each Show or Hide
 * path resets together.
 */
using UnityEngine;

public class TalkUIController : MonoBehaviour
{
    [Header("メインボタン")]
    [SerializeField] private GameObject talkButton;
    [SerializeField] private GameObject gameButton;
    [SerializeField] private GameObject skinshipButton;
    [SerializeField] private GameObject loveButton;
    [SerializeField] private GameObject liftUpButton1;
    [SerializeField] private GameObject liftUpButton2;

    [Header("トーク用ボタン")]
    [SerializeField] private GameObject topicButton1;
    [SerializeField] private GameObject topicButton2;
    [SerializeField] private GameObject topicButton3;

    [Header("ゲーム用ボタン")]
    [SerializeField] private GameObject genreButton1;
    [SerializeField] private GameObject genreButton2;
    [SerializeField] private GameObject genreButton3;

    [Header("スキンシップ用ボタン")]
    [SerializeField] private GameObject skinButton1;
    [SerializeField] private GameObject skinButton2;
    [SerializeField] private GameObject skinButton3;

    [Header("ラブ用シチュエーションボタン")]
    [SerializeField] private GameObject situationButton1;
    [SerializeField] private GameObject situationButton2;
    [SerializeField] private GameObject situationButton3;
    [SerializeField] private GameObject situationButton4;

    [Header("キャラ制御スクリプト")]
    [SerializeField] private CharacterManager characterManager;

    [Header("日数・行動管理")]
    [SerializeField] private DayManager dayManager;

    [Header("戻り待ち時間（秒）")]
    [SerializeField] private float autoReturnTime = 3f;

    /// <summary>
    /// At most one of these four flags is true at a time, because each Show method sets its own and
    /// clears the others. Update reads them so that a right click returns from whichever sub-menu
    /// is open.
    /// </summary>
    private bool isSelectingTopic;
    private bool isSelectingGenre;
    private bool isSelectingSkin;
    private bool isSelectingLovePlay;

    /// <summary>
    /// Holds the running wait from StartOrRestartAutoReturn, or null when none runs; every path
    /// that stops it also nulls it, and the coroutine nulls it itself on completion.
    /// </summary>
    private Coroutine autoReturnCoroutine;
    /// <summary>
    /// Becomes true only when the auto-return wait has finished; until then left clicks are
    /// ignored, so the player cannot skip back to the main buttons mid-dialogue.
    /// </summary>
    private bool isWaitingReturnClick;

    private void Start()
    {
        // ShowMainButtons also resets the character's dialogue, so the scene opens on the start
        // dialogue.
        ShowMainButtons();
    }

    private void Update()
    {
        // Right click cancels an open sub-menu without spending an action, because opening it
        // never consumed one.
        if (isSelectingTopic || isSelectingGenre || isSelectingSkin || isSelectingLovePlay)
        {
            if (Input.GetMouseButtonDown(1))
            {
                ShowMainButtons();
            }
        }

        // Any left click anywhere counts here, not just a click on a button; the flag is cleared
        // first so the return fires once.
        if (isWaitingReturnClick && Input.GetMouseButtonDown(0))
        {
            isWaitingReturnClick = false;
            ShowMainButtons();
        }
    }

    public void OnNewDayStarted()
    {
        isWaitingReturnClick = false;
        // Unlike RefreshUIAfterLoad, this path does not check remaining actions, so it always
        // reopens the main buttons.
        ShowMainButtons();
    }

    /// <summary>
    /// Locks the UI: every button is hidden and every flag cleared, so neither Update branch can
    /// reopen anything. Only an outside call to ShowMainButtons, OnNewDayStarted or
    /// RefreshUIAfterLoad brings buttons back.
    /// </summary>
    private void HandleNoAction()
    {
        if (characterManager != null)
        {
            characterManager.OnNoActionRemaining();
        }

        if (talkButton != null) talkButton.SetActive(false);
        if (gameButton != null) gameButton.SetActive(false);
        if (skinshipButton != null) skinshipButton.SetActive(false);
        if (loveButton != null) loveButton.SetActive(false);
        if (liftUpButton1 != null) liftUpButton1.SetActive(false);
        if (liftUpButton2 != null) liftUpButton2.SetActive(false);

        HideTopicButtons();
        HideGenreButtons();
        HideSkinButtons();

        if (situationButton1 != null) situationButton1.SetActive(false);
        if (situationButton2 != null) situationButton2.SetActive(false);
        if (situationButton3 != null) situationButton3.SetActive(false);
        if (situationButton4 != null) situationButton4.SetActive(false);

        isSelectingTopic = false;
        isSelectingGenre = false;
        isSelectingSkin = false;
        isSelectingLovePlay = false;

        // Stopping the wait here keeps it from later setting isWaitingReturnClick, which would let
        // a left click reopen the main buttons after the lock.
        if (autoReturnCoroutine != null)
        {
            StopCoroutine(autoReturnCoroutine);
            autoReturnCoroutine = null;
        }

        isWaitingReturnClick = false;
    }

    /// <summary>
    /// Returns true when an action was spent, or when no dayManager is assigned, which makes
    /// actions unlimited. On false the UI is already locked and callers return without notifying
    /// the character. Example: with one action left, the first pick consumes it and proceeds; the
    /// next pick fails and locks.
    /// </summary>
    private bool ConsumeActionOrHandleNoAction()
    {
        if (dayManager == null) return true;

        if (!dayManager.TryConsumeAction())
        {
            HandleNoAction();
            return false;
        }

        return true;
    }

    private void UpdateLoveButtonVisibility()
    {
        // If either reference is missing the love button keeps whatever active state it had.
        if (loveButton == null || characterManager == null) return;
        loveButton.SetActive(characterManager.IsLoveUnlocked);
    }

    private void UpdateSituationButtonsVisibility()
    {
        if (characterManager == null)
        {
            if (situationButton1 != null) situationButton1.SetActive(false);
            if (situationButton2 != null) situationButton2.SetActive(false);
            if (situationButton3 != null) situationButton3.SetActive(false);
            if (situationButton4 != null) situationButton4.SetActive(false);
            return;
        }

        // Each situation button mirrors its own unlock flag, so unlocking situation 2 alone shows
        // only button 2.
        if (situationButton1 != null) situationButton1.SetActive(characterManager.IsSituation1Unlocked);
        if (situationButton2 != null) situationButton2.SetActive(characterManager.IsSituation2Unlocked);
        if (situationButton3 != null) situationButton3.SetActive(characterManager.IsSituation3Unlocked);
        if (situationButton4 != null) situationButton4.SetActive(characterManager.IsSituation4Unlocked);
    }

    /// <summary>
    /// A null argument keeps the current character and only re-reads its status. Situation buttons
    /// are refreshed only while that sub-menu is open, and the love button only while the main
    /// buttons are shown, so they do not pop up over another menu, the auto-return or the lock.
    /// </summary>
    public void RefreshButtonsByStatus(CharacterManager cm)
    {
        if (cm != null)
        {
            characterManager = cm;
        }

        // talkButton's active state stands in for "main buttons shown"; when talkButton is
        // unassigned the love button is refreshed every time.
        if (talkButton == null || talkButton.activeSelf)
        {
            UpdateLoveButtonVisibility();
        }

        if (isSelectingLovePlay)
        {
            UpdateSituationButtonsVisibility();
        }
    }

    // ===== メインボタン =====
    public void OnTalkButtonClicked()
    {
        // Only checks, does not consume: the action is charged when a topic is picked, so opening
        // and then right-click cancelling costs nothing.
        if (dayManager != null && !dayManager.HasActionsRemaining())
        {
            HandleNoAction();
            return;
        }

        // The sub-menu is shown before the character is notified, so the character reacts with the
        // new buttons already on screen.
        ShowTopicButtons();

        if (characterManager != null)
        {
            characterManager.OnTalkButtonPressed();
        }
    }

    public void OnGameButtonClicked()
    {
        if (dayManager != null && !dayManager.HasActionsRemaining())
        {
            HandleNoAction();
            return;
        }

        // Same order as the talk button: show the genres first, then notify the character.
        ShowGenreButtons();

        if (characterManager != null)
        {
            characterManager.OnGameButtonPressed();
        }
    }

    public void OnSkinshipButtonClicked()
    {
        if (dayManager != null && !dayManager.HasActionsRemaining())
        {
            HandleNoAction();
            return;
        }

        // Same check-then-show order as the other main buttons; skinship costs its action only
        // when a skin option is picked.
        ShowSkinButtons();

        if (characterManager != null)
        {
            characterManager.OnSkinshipButtonPressed();
        }
    }

    public void OnLoveButtonClicked()
    {
        if (dayManager != null && !dayManager.HasActionsRemaining())
        {
            HandleNoAction();
            return;
        }

        // Situation buttons appear only as far as they are unlocked; with none unlocked this shows
        // an empty sub-menu that right click can leave.
        ShowSituationButtons();

        if (characterManager != null)
        {
            characterManager.OnLoveButtonPressed();
        }
    }

    public void OnLiftUpButton1Clicked()
    {
        // Lift-up has no sub-menu, so it spends its action immediately, unlike the other main
        // buttons.
        if (!ConsumeActionOrHandleNoAction()) return;

        if (talkButton != null) talkButton.SetActive(false);
        if (gameButton != null) gameButton.SetActive(false);
        if (skinshipButton != null) skinshipButton.SetActive(false);
        if (loveButton != null) loveButton.SetActive(false);
        if (liftUpButton1 != null) liftUpButton1.SetActive(false);
        if (liftUpButton2 != null) liftUpButton2.SetActive(false);

        if (characterManager != null)
        {
            characterManager.OnLiftUp1ButtonPressed();
        }

        // The main buttons stay hidden until the wait ends and the player left-clicks.
        StartOrRestartAutoReturn();
    }

    public void OnLiftUpButton2Clicked()
    {
        // Same flow as lift-up 1: spend first, hide the main buttons, notify, then wait.
        if (!ConsumeActionOrHandleNoAction()) return;

        if (talkButton != null) talkButton.SetActive(false);
        if (gameButton != null) gameButton.SetActive(false);
        if (skinshipButton != null) skinshipButton.SetActive(false);
        if (loveButton != null) loveButton.SetActive(false);
        if (liftUpButton1 != null) liftUpButton1.SetActive(false);
        if (liftUpButton2 != null) liftUpButton2.SetActive(false);

        if (characterManager != null)
        {
            characterManager.OnLiftUp2ButtonPressed();
        }

        StartOrRestartAutoReturn();
    }

    // ===== トークボタン =====
    public void OnTopicButton1Clicked()
    {
        // The action is spent before notifying the character, so a failed spend leaves the
        // character untouched and the UI locked.
        if (!ConsumeActionOrHandleNoAction()) return;

        if (characterManager != null)
        {
            characterManager.OnTopic1ButtonPressed();
        }

        OnTopicSelectedCommon();
    }

    public void OnTopicButton2Clicked()
    {
        if (!ConsumeActionOrHandleNoAction()) return;

        if (characterManager != null)
        {
            characterManager.OnTopic2ButtonPressed();
        }

        OnTopicSelectedCommon();
    }

    public void OnTopicButton3Clicked()
    {
        if (!ConsumeActionOrHandleNoAction()) return;

        if (characterManager != null)
        {
            characterManager.OnTopic3ButtonPressed();
        }

        OnTopicSelectedCommon();
    }

    /// <summary>
    /// Clearing isSelectingTopic stops right click from jumping back during the reply; only the
    /// timed left click returns.
    /// </summary>
    private void OnTopicSelectedCommon()
    {
        HideTopicButtons();
        isSelectingTopic = false;
        StartOrRestartAutoReturn();
    }

    // ===== ゲームボタン =====
    public void OnGenreButton1Clicked()
    {
        // Genre picks follow the topic flow: spend, notify, then hide and wait.
        if (!ConsumeActionOrHandleNoAction()) return;

        if (characterManager != null)
        {
            characterManager.OnGenre1ButtonPressed();
        }

        OnGenreSelectedCommon();
    }

    public void OnGenreButton2Clicked()
    {
        if (!ConsumeActionOrHandleNoAction()) return;

        if (characterManager != null)
        {
            characterManager.OnGenre2ButtonPressed();
        }

        OnGenreSelectedCommon();
    }

    public void OnGenreButton3Clicked()
    {
        if (!ConsumeActionOrHandleNoAction()) return;

        if (characterManager != null)
        {
            characterManager.OnGenre3ButtonPressed();
        }

        OnGenreSelectedCommon();
    }

    /// <summary>
    /// Mirrors OnTopicSelectedCommon for the genre sub-menu.
    /// </summary>
    private void OnGenreSelectedCommon()
    {
        HideGenreButtons();
        isSelectingGenre = false;
        StartOrRestartAutoReturn();
    }

    // ===== スキンシップボタン =====
    public void OnSkinButton1Clicked()
    {
        // Skin picks follow the same spend, notify, hide-and-wait flow.
        if (!ConsumeActionOrHandleNoAction()) return;

        if (characterManager != null)
        {
            characterManager.OnSkin1ButtonPressed();
        }

        OnSkinSelectedCommon();
    }

    public void OnSkinButton2Clicked()
    {
        if (!ConsumeActionOrHandleNoAction()) return;

        if (characterManager != null)
        {
            characterManager.OnSkin2ButtonPressed();
        }

        OnSkinSelectedCommon();
    }

    public void OnSkinButton3Clicked()
    {
        if (!ConsumeActionOrHandleNoAction()) return;

        if (characterManager != null)
        {
            characterManager.OnSkin3ButtonPressed();
        }

        OnSkinSelectedCommon();
    }

    /// <summary>
    /// Mirrors OnTopicSelectedCommon for the skin sub-menu.
    /// </summary>
    private void OnSkinSelectedCommon()
    {
        HideSkinButtons();
        isSelectingSkin = false;
        StartOrRestartAutoReturn();
    }

    // ===== ラブ用シチュボタン =====
    public void OnSituationButton1Clicked()
    {
        // The unlock check comes before the spend, so clicking a locked situation costs no action.
        // No auto-return starts and isSelectingLovePlay stays true, so the sub-menu remains open
        // and only right click leaves it.
        if (characterManager == null) return;
        if (!characterManager.IsSituation1Unlocked) return;
        if (!ConsumeActionOrHandleNoAction()) return;

        characterManager.OnLoveSituation1ButtonPressed();
    }

    public void OnSituationButton2Clicked()
    {
        // Same guard order as situation 1: character present, then unlocked, then spend.
        if (characterManager == null) return;
        if (!characterManager.IsSituation2Unlocked) return;
        if (!ConsumeActionOrHandleNoAction()) return;

        characterManager.OnLoveSituation2ButtonPressed();
    }

    public void OnSituationButton3Clicked()
    {
        // Same guard order: a locked situation returns before any action is spent.
        if (characterManager == null) return;
        if (!characterManager.IsSituation3Unlocked) return;
        if (!ConsumeActionOrHandleNoAction()) return;

        characterManager.OnLoveSituation3ButtonPressed();
    }

    public void OnSituationButton4Clicked()
    {
        // Same guard order as the other situation buttons.
        if (characterManager == null) return;
        if (!characterManager.IsSituation4Unlocked) return;
        if (!ConsumeActionOrHandleNoAction()) return;

        characterManager.OnLoveSituation4ButtonPressed();
    }

    /// <summary>
    /// Unlike the other Show methods, the situation buttons are shown per unlock flag rather than
    /// all at once.
    /// </summary>
    private void ShowSituationButtons()
    {
        if (talkButton != null) talkButton.SetActive(false);
        if (gameButton != null) gameButton.SetActive(false);
        if (skinshipButton != null) skinshipButton.SetActive(false);
        if (loveButton != null) loveButton.SetActive(false);
        if (liftUpButton1 != null) liftUpButton1.SetActive(false);
        if (liftUpButton2 != null) liftUpButton2.SetActive(false);

        HideTopicButtons();
        HideGenreButtons();
        HideSkinButtons();

        UpdateSituationButtonsVisibility();

        isSelectingTopic = false;
        isSelectingGenre = false;
        isSelectingSkin = false;
        isSelectingLovePlay = true;
        // Clearing a pending return click keeps a later left click from closing the sub-menu just
        // opened.
        isWaitingReturnClick = false;
    }

    // ===== 戻り処理 =====
    private void StartOrRestartAutoReturn()
    {
        // A pending return click is cancelled so the new wait has to finish before the player can
        // return.
        isWaitingReturnClick = false;

        // Stopping the earlier wait keeps two coroutines from racing to set isWaitingReturnClick.
        if (autoReturnCoroutine != null)
        {
            StopCoroutine(autoReturnCoroutine);
        }

        autoReturnCoroutine = StartCoroutine(AutoReturnCoroutine());
    }

    /// <summary>
    /// The delay counts from when typing ends, not from the click. Example: with autoReturnTime 3
    /// and a 2-second line, the return click is accepted about 5 seconds after the choice.
    /// </summary>
    private System.Collections.IEnumerator AutoReturnCoroutine()
    {
        if (characterManager != null)
        {
            yield return characterManager.WaitUntilTypingFinished();
        }

        yield return new WaitForSeconds(autoReturnTime);

        isWaitingReturnClick = true;
        // Nulling the handle here means later StopCoroutine calls skip a wait that has already
        // ended.
        autoReturnCoroutine = null;
    }

    /// <summary>
    /// Resets the whole menu to its idle state. It shows the main buttons without checking
    /// remaining actions; RefreshUIAfterLoad makes that check before choosing this path.
    /// </summary>
    public void ShowMainButtons()
    {
        if (talkButton != null) talkButton.SetActive(true);
        if (gameButton != null) gameButton.SetActive(true);
        if (skinshipButton != null) skinshipButton.SetActive(true);
        if (liftUpButton1 != null) liftUpButton1.SetActive(true);
        if (liftUpButton2 != null) liftUpButton2.SetActive(true);

        // The love button follows its unlock flag instead of being forced on like the other main
        // buttons.
        UpdateLoveButtonVisibility();

        HideTopicButtons();
        HideGenreButtons();
        HideSkinButtons();

        if (situationButton1 != null) situationButton1.SetActive(false);
        if (situationButton2 != null) situationButton2.SetActive(false);
        if (situationButton3 != null) situationButton3.SetActive(false);
        if (situationButton4 != null) situationButton4.SetActive(false);

        isSelectingTopic = false;
        isSelectingGenre = false;
        isSelectingSkin = false;
        isSelectingLovePlay = false;
        isWaitingReturnClick = false;

        // The wait is stopped so it cannot later arm a return click while the main buttons are
        // already up.
        if (autoReturnCoroutine != null)
        {
            StopCoroutine(autoReturnCoroutine);
            autoReturnCoroutine = null;
        }

        if (characterManager != null)
        {
            // Runs on every return to the main buttons, including Start, new day and load.
            characterManager.ResetToStartDialogue();
        }
    }

    // ===== 分岐ボタン =====
    private void ShowTopicButtons()
    {
        if (talkButton != null) talkButton.SetActive(false);
        if (gameButton != null) gameButton.SetActive(false);
        if (skinshipButton != null) skinshipButton.SetActive(false);
        if (loveButton != null) loveButton.SetActive(false);
        if (liftUpButton1 != null) liftUpButton1.SetActive(false);
        if (liftUpButton2 != null) liftUpButton2.SetActive(false);

        if (topicButton1 != null) topicButton1.SetActive(true);
        if (topicButton2 != null) topicButton2.SetActive(true);
        if (topicButton3 != null) topicButton3.SetActive(true);

        HideGenreButtons();
        HideSkinButtons();

        if (situationButton1 != null) situationButton1.SetActive(false);
        if (situationButton2 != null) situationButton2.SetActive(false);
        if (situationButton3 != null) situationButton3.SetActive(false);
        if (situationButton4 != null) situationButton4.SetActive(false);

        isSelectingTopic = true;
        isSelectingGenre = false;
        isSelectingSkin = false;
        isSelectingLovePlay = false;
        // Clears a pending return click so a leftover left click does not close the topics at
        // once.
        isWaitingReturnClick = false;
    }

    private void ShowGenreButtons()
    {
        if (talkButton != null) talkButton.SetActive(false);
        if (gameButton != null) gameButton.SetActive(false);
        if (skinshipButton != null) skinshipButton.SetActive(false);
        if (loveButton != null) loveButton.SetActive(false);
        if (liftUpButton1 != null) liftUpButton1.SetActive(false);
        if (liftUpButton2 != null) liftUpButton2.SetActive(false);

        HideTopicButtons();

        if (genreButton1 != null) genreButton1.SetActive(true);
        if (genreButton2 != null) genreButton2.SetActive(true);
        if (genreButton3 != null) genreButton3.SetActive(true);

        HideSkinButtons();

        if (situationButton1 != null) situationButton1.SetActive(false);
        if (situationButton2 != null) situationButton2.SetActive(false);
        if (situationButton3 != null) situationButton3.SetActive(false);
        if (situationButton4 != null) situationButton4.SetActive(false);

        isSelectingTopic = false;
        isSelectingGenre = true;
        isSelectingSkin = false;
        isSelectingLovePlay = false;
        // Same reset of the return click as in ShowTopicButtons.
        isWaitingReturnClick = false;
    }

    private void ShowSkinButtons()
    {
        if (talkButton != null) talkButton.SetActive(false);
        if (gameButton != null) gameButton.SetActive(false);
        if (skinshipButton != null) skinshipButton.SetActive(false);
        if (loveButton != null) loveButton.SetActive(false);
        if (liftUpButton1 != null) liftUpButton1.SetActive(false);
        if (liftUpButton2 != null) liftUpButton2.SetActive(false);

        HideTopicButtons();
        HideGenreButtons();

        if (skinButton1 != null) skinButton1.SetActive(true);
        if (skinButton2 != null) skinButton2.SetActive(true);
        if (skinButton3 != null) skinButton3.SetActive(true);

        if (situationButton1 != null) situationButton1.SetActive(false);
        if (situationButton2 != null) situationButton2.SetActive(false);
        if (situationButton3 != null) situationButton3.SetActive(false);
        if (situationButton4 != null) situationButton4.SetActive(false);

        isSelectingTopic = false;
        isSelectingGenre = false;
        isSelectingSkin = true;
        isSelectingLovePlay = false;
        // Same reset of the return click as in ShowTopicButtons.
        isWaitingReturnClick = false;
    }

    /// <summary>
    /// Each Hide helper skips unassigned buttons, so leaving a slot empty in the Inspector is
    /// allowed.
    /// </summary>
    private void HideTopicButtons()
    {
        if (topicButton1 != null) topicButton1.SetActive(false);
        if (topicButton2 != null) topicButton2.SetActive(false);
        if (topicButton3 != null) topicButton3.SetActive(false);
    }

    private void HideGenreButtons()
    {
        if (genreButton1 != null) genreButton1.SetActive(false);
        if (genreButton2 != null) genreButton2.SetActive(false);
        if (genreButton3 != null) genreButton3.SetActive(false);
    }

    private void HideSkinButtons()
    {
        if (skinButton1 != null) skinButton1.SetActive(false);
        if (skinButton2 != null) skinButton2.SetActive(false);
        if (skinButton3 != null) skinButton3.SetActive(false);
    }

    public void RefreshUIAfterLoad()
    {
        // All transient state is cleared first, so nothing from before the load can return or lock
        // the UI afterwards.
        isWaitingReturnClick = false;

        if (autoReturnCoroutine != null)
        {
            StopCoroutine(autoReturnCoroutine);
            autoReturnCoroutine = null;
        }

        isSelectingTopic = false;
        isSelectingGenre = false;
        isSelectingSkin = false;
        isSelectingLovePlay = false;

        // Chooses between the lock and the main buttons from the loaded action count. Example: a
        // save with zero actions left opens straight into the locked state.
        if (dayManager != null && !dayManager.HasActionsRemaining())
        {
            HandleNoAction();
        }
        else
        {
            ShowMainButtons();
        }
    }
}
