// Stand-in for UnityEngine's Camera, Light and Skybox: settings are kept, nothing is rendered or lit.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public float[] layerCullDistances { get; set; } = new float[32];

        // The first enabled camera tagged MainCamera in the scene.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                    if (camera.CompareTag("MainCamera")) return camera;
                return null;
            }
        }

        // Takes the other camera's settings, and its place, as the engine's copy does.
        public void CopyFrom(Camera other)
        {
            targetTexture = other.targetTexture;
            layerCullDistances = (float[])other.layerCullDistances.Clone();
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public class Skybox : Behaviour { }
}
