// Stand-in for UnityEngine's CullingGroup: each frame it sorts the spheres into distance bands and a plain visibility, and reports changes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CullingGroupEvent
    {
        public int index { get; internal set; }
        public bool isVisible { get; internal set; }
        public bool hasBecomeVisible { get; internal set; }
        public bool hasBecomeInvisible { get; internal set; }
        public int currentDistance { get; internal set; }
    }

    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        static readonly List<CullingGroup> live = new List<CullingGroup>();

        BoundingSphere[] spheres = new BoundingSphere[0];
        int count;
        float[] distances = new float[0];
        Vector3 referencePoint;
        Transform referenceTransform;
        bool[] visible = new bool[0];
        int[] bands = new int[0];

        public Camera targetCamera { get; set; }
        public StateChanged onStateChanged { get; set; }

        public CullingGroup() { live.Add(this); }

        public void Dispose() { live.Remove(this); onStateChanged = null; targetCamera = null; }

        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            spheres = array ?? new BoundingSphere[0];
            count = spheres.Length;
            visible = new bool[spheres.Length];
            bands = new int[spheres.Length];
        }

        public void SetBoundingSphereCount(int count) { this.count = Math.Max(0, Math.Min(count, spheres.Length)); }
        public void SetBoundingDistances(float[] distances) { this.distances = distances != null ? (float[])distances.Clone() : new float[0]; }
        public void SetDistanceReferencePoint(Vector3 point) { referencePoint = point; referenceTransform = null; }
        public void SetDistanceReferencePoint(Transform transform) { referenceTransform = transform; }

        // The band a sphere was in at the last update.
        public int GetDistance(int index) { return bands[index]; }

        // Band i holds spheres whose nearest point is closer than distances[i]; past the last distance is the last band.
        int BandOf(BoundingSphere s, Vector3 reference)
        {
            float d = Math.Max(0f, (s.position - reference).magnitude - s.radius);
            for (int i = 0; i < distances.Length; i++) if (d < distances[i]) return i;
            return distances.Length;
        }

        // With no picture there is no view frustum: a sphere counts as seen when any of it lies in front of the camera.
        static bool Seen(BoundingSphere s, Transform cam)
        {
            return Vector3.Dot(s.position - cam.position, cam.forward) > -s.radius;
        }

        void Update()
        {
            if (targetCamera == null) return;
            Transform cam = targetCamera.transform;
            bool cameraOn = targetCamera.isActiveAndEnabled;
            Vector3 reference = referenceTransform != null ? referenceTransform.position : referencePoint;
            for (int i = 0; i < count; i++)
            {
                bool nowVisible = cameraOn && Seen(spheres[i], cam);
                int band = BandOf(spheres[i], reference);
                if (nowVisible == visible[i] && band == bands[i]) continue;
                var e = new CullingGroupEvent { index = i, currentDistance = band, isVisible = nowVisible, hasBecomeVisible = nowVisible && !visible[i], hasBecomeInvisible = !nowVisible && visible[i] };
                visible[i] = nowVisible;
                bands[i] = band;
                if (onStateChanged != null) onStateChanged(e);
            }
        }

        // Run by the player loop once per frame, after the scripts' LateUpdate.
        internal static void UpdateAll() { foreach (CullingGroup g in live.ToArray()) if (live.Contains(g)) g.Update(); }
    }
}
