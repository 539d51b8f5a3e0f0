/*
 * Letterboxes or pillarboxes the camera every frame so its viewport keeps a 16:9 shape centred in
 * the window.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FixedAspectCamera : MonoBehaviour
{
    private Camera cam;
    private float targetAspect = 16f / 9f;

    void Awake()
    {
        cam = GetComponent<Camera>();
        UpdateViewport();
    }

    void Update()
    {
        UpdateViewport();
    }

    void UpdateViewport()
    {
        float windowAspect = (float)Screen.width / Screen.height;
        // A 4:3 window gives 1.333 / 1.778 = 0.75, so the viewport is 0.75 tall at y 0.125; a 21:9
        // window gives about 1.31, so the width is about 0.76 at x about 0.12.
        float scaleHeight = windowAspect / targetAspect;

        if (scaleHeight < 1f)
        {
            // 上下に黒帯
            Rect r = cam.rect;
            r.width = 1f;
            r.height = scaleHeight;
            r.x = 0f;
            r.y = (1f - scaleHeight) / 2f;
            cam.rect = r;
        }
        else
        {
            // 左右に黒帯
            float scaleWidth = 1f / scaleHeight;
            Rect r = cam.rect;
            r.width = scaleWidth;
            r.height = 1f;
            r.x = (1f - scaleWidth) / 2f;
            r.y = 0f;
            cam.rect = r;
        }
    }
}
