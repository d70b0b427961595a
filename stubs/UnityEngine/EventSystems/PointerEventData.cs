// Stand-in for UnityEngine.EventSystems' BaseEventData and PointerEventData (the data a pointer event carries).
namespace UnityEngine.EventSystems
{
    public abstract class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }

        public InputButton button;
    }
}
