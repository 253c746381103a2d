using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Moves the scene camera it sits on over the galaxy map: the arrow keys or WASD pan (unless
/// Settings.MouseOnlyPanning), dragging with the left mouse button pans, the wheel or Q / E zoom,
/// and move requests glide the camera to a point. The camera stays inside MinBounds..MaxBounds.
/// Player input is ignored while the pointer is over a registered blocking canvas (the game's
/// UI), while the player types and while the main menu is over the game.
/// </summary>
internal class MapCameraMovement : ExtendedBehaviour
{
    /// <summary>
    /// The camera looks along +z at the map on the plane z = 0, so z is minus the distance.
    /// </summary>
    private const float FarthestZ = -1500f;
    private const float NearestZ = -150f;

    /// <summary>
    /// Key panning covers the camera's distance each second, so it feels the same at any zoom.
    /// </summary>
    private const float PanSpeed = 1f;
    private const float ZoomSpeed = 1.5f;
    private const float WheelZoomStep = 0.1f;

    /// <summary>
    /// Corners of the box the camera may move in: x and y around the map, z the zoom range.
    /// </summary>
    public static Vector3 MinBounds { get; private set; } = new Vector3(0f, 0f, FarthestZ);
    public static Vector3 MaxBounds { get; private set; } = new Vector3(0f, 0f, NearestZ);

    public Camera Camera { get; private set; }

    private GameManager GameManager;
    private readonly List<Canvas> BlockingCanvasList = new List<Canvas>();
    private readonly List<RaycastResult> RaycastResultList = new List<RaycastResult>();

    private bool IsMoving;
    private Vector3 MoveFrom;
    private Vector3 MoveTo;
    private float MoveStartTime;
    private float MoveSeconds;

    private bool IsDragging;
    private bool WasMouseButtonHeld;
    private Vector3 LastMousePosition;

    private void Awake()
    {
        Camera = GetComponent<Camera>();
    }

    /// <summary>
    /// Called by each new game's GameManager: the canvases of an earlier game are gone, and so is
    /// any move it asked for.
    /// </summary>
    public void Initialize(GameManager gameManager)
    {
        GameManager = gameManager;
        BlockingCanvasList.Clear();
        IsMoving = false;
        IsDragging = false;
    }

    public void RegisterBlockingCanvas(Canvas canvas)
    {
        if (canvas != null && !BlockingCanvasList.Contains(canvas))
        {
            BlockingCanvasList.Add(canvas);
        }
    }

    public void UnregisterBlockingCanvas(Canvas canvas)
    {
        BlockingCanvasList.Remove(canvas);
    }

    /// <summary>
    /// Set by the map once it knows where its stars lie; the camera is kept inside.
    /// </summary>
    public void SetMapBounds(Vector2 min, Vector2 max)
    {
        MinBounds = new Vector3(min.x, min.y, FarthestZ);
        MaxBounds = new Vector3(max.x, max.y, NearestZ);
        Camera.transform.position = Clamp(Camera.transform.position);
    }

    /// <summary>
    /// Glides the camera to position (clamped to the bounds) over the given time in game time, so
    /// fast mode shortens it; with slow map moves (Settings.IsSlowMapMove) it takes twice as long.
    /// No time at all moves it at once. The player's own panning or zooming stops the move.
    /// </summary>
    public void SetMoveRequest(Vector3 position, float seconds)
    {
        MoveFrom = Camera.transform.position;
        MoveTo = Clamp(position);
        MoveStartTime = Time.time;
        MoveSeconds = Settings.IsSlowMapMove ? seconds * 2f : seconds;
        IsMoving = MoveSeconds > 0f;

        if (!IsMoving)
        {
            Camera.transform.position = MoveTo;
        }
    }

    private void Update()
    {
        if (GameManager == null || Camera == null)
        {
            return;
        }

        bool isMouseButtonHeld = Input.GetMouseButton(0);
        bool hasInput = (isMouseButtonHeld && !WasMouseButtonHeld) || Input.anyKey || Input.mouseScrollDelta != Vector2.zero;
        // The raycast behind the canvas check is only paid for when there is input to judge.
        bool isAcceptingInput = hasInput && GameManager.gameObject.activeInHierarchy && !GameManager.IsPlayerTyping
            && !(GameManager.MainMenuController != null && GameManager.MainMenuController.gameObject.activeInHierarchy)
            && !IsPointerOverBlockingCanvas();

        // A drag starts only where the press lands on the map, and keeps going over the UI.
        if (isMouseButtonHeld && !WasMouseButtonHeld)
        {
            IsDragging = isAcceptingInput;
            LastMousePosition = Input.mousePosition;
        }
        else if (!isMouseButtonHeld)
        {
            IsDragging = false;
        }
        WasMouseButtonHeld = isMouseButtonHeld;

        Vector3 position = Camera.transform.position;
        Vector3 wanted = position;

        if (IsDragging)
        {
            // The map point under the pointer stays under it: the camera moves by what the pointer
            // moved, measured on the map plane.
            Vector3 depth = new Vector3(0f, 0f, -position.z);
            wanted += Camera.ScreenToWorldPoint(LastMousePosition + depth) - Camera.ScreenToWorldPoint(Input.mousePosition + depth);
            LastMousePosition = Input.mousePosition;
        }

        if (isAcceptingInput)
        {
            wanted += ReadKeys(position.z);

            float wheel = Input.mouseScrollDelta.y;
            if (wheel != 0f)
            {
                wanted.z *= 1f - WheelZoomStep * wheel;
            }
        }

        if (wanted != position)
        {
            IsMoving = false;
            Camera.transform.position = Clamp(wanted);
        }
        else if (IsMoving)
        {
            float t = Mathf.Clamp01((Time.time - MoveStartTime) / MoveSeconds);
            // Eases in and out.
            Camera.transform.position = Vector3.Lerp(MoveFrom, MoveTo, t * t * (3f - 2f * t));
            IsMoving = t < 1f;
        }
    }

    /// <summary>
    /// The change this frame's keys ask for: panning on x and y, zooming on z.
    /// </summary>
    private Vector3 ReadKeys(float z)
    {
        Vector3 change = Vector3.zero;
        float step = -z * PanSpeed * Time.deltaTime;

        if (!Settings.MouseOnlyPanning)
        {
            if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
            {
                change.x -= step;
            }
            if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
            {
                change.x += step;
            }
            if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
            {
                change.y -= step;
            }
            if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
            {
                change.y += step;
            }
        }

        if (Input.GetKey(KeyCode.E))
        {
            change.z -= z * ZoomSpeed * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.Q))
        {
            change.z += z * ZoomSpeed * Time.deltaTime;
        }

        return change;
    }

    /// <summary>
    /// True when the pointer is over something that takes pointer input on one of the blocking
    /// canvases, or on a canvas nested in one.
    /// </summary>
    private bool IsPointerOverBlockingCanvas()
    {
        if (BlockingCanvasList.Count == 0 || EventSystem.current == null)
        {
            return false;
        }

        RaycastResultList.Clear();
        EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = Input.mousePosition }, RaycastResultList);

        foreach (RaycastResult result in RaycastResultList)
        {
            for (Transform t = result.gameObject.transform; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && canvas.enabled && BlockingCanvasList.Contains(canvas))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private static Vector3 Clamp(Vector3 position)
    {
        return new Vector3(Mathf.Clamp(position.x, MinBounds.x, MaxBounds.x), Mathf.Clamp(position.y, MinBounds.y, MaxBounds.y),
            Mathf.Clamp(position.z, MinBounds.z, MaxBounds.z));
    }
}
