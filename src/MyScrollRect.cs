using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// ScrollRect that tells the HorizontalScrollSnap on its object about drags, so it can snap to a
/// page once the drag ends.
/// </summary>
public class MyScrollRect : ScrollRect
{
    private HorizontalScrollSnap snap;

    private HorizontalScrollSnap Snap
    {
        get
        {
            if (snap == null)
                snap = GetComponent<HorizontalScrollSnap>();
            return snap;
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        if (Snap != null)
            Snap.OnDrag();
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        if (Snap != null)
            Snap.DragEnd();
    }
}
