// Stand-in for UnityEngine's Canvas and CanvasGroup: settings are kept, nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts { get; set; } = true;
        public float alpha { get; set; } = 1f;
    }
}
