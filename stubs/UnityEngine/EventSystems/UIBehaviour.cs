// Stand-in for UnityEngine.EventSystems' UIBehaviour (base of the UI components; nothing of its own).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
