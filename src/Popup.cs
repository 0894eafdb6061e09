/*
 * Base for popups. Enter fades the popup in and registers it with BackKeyManager as the current
 * popup, and Exit hides it and clears that registration. The CanvasRenderer is fetched on first
 * use and cached.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CanvasRenderer))]
public abstract class Popup : MonoBehaviour
{
    protected bool active = false;
    /// <summary>
    /// Setting Active goes through SetActive, so the GameObject is shown or hidden along with the
    /// flag.
    /// </summary>
    public bool Active { get { return active; } set { SetActive(value); } }
    protected void SetActive(bool a)
    {
        active = a;
        this.gameObject.SetActive(a);
    }


    protected CanvasRenderer canvasRenderer;
    public CanvasRenderer CanvasRenderer
    {
        get
        {
            if (canvasRenderer == null)
            {
                canvasRenderer = GetComponent<CanvasRenderer>();
            }
            return canvasRenderer;
        }
    }



    IEnumerator lazyFading(CanvasRenderer canvas)
    {
        float alpha = 0f;
        float speed = 1f;
        // Alpha rises by deltaTime each frame at speed 1, so the fade from 0 to 1 takes about one
        // second of game time.
        while (alpha < 1)
        {
            alpha += Time.deltaTime * speed;
            canvas.SetAlpha(alpha);
            yield return null;
        }
    }
    public void FadeIn(bool active)
    {
        CanvasRenderer.SetAlpha(0f);
        this.active = true;
        CanvasRenderer.gameObject.SetActive(true);
        StartCoroutine(lazyFading(CanvasRenderer));
    }

    public virtual void Enter(object data = null)
    {
        FadeIn(true);
        SingletonMono<BackKeyManager>.Instance.currentPopup = this;

    }

    public virtual void Exit()
    {
        // Going through the property deactivates the GameObject as well as clearing the flag.
        Active = false;
        SingletonMono<BackKeyManager>.Instance.currentPopup = null;
    }
}
