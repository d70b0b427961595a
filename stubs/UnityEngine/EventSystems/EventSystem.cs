// Stand-in for UnityEngine.EventSystems' EventSystem: delivers the host's pointer clicks, moves, presses and releases to the handlers of named objects, as the input module does, and keeps the selected object.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly PointerEventData pointer = new PointerEventData { button = PointerEventData.InputButton.Left };
        static GameObject over, pressed, dragged, selected;
        static bool down, dragging;

        /// <summary>
        /// A left click on target: enter, down, up, click and exit, each to the first object up the
        /// hierarchy from target that handles it (a selection other than target is dropped before
        /// down). False when nothing handles the click.
        /// </summary>
        public static bool Click(GameObject target)
        {
            var data = new PointerEventData { button = PointerEventData.InputButton.Left };
            Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
            if (target != selected) Select(null);
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            bool clicked = Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            Execute<IPointerExitHandler>(target, h => h.OnPointerExit(data));
            return clicked;
        }

        /// <summary>
        /// The pointer moves onto target (null: onto no UI object). With the left button down on an
        /// object that handles drag, the first move begins the drag before the pointer leaves that
        /// object, as a real pointer passes the drag threshold there (a pressed object other than the
        /// dragged one gets its up then, and no click). Then exit on the object the pointer leaves,
        /// enter on target, and drag.
        /// </summary>
        public static void MovePointer(GameObject target)
        {
            if (dragged != null && !dragging)
            {
                dragging = true;
                Execute<IBeginDragHandler>(dragged, h => h.OnBeginDrag(pointer));
                if (pressed != null && pressed != dragged)
                {
                    Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(pointer));
                    pressed = null;
                }
            }
            if (target != over)
            {
                if (over != null) Execute<IPointerExitHandler>(over, h => h.OnPointerExit(pointer));
                over = target;
                if (over != null) Execute<IPointerEnterHandler>(over, h => h.OnPointerEnter(pointer));
            }
            if (dragging) Execute<IDragHandler>(dragged, h => h.OnDrag(pointer));
        }

        /// <summary>
        /// The left button goes down with the pointer over the object it is on: a selection other than
        /// that object is dropped, then down; the object that handles down (or else click) is pressed,
        /// the one that handles drag will be dragged.
        /// </summary>
        public static void PressPointer()
        {
            if (down) return;
            down = true;
            if (over != selected) Select(null);
            if (over == null) return;
            Execute<IPointerDownHandler>(over, h => h.OnPointerDown(pointer));
            pressed = Handler<IPointerDownHandler>(over) ?? Handler<IPointerClickHandler>(over);
            dragged = Handler<IDragHandler>(over);
        }

        /// <summary>
        /// The left button is released: up on the pressed object; click if the pointer is over it
        /// still, or else, after a drag, drop on the object under the pointer; then end drag.
        /// </summary>
        public static void ReleasePointer()
        {
            if (!down) return;
            down = false;
            if (pressed != null) Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(pointer));
            if (pressed != null && over != null && pressed == Handler<IPointerClickHandler>(over))
                Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(pointer));
            else if (dragging && over != null) Execute<IDropHandler>(over, h => h.OnDrop(pointer));
            if (dragging) Execute<IEndDragHandler>(dragged, h => h.OnEndDrag(pointer));
            pressed = dragged = null;
            dragging = false;
        }

        // The selected object (a focused input field): selecting another object, or none, deselects it.
        internal static void Select(GameObject target)
        {
            GameObject old = selected;
            if (old == target) return;
            selected = target;
            if (old != null) Execute<IDeselectHandler>(old, h => h.OnDeselect(pointer));
        }

        // The first object up the hierarchy from target that handles T.
        static GameObject Handler<T>(GameObject target) where T : class
        {
            for (Transform t = target.transform; t != null; t = t.parent)
                foreach (T handler in t.GetComponents<T>())
                {
                    var behaviour = handler as Behaviour;
                    if (behaviour == null || behaviour.isActiveAndEnabled) return t.gameObject;
                }
            return null;
        }

        static bool Execute<T>(GameObject target, System.Action<T> send) where T : class
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                bool handled = false;
                foreach (T handler in t.GetComponents<T>())
                {
                    var behaviour = handler as Behaviour;
                    if (behaviour != null && !behaviour.isActiveAndEnabled) continue;
                    // As in the engine, a handler's exception is logged and the event goes on.
                    try { send(handler); }
                    catch (System.Exception e) { Debug.LogException(e); }
                    handled = true;
                }
                if (handled) return true;
            }
            return false;
        }
    }
}
