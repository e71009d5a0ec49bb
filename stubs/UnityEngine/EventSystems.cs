// Stand-in for Unity's UnityEngine.EventSystems: the pointer event data and handler interfaces
// that UI scripts implement, and UIBehaviour (the base of UI components).
// Nothing raycasts here: the host or a test calls the handlers with a PointerEventData.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left = 0,
        }

        public PointerEventData()
        {
            eligibleForClick = true;
        }

        /// <summary>Whether the press still counts as a click (a drag clears it).</summary>
        public bool eligibleForClick { get; set; }

        public InputButton button { get; set; }
    }

    /// <summary>Base of UI components; the lifecycle methods are virtual so subclasses override them.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
