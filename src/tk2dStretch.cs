/*
 * Scales its object uniformly so the renderer bounds of it and its children cover the tk2d
 * camera's screen extents, letting the overshooting axis spill past the screen; Start applies this
 * once.
 */
using UnityEngine;

public class tk2dStretch : MonoBehaviour {

    public tk2dCamera cam;
    void Start()
    {
        StretchScale();
    }
    public void StretchScale()
    {
        // Reset first so bounds are measured at unit scale and repeated calls do not compound.
        gameObject.transform.localScale = Vector3.one;
        Bounds pBound = GetRenderBound(gameObject);
        Rect screenExtent = cam.ScreenExtents;

        float hRatio = pBound.size.x / pBound.size.y;
        float sRatio = screenExtent.width / screenExtent.height;

        // Example: bounds 20x10 (ratio 2) on a 16x9 screen (about 1.78). The bounds are wider, so
        // the scale becomes 9/10, giving 18x9.
        if (hRatio > sRatio)
        {
            transform.localScale = transform.localScale * (screenExtent.height / pBound.size.y);

        }
        else
        {
            transform.localScale = transform.localScale * (screenExtent.width / pBound.size.x);
        }
    }
    Bounds GetRenderBound(GameObject go)
    {
        Bounds pRet = new Bounds(go.transform.position, Vector3.zero);
        Renderer[] pRenders = go.GetComponentsInChildren<Renderer>();
        foreach (Renderer pRender in pRenders)
        {
            pRet.Encapsulate(pRender.bounds);
        }
        return pRet;
    }
}
