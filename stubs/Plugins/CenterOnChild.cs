// Stand-in for the CenterOnChild UI plug-in's base class: on Awake it finds the view rect, the content
// and the content's grid or layout group for a subclass, which supplies the axis: swipe direction,
// view size and cell size.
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
    }
}
