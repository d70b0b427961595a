// Stand-in for UnityEngine.EventSystems' EventSystem: delivers the host's pointer clicks and drags to the handlers of named objects, as the input module does.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        /// <summary>
        /// A left click on target: enter, down, up, click and exit, each to the first object up the
        /// hierarchy from target that handles it. False when nothing handles the click.
        /// </summary>
        public static bool Click(GameObject target)
        {
            var data = new PointerEventData { button = PointerEventData.InputButton.Left };
            Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            bool clicked = Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            Execute<IPointerExitHandler>(target, h => h.OnPointerExit(data));
            return clicked;
        }

        /// <summary>
        /// A left-button drag from one object onto another: down, begin drag and drag on from; on
        /// release, up on from, drop on to, end drag on from, as the input module orders them.
        /// </summary>
        public static void Drag(GameObject from, GameObject to)
        {
            var data = new PointerEventData { button = PointerEventData.InputButton.Left };
            Execute<IPointerDownHandler>(from, h => h.OnPointerDown(data));
            Execute<IBeginDragHandler>(from, h => h.OnBeginDrag(data));
            Execute<IDragHandler>(from, h => h.OnDrag(data));
            Execute<IPointerExitHandler>(from, h => h.OnPointerExit(data));
            Execute<IPointerEnterHandler>(to, h => h.OnPointerEnter(data));
            Execute<IPointerUpHandler>(from, h => h.OnPointerUp(data));
            Execute<IDropHandler>(to, h => h.OnDrop(data));
            Execute<IEndDragHandler>(from, h => h.OnEndDrag(data));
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
