// Stand-in for the LoopScrollRect UI plug-in's base class: a scroll list that keeps only the
// items around the view alive. Each LateUpdate it measures the view and the content along the
// scroll axis and lets the subclass add items at one edge and drop them at the other.
//
// Geometry (no layout engine here): the view is the viewport (or this object's RectTransform)
// with the content as its child; content.localPosition along the axis is the scroll position
// (0 = the first item's edge at the view's edge; vertical: raising y scrolls toward later
// items). Items are clones of prefabSource laid out by this class in rows from the content's
// edge, pivot at their top-left corner; a GridLayoutGroup with FixedColumnCount puts
// constraintCount items in a row.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.UI
{
    public abstract class LoopScrollRect : MonoBehaviour
    {
        /// <summary>The object whose children are the items.</summary>
        public RectTransform content;
        /// <summary>The visible area; this object's own RectTransform when null.</summary>
        public RectTransform viewport;
        /// <summary>The item cloned for each index; it gets SendMessage("ScrollCellIndex", index).</summary>
        public GameObject prefabSource;
        /// <summary>Number of items in the list; a negative count is endless.</summary>
        public int totalCount;
        /// <summary>Slack beyond the view before items are dropped (raised to one row when smaller).</summary>
        public float threshold = 100;

        /// <summary>Space between rows (the grid's or layout group's spacing on the content).</summary>
        protected float contentSpacing;
        protected GridLayoutGroup m_GridLayout;
        /// <summary>+1 when content grows toward positive axis values, -1 when toward negative (vertical).</summary>
        protected int directionSign = 1;
        /// <summary>Index of the first live item and one past the last one.</summary>
        protected int itemTypeStart;
        protected int itemTypeEnd;

        private readonly List<RectTransform> items = new List<RectTransform>();

        protected abstract float GetSize(RectTransform item);
        protected abstract float GetDimension(Vector2 vector);
        protected abstract Vector2 GetVector(float value);
        protected abstract bool NeedUpdateItems(Bounds viewBounds, Bounds contentBounds);
        protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds, Action<RectTransform> beforeInit);

        protected virtual void Awake()
        {
            if (content == null)
            {
                content = transform.childCount > 0 ? transform.GetChild(0) as RectTransform : null;
            }
            if (content == null)
            {
                GameObject go = new GameObject("Content", typeof(RectTransform));
                go.transform.SetParent(transform, false);
                content = go.transform as RectTransform;
            }
            ReadLayout();
        }

        private void ReadLayout()
        {
            m_GridLayout = content.GetComponent<GridLayoutGroup>();
            if (m_GridLayout != null)
            {
                contentSpacing = GetDimension(m_GridLayout.spacing);
                return;
            }
            HorizontalOrVerticalLayoutGroup group = content.GetComponent<HorizontalOrVerticalLayoutGroup>();
            contentSpacing = group != null ? group.spacing : 0;
        }

        /// <summary>Items in one row: the grid's column count, otherwise 1.</summary>
        private int ItemsPerRow
        {
            get
            {
                if (m_GridLayout != null && m_GridLayout.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
                {
                    return Math.Max(1, m_GridLayout.constraintCount);
                }
                return 1;
            }
        }

        /// <summary>Live items in list order (index itemTypeStart first).</summary>
        public int ItemCount
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Drops every item, scrolls back to the start and adds items from index offset (rounded
        /// down to a row start) until the view is covered or the list ends.
        /// </summary>
        public void RefillCells(int offset = 0)
        {
            ReadLayout();
            for (int i = 0; i < items.Count; i++)
            {
                Destroy(items[i].gameObject);
            }
            items.Clear();
            int perRow = ItemsPerRow;
            if (totalCount >= 0)
            {
                offset = Math.Min(offset, totalCount);
            }
            itemTypeStart = itemTypeEnd = Math.Max(0, offset) / perRow * perRow;
            SetAxis(content, 0);
            float viewSize = GetDimension(RectSize(ViewRect));
            float filled = 0;
            while (filled < viewSize)
            {
                float size = NewItemAtEnd(null);
                if (size <= 0)
                {
                    break;
                }
                filled += size;
            }
            LayoutItems();
        }

        /// <summary>Adds the row before the first item; the content moves so the others stay put. Returns its size (0: list start).</summary>
        protected float NewItemAtStart(Action<RectTransform> beforeInit)
        {
            if (itemTypeStart <= 0 || prefabSource == null)
            {
                return 0;
            }
            int perRow = ItemsPerRow;
            float size = 0;
            for (int i = 0; i < perRow; i++)
            {
                itemTypeStart--;
                RectTransform item = CreateItem(itemTypeStart, beforeInit);
                item.SetAsFirstSibling();
                items.Insert(0, item);
                size = GetSize(item);
            }
            KeepThreshold(size);
            MoveContent(-size);
            LayoutItems();
            return size;
        }

        /// <summary>Adds the row after the last item. Returns its size (0: list end).</summary>
        protected float NewItemAtEnd(Action<RectTransform> beforeInit)
        {
            if ((totalCount >= 0 && itemTypeEnd >= totalCount) || prefabSource == null)
            {
                return 0;
            }
            int perRow = ItemsPerRow;
            float size = 0;
            for (int i = 0; i < perRow && (totalCount < 0 || itemTypeEnd < totalCount); i++)
            {
                RectTransform item = CreateItem(itemTypeEnd, beforeInit);
                items.Add(item);
                itemTypeEnd++;
                if (i == 0)
                {
                    size = GetSize(item);
                }
            }
            KeepThreshold(size);
            LayoutItems();
            return size;
        }

        /// <summary>
        /// The threshold is kept at least one row, so a row just added is not dropped again at
        /// once (which would alternate adding and dropping at one edge every frame).
        /// </summary>
        private void KeepThreshold(float rowSize)
        {
            threshold = Math.Max(threshold, rowSize);
        }

        /// <summary>Destroys the first row; the content moves so the others stay put. Returns its size (0: no items).</summary>
        protected float DeleteItemAtStart()
        {
            if (items.Count == 0)
            {
                return 0;
            }
            int count = Math.Min(ItemsPerRow, items.Count);
            float size = GetSize(items[0]);
            for (int i = 0; i < count; i++)
            {
                Destroy(items[0].gameObject);
                items.RemoveAt(0);
                itemTypeStart++;
            }
            MoveContent(size);
            LayoutItems();
            return size;
        }

        /// <summary>Destroys the last (possibly partial) row. Returns its size (0: no items).</summary>
        protected float DeleteItemAtEnd()
        {
            if (items.Count == 0)
            {
                return 0;
            }
            int perRow = ItemsPerRow;
            int count = (itemTypeEnd - itemTypeStart) % perRow;
            if (count == 0)
            {
                count = perRow;
            }
            count = Math.Min(count, items.Count);
            float size = GetSize(items[items.Count - count]);
            for (int i = 0; i < count; i++)
            {
                Destroy(items[items.Count - 1].gameObject);
                items.RemoveAt(items.Count - 1);
                itemTypeEnd--;
            }
            LayoutItems();
            return size;
        }

        protected virtual void LateUpdate()
        {
            if (content == null)
            {
                return;
            }
            Bounds viewBounds;
            Bounds contentBounds;
            Measure(out viewBounds, out contentBounds);
            if (NeedUpdateItems(viewBounds, contentBounds))
            {
                UpdateItems(viewBounds, contentBounds, null);
            }
        }

        private RectTransform CreateItem(int index, Action<RectTransform> beforeInit)
        {
            GameObject go = Instantiate(prefabSource);
            go.name = prefabSource.name + " " + index;
            go.transform.SetParent(content, false);
            go.SetActive(true);
            RectTransform item = go.transform as RectTransform;
            if (beforeInit != null)
            {
                beforeInit(item);
            }
            // Unity's SendMessage wants a receiver; a template without a ScrollCellIndex script is not told.
            foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
            {
                if (script.GetType().GetMethod("ScrollCellIndex", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
                {
                    go.SendMessage("ScrollCellIndex", index);
                    break;
                }
            }
            return item;
        }

        /// <summary>View along the axis from 0 toward directionSign; content from its position toward directionSign.</summary>
        private void Measure(out Bounds viewBounds, out Bounds contentBounds)
        {
            float viewSize = GetDimension(RectSize(ViewRect));
            viewBounds = AxisBounds(0, viewSize);
            contentBounds = AxisBounds(GetDimension(new Vector2(content.localPosition.x, content.localPosition.y)), ContentSize());
        }

        private Bounds AxisBounds(float edge, float size)
        {
            Vector2 center = GetVector(edge + directionSign * size / 2);
            Vector2 extent = GetVector(size);
            return new Bounds(new Vector3(center.x, center.y, 0), new Vector3(Math.Abs(extent.x), Math.Abs(extent.y), 0));
        }

        private float ContentSize()
        {
            float total = 0;
            int perRow = ItemsPerRow;
            for (int i = 0; i < items.Count; i += perRow)
            {
                total += GetSize(items[i]);
            }
            return total;
        }

        /// <summary>Places each item in its row and column and sizes the content to the rows.</summary>
        private void LayoutItems()
        {
            int perRow = ItemsPerRow;
            Vector2 axis = GetVector(directionSign);
            Vector2 cross = new Vector2(Math.Abs(axis.y), -Math.Abs(axis.x));
            float cell = 0;
            if (m_GridLayout != null)
            {
                cell = cross.x != 0 ? m_GridLayout.cellSize.x + m_GridLayout.spacing.x : m_GridLayout.cellSize.y + m_GridLayout.spacing.y;
            }
            float offset = 0;
            for (int i = 0; i < items.Count; i++)
            {
                int column = i % perRow;
                float across = cell * column;
                items[i].localPosition = new Vector3(axis.x * offset + cross.x * across, axis.y * offset + cross.y * across, 0);
                if (column == perRow - 1 || i == items.Count - 1)
                {
                    offset += GetSize(items[i - column]);
                }
            }
            Vector2 keep = content.sizeDelta;
            Vector2 along = GetVector(1);
            content.sizeDelta = new Vector2(along.x != 0 ? offset : keep.x, along.y != 0 ? offset : keep.y);
        }

        /// <summary>Shifts the content along the axis by size toward directionSign.</summary>
        private void MoveContent(float size)
        {
            SetAxis(content, GetDimension(new Vector2(content.localPosition.x, content.localPosition.y)) + directionSign * size);
        }

        private void SetAxis(RectTransform target, float value)
        {
            Vector3 p = target.localPosition;
            Vector2 along = GetVector(1);
            target.localPosition = new Vector3(along.x != 0 ? value : p.x, along.y != 0 ? value : p.y, p.z);
        }

        private RectTransform ViewRect
        {
            get { return viewport != null ? viewport : transform as RectTransform; }
        }

        private static Vector2 RectSize(RectTransform rt)
        {
            return rt == null ? new Vector2(0, 0) : new Vector2(rt.rect.width, rt.rect.height);
        }
    }
}
