// Stand-in for the CenterOnChild UI plug-in's base class: after a swipe it picks the next or
// previous child of the content and gives the scroll offset that centres that child in the
// view. A subclass supplies the axis: swipe direction, view size and cell size.
namespace UnityEngine.UI
{
    public abstract class CenterOnChild : MonoBehaviour
    {
        /// <summary>The object whose children are the cells.</summary>
        public RectTransform content;

        /// <summary>The visible area (this object's RectTransform).</summary>
        protected RectTransform _viewRect;
        /// <summary>The content's grid or layout group, whichever it has (grid first).</summary>
        protected GridLayoutGroup grid;
        protected HorizontalOrVerticalLayoutGroup layoutGroup;
        /// <summary>The last swipe's movement.</summary>
        protected Vector2 mSwipeDeltaVect;

        /// <summary>Index of the child currently centred.</summary>
        public int CenterIndex { get; private set; }

        /// <summary>True when the swipe moves toward later children.</summary>
        protected abstract bool Positive();
        protected abstract float ViewRectSize();
        /// <summary>The cell's size along the axis; space is the gap after it.</summary>
        protected abstract float CellSize(RectTransform item, out float space);

        protected virtual void Awake()
        {
            _viewRect = transform as RectTransform;
            if (content == null && transform.childCount > 0)
            {
                content = transform.GetChild(0) as RectTransform;
            }
            if (content != null)
            {
                grid = content.GetComponent<GridLayoutGroup>();
                layoutGroup = content.GetComponent<HorizontalOrVerticalLayoutGroup>();
            }
        }

        /// <summary>
        /// Records the swipe, moves CenterIndex one child toward it (kept within the children) and
        /// returns the content offset that centres that child.
        /// </summary>
        public float OnSwipe(Vector2 delta)
        {
            mSwipeDeltaVect = delta;
            int last = content != null ? content.childCount - 1 : 0;
            CenterIndex = System.Math.Max(0, System.Math.Min(CenterIndex + (Positive() ? 1 : -1), last));
            return CenterOffset(CenterIndex);
        }

        /// <summary>Offset along the axis from the content's edge that puts child index in the view's middle.</summary>
        public float CenterOffset(int index)
        {
            RectTransform item = content != null && index < content.childCount ? content.GetChild(index) as RectTransform : null;
            float space;
            float cell = CellSize(item, out space);
            return index * (cell + space) + cell / 2 - ViewRectSize() / 2;
        }
    }
}
