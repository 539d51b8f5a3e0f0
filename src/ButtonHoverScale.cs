/*
 * Enlarges the object while the pointer is over it and restores it on exit or re-enable, always
 * scaling the size captured in Awake so repeated enters never compound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// 👇 EventTrigger ではなくインターフェースで受け取る
public class ButtonHoverScale : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private float scaleMultiplier = 1.1f;
    private Vector3 originalScale;

    void Awake()
    {
        // Awake で保存しておくと安全（最初から拡大されていても大丈夫）
        originalScale = transform.localScale;
    }

    // ボタンが非表示 → 表示になった瞬間に呼ばれる
    private void OnEnable()
    {
        // An object disabled while enlarged comes back at its base size.
        transform.localScale = originalScale;
    }

    // カーソルが乗ったとき
    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.localScale = originalScale * scaleMultiplier;
    }

    // カーソルが離れたとき
    public void OnPointerExit(PointerEventData eventData)
    {
        transform.localScale = originalScale;
    }
}
