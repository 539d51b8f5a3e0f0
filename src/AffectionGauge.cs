/*
 * Each frame reads the manager's affection, normalizes it between the configured bounds and eases
 * the displayed fill toward that value, so jumps in affection animate smoothly.
 */
using UnityEngine;
using UnityEngine.UI;

public class AffectionGauge : MonoBehaviour
{
    [Header("参照")]
    [SerializeField] private CharacterManager characterManager;  // 好感度を持つManager
    [SerializeField] private Image fillImage;                    // 緑ゲージ（FilledのImage）

    [Header("ゲージ設定")]
    [SerializeField] private int minValue = 0;      // ゲージの最小値
    [SerializeField] private int maxValue = 100;    // ゲージの最大値
    /// <summary>
    /// Scales deltaTime to give the share of the remaining gap closed each frame: at 60 fps and 5,
    /// about 8%; Lerp clamps t at 1, so long frames snap to the target.
    /// </summary>
    [SerializeField] private float lerpSpeed = 5f;  // ぬー…っとする速さ

    private float currentFill = 0f;  // いま画面に表示している Fill の量

    private void Reset()
    {
        // Inspector で追加したときに自動で参照を入れておく
        if (fillImage == null)
        {
            fillImage = GetComponent<Image>();
        }
    }

    private void Update()
    {
        if (characterManager == null || fillImage == null) return;

        // InverseLerp clamps, so with bounds 0–100 an affection of 150 fills fully, -10 empties,
        // and equal bounds give 0.
        int current = characterManager.Affection;

        // 現在値を 0〜1 に正規化（min〜max）
        float target = Mathf.InverseLerp(minValue, maxValue, current);

        // ぬー…っと補間
        currentFill = Mathf.Lerp(currentFill, target, Time.deltaTime * lerpSpeed);

        // Image の Filled に反映
        fillImage.fillAmount = currentFill;
    }
}
