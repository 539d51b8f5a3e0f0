/*
 * Drives an Image's fill amount from the character manager's curiosity value each frame, mapping
 * it to 0–1 between minValue and maxValue and easing the shown fill toward that target.
 */
using UnityEngine;
using UnityEngine.UI;

public class CuriosityGauge : MonoBehaviour
{
    [Header("参照")]
    [SerializeField] private CharacterManager characterManager;
    [SerializeField] private Image fillImage;

    [Header("ゲージ設定")]
    [SerializeField] private int minValue = 0;
    [SerializeField] private int maxValue = 100;
    [SerializeField] private float lerpSpeed = 5f;

    private float currentFill = 0f;

    void Reset()
    {
        if (fillImage == null)
        {
            fillImage = GetComponent<Image>();
        }
    }

    void Update()
    {
        if (characterManager == null || fillImage == null)
            return;

        int curiosity = characterManager.Curiosity;
        // InverseLerp clamps, so with the 0–100 defaults a curiosity of 40 gives 0.4 and 150 gives
        // a full 1.
        float targetFill = Mathf.InverseLerp(minValue, maxValue, curiosity);
        currentFill = Mathf.Lerp(currentFill, targetFill, Time.deltaTime * lerpSpeed);
        fillImage.fillAmount = currentFill;
    }
}
