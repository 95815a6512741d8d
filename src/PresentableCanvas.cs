/*
 * On Awake, takes the next shared sorting order so that later canvases draw above earlier ones. It
 * also binds the canvas to the main camera, moves itself to last sibling, and adds a CanvasGroup
 * if none exists.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Canvas))]
public class PresentableCanvas : PresentableGameObject
{
    [HideInInspector]
    public CanvasGroup canvasGroup;
    protected virtual void Awake()
    {
        this.GetComponent<Canvas>().sortingOrder = LayerOrderTracker.NextOrderInLayer;
        this.GetComponent<Canvas>().worldCamera = Camera.main;
        this.transform.SetAsLastSibling();
        canvasGroup = this.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            this.canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
        }
    }

}
