/*
 * Places the active children of a RectTransform in one row, left to right in sibling order, using
 * the alignment flags, padding and spacing inherited from FlowLayout. CalculateRequiredWidth sums
 * the scaled child widths, the gaps and both paddings. That total sets where the row starts and
 * what SizeThatFits reports. Each child's y comes from the vertical alignment alone.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HorizontalFlowLayout : FlowLayout
{
    float VerticalPositionForChild(RectTransform r)
    {
        RectTransform me = (RectTransform)base.transform;

        // Returns the local y of the child's pivot so its edge touches the top or bottom padding,
        // or its centre sits on the container centre. Example: a container 100 high, a child 20
        // high with pivot 0.5, top aligned, padding 0: 50 - 10 = 40.
        if (isTop)
            return me.rect.height / 2f - r.rect.height * (1f - r.pivot.y) - padding.top;
        else if (isMiddle)
            return (r.pivot.y - 0.5f) * r.rect.height;
        else if (isBottom)
            return -me.rect.height / 2f + r.rect.height * r.pivot.y + padding.bottom;
        return 0f;
    }

    float CalculateInitialStartingX()
    {
        RectTransform me = (RectTransform)base.transform;

        // Anything that is neither left nor centre counts as right aligned. The required width
        // already holds both paddings, so adding padding.left back leaves padding.right at the
        // right edge.
        if (isLeft)
            return -me.rect.width / 2f + padding.left;
        else if (isCenter)
            return -CalculateRequiredWidth() / 2f + padding.left;
        else
            return me.rect.width / 2f - CalculateRequiredWidth() + padding.left;
    }

    float CalculateRequiredWidth()
    {
        var calculatedWidth = 0f;

        var numberOfActiveChildren = 0;
        foreach (RectTransform r in base.transform)
        {
            if (r.gameObject.activeInHierarchy)
            {
                calculatedWidth += r.rect.width * r.localScale.x;
                ++numberOfActiveChildren;
            }
        }

        calculatedWidth += (numberOfActiveChildren - 1) * this.spacing;

        // Add padding.
        calculatedWidth += padding.left + padding.right;

        return calculatedWidth;
    }

    public override Vector2 SizeThatFits()
    {
        Vector2 calculatedSizeDelta = ((RectTransform)base.transform).rect.size;
        calculatedSizeDelta.x = CalculateRequiredWidth();

        return calculatedSizeDelta;
    }

    protected override void UpdateLayout()
    {
        float startingX = CalculateInitialStartingX();

        foreach (RectTransform r in base.transform)
        {
            if (r.gameObject.activeInHierarchy)
            {
                Rect cr = r.rect;
                float childWidth = cr.width * r.localScale.x;
                // localPosition is the pivot's position, so the pivot is set in from the running
                // left edge by pivot.x of the scaled width.
                float positionX = startingX + childWidth * r.pivot.x;
                float positionY = VerticalPositionForChild(r);
                r.localPosition = new Vector3(positionX, positionY);
                startingX = startingX + childWidth + this.spacing;
            }
        }
    }
}
