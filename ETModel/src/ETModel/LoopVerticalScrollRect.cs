/*
 * The vertical form of a looping scroll rect. It supplies the y-axis size, dimension and vector
 * hooks that the base class uses, and it adds or removes items at the two ends as the view moves
 * past the content bounds. NeedUpdateItems makes the same four bound tests as UpdateItems but
 * changes nothing. VerticalCenterOnChild supplies the vertical direction, the view height and the
 * cell size used to center on a child.
 */
using UnityEngine;
using UnityEngine.UI;
using Lunity;
namespace ETModel
{
    [LuaCallCS]
    [DisallowMultipleComponent]
    [AddComponentMenu("UI/Loop Vertical Scroll Rect", 51)]
    public class LoopVerticalScrollRect : LoopScrollRect
    {
        /// <summary>
        /// Item height plus spacing: the grid cell height when a GridLayoutGroup is set, otherwise
        /// the item's preferred height. For example, spacing 10 and cell height 80 give 90.
        /// </summary>
        protected override float GetSize (RectTransform item)
        {
            float size = contentSpacing;
            if (m_GridLayout != null && (object)m_GridLayout != null)
            {
                size += m_GridLayout.cellSize.y;
            }
            else
            {
                size += LayoutUtility.GetPreferredHeight (item);
            }
            return size;
        }

        protected override float GetDimension (Vector2 vector)
        {
            return vector.y;
        }

        protected override Vector2 GetVector (float value)
        {
            return new Vector2 (0, value);
        }

        protected override void Awake ()
        {
            base.Awake ();
            directionSign = -1;
            GridLayoutGroup layout = content.GetComponent<GridLayoutGroup> ();
            // For a grid only a fixed column count is accepted; any other constraint logs an error
            // but is not rejected.
            if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedColumnCount)
            {
                Debug.LogError ("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
            }
        }

        /// <summary>
        /// threshold gives slack. A change is needed as soon as the view passes a content edge, but
        /// on the shrinking side only once the content extends past the view by more than
        /// threshold.
        /// </summary>
        protected override bool NeedUpdateItems (Bounds viewBounds, Bounds contentBounds)
        {
            bool changed = false;
            if (viewBounds.min.y < contentBounds.min.y)
            {
                changed = true;
            }
            else if (viewBounds.min.y > contentBounds.min.y + threshold)
            {
                changed = true;
            }

            if (viewBounds.max.y > contentBounds.max.y)
            {
                changed = true;
            }
            else if (viewBounds.max.y < contentBounds.max.y - threshold)
            {
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Each side runs a loop that adds or removes one item at a time until the accumulated size
        /// covers the gap or a call returns 0. The bottom of the view drives the end of the list
        /// and the top drives the start. Example: view min y -500, content min y -300 and items 90
        /// high; adds bring totalSize to 90, 180 and 270, and the test -500 &lt; -300 - 270 then
        /// fails, so three items are added.
        /// </summary>
        protected override bool UpdateItems (Bounds viewBounds, Bounds contentBounds, System.Action<RectTransform> beforeInit)
        {
            bool changed = false;
            if (viewBounds.min.y < contentBounds.min.y)
            {
                float size = NewItemAtEnd (beforeInit);
                float totalSize = size;
                while (size > 0 && viewBounds.min.y < contentBounds.min.y - totalSize)
                {
                    size = NewItemAtEnd (beforeInit);
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }
            else if (viewBounds.min.y > contentBounds.min.y + threshold)
            {
                // Items leave the end while the view bottom still lies above the content bottom by
                // more than threshold plus the size removed so far.
                float size = DeleteItemAtEnd ();
                float totalSize = size;
                while (size > 0 && viewBounds.min.y > contentBounds.min.y + threshold + totalSize)
                {
                    size = DeleteItemAtEnd ();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }

            if (viewBounds.max.y > contentBounds.max.y)
            {
                // Top edge: items are added at the start until the content top covers the view
                // top.
                float size = NewItemAtStart (beforeInit);
                float totalSize = size;
                while (size > 0 && viewBounds.max.y > contentBounds.max.y + totalSize)
                {
                    size = NewItemAtStart (beforeInit);
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }
            else if (viewBounds.max.y < contentBounds.max.y - threshold)
            {
                // Mirrors the end-side removal, but trims the start while the content top is more
                // than threshold plus the removed size above the view top.
                float size = DeleteItemAtStart ();
                float totalSize = size;
                while (size > 0 && viewBounds.max.y < contentBounds.max.y - threshold - totalSize)
                {
                    size = DeleteItemAtStart ();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }
            return changed;
        }
    }

    /// <summary>
    /// CenterOnChild hooks for a vertical list: the direction is positive when the swipe delta y is
    /// above zero, and the view size is the view rect height, or 0 without a view rect.
    /// </summary>
    class VerticalCenterOnChild : CenterOnChild
    {
        protected override bool Positive ()
        {
            return mSwipeDeltaVect.y > 0;
        }

        protected override float ViewRectSize ()
        {
            return _viewRect != null ? _viewRect.rect.height : 0;
        }

        /// <summary>
        /// The cell size comes from the grid when there is one, otherwise from the item's preferred
        /// height with the layout group's spacing. space stays 0 and 0 is returned when neither
        /// applies.
        /// </summary>
        protected override float CellSize (RectTransform item, out float space)
        {
            space = 0;
            if (grid != null)
            {
                space = grid.spacing.y;
                return grid.cellSize.y;
            }

            if (layoutGroup != null && item != null)
            {
                space = layoutGroup.spacing;
                return LayoutUtility.GetPreferredHeight (item.GetComponent<RectTransform> ());
            }
            return 0;
        }
    }
}
