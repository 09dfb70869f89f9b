// Stands in for UnityEngine.EventSystems: UIBehaviour, EventSystem (current, selection), PointerEventData,
// the pointer handler interfaces the game implements (the host calls them), EventTrigger.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
        protected virtual void OnRectTransformDimensionsChange() { }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current => systems.Count > 0 ? systems[0] : null;
        public GameObject firstSelectedGameObject;
        GameObject selected;
        public GameObject currentSelectedGameObject => selected;

        [ModuleInitializer]
        internal static void Hook() => Engine.OnReset += () => systems.Clear();

        void OnEnable() => systems.Add(this);
        void OnDisable() => systems.Remove(this);
        void Start() { if (selected == null) selected = firstSelectedGameObject; }
        /// <summary>
        /// Only stores the object; Unity's SetSelectedGameObject also sends deselect and select
        /// events to the old and new selections.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;
    }

    public class PointerEventData
    {
        public Vector2 position, pressPosition;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    public class EventTrigger : MonoBehaviour { }
}
