// Stand-in for Unity's event system (UnityEngine.EventSystems): the current EventSystem with its selected object, pointer event data and the pointer handler interfaces.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem()
        {
            UnityPlayer.onReset += () => current = null;
        }

        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        protected override void OnEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        protected override void OnDisable()
        {
            if (current == this)
            {
                // Unlike Unity, which then makes another enabled EventSystem current, this stub
                // leaves none.
                current = null;
            }
        }
    }

    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
    }

    public interface IPointerDownHandler
    {
    }

    public interface IPointerUpHandler
    {
    }

    public interface IPointerEnterHandler
    {
    }

    public interface IPointerExitHandler
    {
    }
}
