/*
 * Inspector-editable pair: a zero-based line index and its flash count.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
  
[System.Serializable]
public class SituationFlashSetting
{
    [Tooltip("どの行でフラッシュさせるか（0始まり）")]
    public int lineIndex;

    [Tooltip("この行で何回フラッシュさせるか")]
    public int flashCount = 1;
}
