/*
 * Each frame, writes two level labels from the character manager: one maps the affection level
 * enum to 1–5, and the other sorts the curiosity value into 1–5 against configurable thresholds.
 */
using UnityEngine;
using TMPro;

public class StatusLevelUI : MonoBehaviour
{
    [Header("参照")]
    [SerializeField] private CharacterManager characterManager;

    [Header("レベル表示テキスト")]
    [SerializeField] private TextMeshProUGUI affectionLevelText;
    [SerializeField] private TextMeshProUGUI curiosityLevelText;

    [Header("好奇心レベルしきい値")]
    [SerializeField] private int curiosityLevel2Threshold = 25;
    [SerializeField] private int curiosityLevel3Threshold = 50;
    [SerializeField] private int curiosityLevel4Threshold = 75;
    [SerializeField] private int curiosityMaxThreshold = 100;

    private void Update()
    {
        if (characterManager == null) return;

        // ===== 好感度レベル =====
        if (affectionLevelText != null)
        {
            // Starts at 1, so an enum value outside the five cases shows as level 1.
            int level = 1;
            switch (characterManager.CurrentAffectionLevel)
            {
                case AffectionLevel.Level1: level = 1; break;
                case AffectionLevel.Level2: level = 2; break;
                case AffectionLevel.Level3: level = 3; break;
                case AffectionLevel.Level4: level = 4; break;
                case AffectionLevel.Max:    level = 5; break;
            }
            affectionLevelText.text = $"❤Lv.{level}";
        }

        // ===== 好奇心レベル =====
        if (curiosityLevelText != null)
        {
            int value = characterManager.Curiosity;
            int level = 1;

            // Thresholds are checked from highest down, so the first match wins: with the
            // defaults, 24 is level 1, 50 and 74 are level 3, 75 is level 4, and 100 or more is
            // level 5.
            if (value >= curiosityMaxThreshold)
                level = 5;
            else if (value >= curiosityLevel4Threshold)
                level = 4;
            else if (value >= curiosityLevel3Threshold)
                level = 3;
            else if (value >= curiosityLevel2Threshold)
                level = 2;
            else
                level = 1;

            curiosityLevelText.text = $"？Lv.{level}";
        }
    }
}
