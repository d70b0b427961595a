using System;
using UnityEngine;

/// <summary>
/// A scratch-off layer over its own rectangle of the GUI. While the left mouse button is held on
/// it, the cells under the brush are scratched away; Progress tells which part is gone. The
/// layer scratches only once LoadManager has given it the camera of the screen it lies on, and
/// only while it is shown. Its canvas draws over that screen, so a screen point maps to the layer
/// through the layer's transform.
/// </summary>
public class ScratchCardManager : MonoBehaviour
{
    public const int COLUMNS = 32;
    public const int ROWS = 32;

    /// <summary>
    /// The brush radius as a share of the layer's width.
    /// </summary>
    public float brushRadius = 0.06f;

    ScratchCard card;
    EraseProgress progress;

    public Camera MainCamera { get; private set; }

    public ScratchCard Card
    {
        get
        {
            if (card == null)
            {
                card = new ScratchCard(this);
            }
            return card;
        }
    }

    public EraseProgress Progress
    {
        get
        {
            if (progress == null)
            {
                progress = new EraseProgress();
            }
            return progress;
        }
    }

    public void LoadManager(Camera _camera)
    {
        MainCamera = _camera;
    }

    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    /// <summary>
    /// Covers the whole layer again.
    /// </summary>
    public void OnHideAll()
    {
        Card.Cover();
    }

    /// <summary>
    /// The point as a share of the layer's width and height (0..1 inside it); false outside.
    /// </summary>
    bool ScreenToCard(Vector3 screenPoint, out Vector2 cardPoint)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        Rect rect = rectTransform.rect;
        Vector3 local = rectTransform.InverseTransformPoint(screenPoint);
        cardPoint = new Vector2((local.x - rect.xMin) / rect.width, (local.y - rect.yMin) / rect.height);
        return cardPoint.x >= 0f && cardPoint.x <= 1f && cardPoint.y >= 0f && cardPoint.y <= 1f;
    }

    /// <summary>
    /// The cells of the layer, COLUMNS x ROWS, each covered or scratched.
    /// </summary>
    public class ScratchCard
    {
        readonly ScratchCardManager manager;
        readonly bool[] scratched = new bool[COLUMNS * ROWS];
        int countScratched;
        Vector2 lastPoint;
        bool hasLastPoint;

        public ScratchCard(ScratchCardManager _manager)
        {
            manager = _manager;
        }

        /// <summary>
        /// Called every frame by the owner of the card. The brush scratches along the pointer's way
        /// since the last frame, so that a stroke leaves no gaps.
        /// </summary>
        public void OnUpdate()
        {
            Vector2 point;
            if (manager.MainCamera == null || !manager.gameObject.activeInHierarchy || !Input.GetKey(KeyCode.Mouse0) || !manager.ScreenToCard(Input.mousePosition, out point))
            {
                hasLastPoint = false;
                return;
            }
            Vector2 from = hasLastPoint ? lastPoint : point;
            int steps = Mathf.Max(1, Mathf.CeilToInt((point - from).magnitude * COLUMNS));
            int before = countScratched;
            for (int i = 1; i <= steps; i++)
            {
                ScratchAt(from + (point - from) * ((float)i / steps));
            }
            lastPoint = point;
            hasLastPoint = true;
            if (countScratched != before)
            {
                manager.Progress.SetProgress(GetScratchedPart());
            }
        }

        void ScratchAt(Vector2 point)
        {
            int radius = Mathf.Max(0, Mathf.RoundToInt(manager.brushRadius * COLUMNS));
            int centerX = Mathf.Min(COLUMNS - 1, (int)(point.x * COLUMNS));
            int centerY = Mathf.Min(ROWS - 1, (int)(point.y * ROWS));
            for (int y = Mathf.Max(0, centerY - radius); y <= Mathf.Min(ROWS - 1, centerY + radius); y++)
            {
                for (int x = Mathf.Max(0, centerX - radius); x <= Mathf.Min(COLUMNS - 1, centerX + radius); x++)
                {
                    int dx = x - centerX;
                    int dy = y - centerY;
                    if (dx * dx + dy * dy <= radius * radius && !scratched[y * COLUMNS + x])
                    {
                        scratched[y * COLUMNS + x] = true;
                        countScratched++;
                    }
                }
            }
        }

        public void Cover()
        {
            Array.Clear(scratched, 0, scratched.Length);
            countScratched = 0;
            manager.Progress.SetProgress(0f);
        }

        public float GetScratchedPart()
        {
            return (float)countScratched / scratched.Length;
        }
    }

    /// <summary>
    /// The scratched part of the layer, 0..1. OnProgress is raised with the new part whenever it
    /// changes.
    /// </summary>
    public class EraseProgress
    {
        float actualProgress;

        public event Action<float> OnProgress;

        public float GetProgress()
        {
            return actualProgress;
        }

        public void SetProgress(float _progress)
        {
            if (_progress == actualProgress)
            {
                return;
            }
            actualProgress = _progress;
            if (OnProgress != null)
            {
                OnProgress(actualProgress);
            }
        }
    }
}
