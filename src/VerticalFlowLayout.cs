/*
 * Stacks the active children in sibling order: downward for top or middle alignment, upward for
 * bottom alignment. Each child's horizontal place comes from the alignment flags. SizeThatFits
 * keeps the current width and sets the height to the summed child heights plus the gaps.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VerticalFlowLayout : FlowLayout
{
    float HorizontalPositionForChild(RectTransform r)
    {
        RectTransform me = (RectTransform)base.transform;

        // Returns the local x of the child's pivot so its edge touches the left or right padding,
        // or its centre sits on the container centre.
        if (isLeft)
            return -me.rect.width / 2f + r.rect.width * r.pivot.x + padding.left;
        else if (isCenter)
            return (r.pivot.x - 0.5f) * r.rect.width;
        else if (isRight)
            return me.rect.width / 2f - r.rect.width * (1 - r.pivot.x) - padding.right;
        return 0f;
    }

    float CalculateRequiredHeight()
    {
        var calculatedHeight = 0f;

        var numberOfActiveChildren = 0;
        foreach (RectTransform r in base.transform)
        {
            if (r.gameObject.activeInHierarchy)
            {
                // Heights are unscaled and no padding is added, so the required height is the
                // content height only.
                calculatedHeight += r.rect.height;
                ++numberOfActiveChildren;
            }
        }

        calculatedHeight += (numberOfActiveChildren - 1) * this.spacing;

        return calculatedHeight;
    }

    public override Vector2 SizeThatFits()
    {
        Vector2 newSize = ((RectTransform)base.transform).rect.size;

        newSize.y = CalculateRequiredHeight();

        return newSize;
    }

    protected override void UpdateLayout()
    {
        RectTransform me = (RectTransform)base.transform;

        if (isTop)
        {
            // Starts at the top edge less padding. Each pivot sits (1 - pivot.y) of the child's
            // height below the running top edge.
            float lastChildY = me.rect.height / 2f - padding.top;
            foreach (RectTransform r in base.transform)
            {
                if (r.gameObject.activeInHierarchy)
                {
                    Rect cr = r.rect;
                    float positionX = HorizontalPositionForChild(r);
                    float positionY = lastChildY - cr.height * (1f - r.pivot.y);
                    r.localPosition = new Vector3(positionX, positionY);
                    lastChildY -= cr.height + this.spacing;
                }
            }
        }
        else if (isMiddle)
        {
            // Centres the stack by starting half the required height above centre; padding is
            // ignored. Example: children 20 and 30 high with spacing 10 need 60, so the first top
            // edge is at 30 and its centre pivot lands at 20.
            float lastChildY = CalculateRequiredHeight() / 2f;
            foreach (RectTransform r in base.transform)
            {
                if (r.gameObject.activeInHierarchy)
                {
                    Rect cr = r.rect;
                    float positionX = HorizontalPositionForChild(r);
                    float positionY = lastChildY - cr.height * (1f - r.pivot.y);
                    r.localPosition = new Vector3(positionX, positionY);
                    lastChildY -= cr.height + this.spacing;
                }
            }
        }
        else if (isBottom)
        {
            // Walks upward from the bottom padding, so the first sibling ends up lowest.
            float lastChildY = -me.rect.height / 2f + padding.bottom;
            foreach (RectTransform r in base.transform)
            {
                if (r.gameObject.activeInHierarchy)
                {
                    Rect cr = r.rect;
                    float positionX = HorizontalPositionForChild(r);
                    float positionY = lastChildY + cr.height * r.pivot.y;
                    r.localPosition = new Vector3(positionX, positionY);
                    lastChildY += cr.height + this.spacing;
                }
            }
        }

    }
}
