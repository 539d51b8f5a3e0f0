/*
 * Returns to a title scene. A button press fades a full-screen Image from transparent to black
 * over fadeDuration, then waits for a new left click before loading the scene named by
 * titleSceneName. isReturning blocks repeat presses and is not cleared, because the scene load
 * ends the flow.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ReturnToTitleController : MonoBehaviour
{
    [Header("戻り先タイトルシーン名")]
    [SerializeField] private string titleSceneName = "Title";

    [Header("ブラックアウト用 Image（Canvas配下の全面黒）")]
    [SerializeField] private Image blackoutImage;

    [Header("フェード時間（秒）")]
    [SerializeField] private float fadeDuration = 2.5f;

    private bool isReturning;
    private Coroutine routine;

    // ←ボタン用
    public void OnTitleButtonPressed()
    {
        if (isReturning) return;

        if (blackoutImage == null)
        {
            Debug.LogError("ReturnToTitleController: blackoutImage が未設定です。");
            return;
        }

        routine = StartCoroutine(ReturnRoutine());
    }

    IEnumerator ReturnRoutine()
    {
        // Set before the first yield, so a press during the mouse-release wait is ignored.
        isReturning = true;

        // マウスを離すまで待つ（押しっぱなし誤爆防止）
        yield return new WaitUntil(() => !Input.GetMouseButton(0));

        // 透明→黒（時間で暗く）
        blackoutImage.gameObject.SetActive(true);
        // Starting at zero alpha makes the fade begin transparent, whatever alpha the image had
        // before.
        SetAlpha(blackoutImage, 0f);
        yield return FadeAlpha(blackoutImage, 0f, 1f, fadeDuration);

        // 完全に黒になってから「クリック」待ち
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        // タイトルへ
        SceneManager.LoadScene(titleSceneName);
    }

    IEnumerator FadeAlpha(Image img, float from, float to, float duration)
    {
        // A zero or negative duration sets the final alpha at once instead of dividing by it.
        if (duration <= 0f)
        {
            SetAlpha(img, to);
            yield break;
        }

        float t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            float p = Mathf.Clamp01(t / duration);
            float a = Mathf.Lerp(from, to, p);
            SetAlpha(img, a);
            yield return null;
        }
        SetAlpha(img, to);
    }

    void SetAlpha(Image img, float a)
    {
        Color c = img.color;
        c.a = a;
        img.color = c;
    }
}
