using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the tutorial of a tutorial game, from the Tutorial Canvas: shows one TutorialMessage at a
/// time in a TutorialWindow, hands it the tutorial events raised through the TutorialStateManager,
/// starts the message an event or a finished message leads to, and draws the annotations (arrows,
/// rectangles, glows) that messages ask for. Annotation positions are in scaled UI units measured
/// from the bottom-left corner of the screen, as the messages give them.
/// </summary>
internal class TutorialDisplayManager : ExtendedBehaviour
{
    private const float ArrowThickness = 12f;
    private const float GlowSize = 64f;

    private static readonly Color AnnotationColor = UIFactory._ButtonColorHighlighted.SetAlpha(1f);

    private GameManager GameManager;
    /// <summary>
    /// One instance of every message class, only read for EventTrigger and ChainedFromMessageType.
    /// </summary>
    private readonly List<TutorialMessage> MessageTemplates = new List<TutorialMessage>();
    private TutorialMessage CurrentMessage;
    private TutorialWindow Window;
    private bool IsOpening;
    private readonly List<GameObject> Annotations = new List<GameObject>();
    private readonly List<AnchoredAnnotation> AnchoredAnnotations = new List<AnchoredAnnotation>();

    private TutorialStateManager TutorialStateManager
    {
        get { return GameManager.Game.TutorialStateManager; }
    }

    public void InitializeTutorialDisplayManager(GameManager gameManager)
    {
        GameManager = gameManager;
        if (!TutorialStateManager.IsTutorialGame)
        {
            return;
        }

        foreach (Type type in typeof(TutorialMessage).Assembly.GetTypes())
        {
            if (type.IsSubclassOf(typeof(TutorialMessage)) && !type.IsAbstract)
            {
                MessageTemplates.Add(CreateMessage(type));
            }
        }

        TutorialStateManager.EventTriggered += TutorialStateManager_EventTriggered;
    }

    /// <summary>
    /// Shows again the message that was showing when the game was saved; with none, raises Init,
    /// which starts the tutorial (WelcomeMessage) unless its first message was already seen.
    /// </summary>
    public void ContinueTutorial()
    {
        if (!TutorialStateManager.IsTutorialGame)
        {
            return;
        }

        if (TutorialStateManager.CurrentlyShownMessageType != null)
        {
            Show(TutorialStateManager.CurrentlyShownMessageType);
        }
        else
        {
            TutorialStateManager.Trigger(TutorialEvent.Init);
        }
    }

    /// <summary>
    /// Replaces the shown message, if any, with a new T. The replaced message closes without
    /// starting the message chained from it.
    /// </summary>
    public void ShowMessage<T>() where T : TutorialMessage
    {
        Show(typeof(T));
    }

    /// <summary>
    /// Closes the shown message as its button would, so the message chained from it follows.
    /// </summary>
    public void CloseMessage()
    {
        Close(true);
    }

    #region Annotations

    public void ShowRectangle(Rect rect)
    {
        Image image = CreateAnnotation("Tutorial Rectangle").SetConcise(AnnotationColor, UIFactory._BorderSprite, null, Image.Type.Sliced);
        image.gameObject.SetPositionInFixedParent(rect);
    }

    /// <summary>
    /// An arrow from one point of the screen to another; its head is at "to".
    /// </summary>
    public void ShowFixedArrow(Vector2 from, Vector2 to)
    {
        PlaceArrow(CreateArrow().rectTransform, from, to);
    }

    /// <summary>
    /// An arrow pointing at a point of the map, drawn from offset (screen units) away from it; it
    /// follows the point while the camera moves.
    /// </summary>
    public void ShowAnchoredArrow(Vector3 worldPosition, Vector2 offset)
    {
        AddAnchored(CreateArrow().rectTransform, worldPosition, offset, true);
    }

    public void ShowFactionGlow(FactionView faction)
    {
        foreach (StarSystemView starSystem in faction.Systems)
        {
            ShowGlow(starSystem);
        }
    }

    /// <summary>
    /// Glows over every system of the league that the map shows, found by walking the lanes from
    /// its capital.
    /// </summary>
    public void ShowLeagueGlow(LeagueView league)
    {
        List<StarSystemView> visited = new List<StarSystemView> { league.CapitalSystem };
        // visited grows during the walk and doubles as its queue.
        for (int i = 0; i < visited.Count; i++)
        {
            if (visited[i].League == league)
            {
                ShowGlow(visited[i]);
            }

            foreach (StarSystemView linkedSystem in visited[i].LinkedSystems)
            {
                if (!visited.Contains(linkedSystem))
                {
                    visited.Add(linkedSystem);
                }
            }
        }
    }

    public void ClearAnnotations()
    {
        foreach (GameObject annotation in Annotations)
        {
            Destroy(annotation);
        }

        Annotations.Clear();
        AnchoredAnnotations.Clear();
    }

    #endregion

    #region Messages

    private TutorialMessage CreateMessage(Type messageType)
    {
        // An array, since a lone GameManager would convert to bool (Unity objects do) and pick the
        // parameterless overload.
        return (TutorialMessage)Activator.CreateInstance(messageType, new object[] { GameManager });
    }

    private void Show(Type messageType)
    {
        if (CurrentMessage != null && CurrentMessage.GetType() == messageType)
        {
            return;
        }

        // The replaced message's OnClose may show a message of its own; the one asked for wins.
        while (CurrentMessage != null)
        {
            Close(false);
        }

        TutorialMessage message = CreateMessage(messageType);
        CurrentMessage = message;
        TutorialStateManager.CurrentlyShownMessageType = messageType;

        // Events that the message's own OnShow raises (focus changes, triggers) are not its cue to
        // move on, so they are not passed to it.
        IsOpening = true;
        try
        {
            message.OnShow();
        }
        finally
        {
            IsOpening = false;
        }

        if (CurrentMessage == message)
        {
            Window = UIFactory.CreateWithComponent<TutorialWindow>(GameManager.TutorialCanvas);
            Window.InitializeRevisedTutorialWindow(GameManager, message);
        }
    }

    /// <summary>
    /// The message is marked seen before its OnClose, which may show the next message itself; only
    /// when it shows none, and the message finished, does the one chained from it follow.
    /// </summary>
    private void Close(bool isFinished)
    {
        TutorialMessage message = CurrentMessage;
        if (message == null)
        {
            return;
        }

        CurrentMessage = null;
        TutorialStateManager.CurrentlyShownMessageType = null;
        if (Window != null)
        {
            // Hidden at once: Destroy waits for the end of the frame.
            Window.gameObject.SetActive(false);
            Destroy(Window.gameObject);
        }

        Window = null;
        ClearAnnotations();

        TutorialStateManager.TrackSeen(message.GetType());
        message.OnClose();

        if (isFinished && CurrentMessage == null)
        {
            foreach (TutorialMessage template in MessageTemplates)
            {
                if (template.ChainedFromMessageType == message.GetType())
                {
                    Show(template.GetType());
                    break;
                }
            }
        }
    }

    private void TutorialStateManager_EventTriggered(TutorialEvent tutorialEvent)
    {
        if (CurrentMessage != null && !IsOpening)
        {
            CurrentMessage.OnTutorialEvent(tutorialEvent);
        }

        foreach (TutorialMessage template in MessageTemplates)
        {
            if (template.EventTrigger == tutorialEvent && !TutorialStateManager.IsSeen(template.GetType()))
            {
                Show(template.GetType());
                break;
            }
        }
    }

    #endregion

    #region Unity

    private void Update()
    {
        // The window's own button (Next, Close, OK) closes it; that finishes the message.
        if (CurrentMessage != null && (object)Window != null && (Window == null || !Window.gameObject.activeSelf))
        {
            Close(true);
        }
    }

    private void LateUpdate()
    {
        foreach (AnchoredAnnotation annotation in AnchoredAnnotations)
        {
            Vector2 point = GameManager.MapCameraMovement.Camera.WorldToScreenPoint(annotation.WorldPosition).Scale();
            if (annotation.IsArrow)
            {
                PlaceArrow(annotation.Transform, point + annotation.Offset, point);
            }
            else
            {
                annotation.Transform.anchoredPosition = point;
            }
        }
    }

    private void OnDestroy()
    {
        if (GameManager != null)
        {
            TutorialStateManager.EventTriggered -= TutorialStateManager_EventTriggered;
        }
    }

    #endregion

    #region Annotation objects

    /// <summary>
    /// Annotations go on the Tutorial UI Annotations Canvas, which sits under the tutorial window
    /// and the context actions window; it takes the UI scale of the other canvases.
    /// </summary>
    private Image CreateAnnotation(string name)
    {
        GameManager.TutorialUIAnnotationsCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        Image image = UIFactory.CreateWithComponent<Image>(name, GameManager.TutorialUIAnnotationsCanvas.gameObject);
        image.raycastTarget = false;
        Annotations.Add(image.gameObject);
        return image;
    }

    private Image CreateArrow()
    {
        return CreateAnnotation("Tutorial Arrow").SetConcise(AnnotationColor, MainManager.ResourceManager.GetImage("tutorial_arrow"));
    }

    /// <summary>
    /// Only over a system the map shows (as StarController shows its star), so that a glow gives
    /// away no hidden system.
    /// </summary>
    private void ShowGlow(StarSystemView starSystem)
    {
        if (!starSystem.IsVisible && !GameManager.MapManager.ShowNonVisible)
        {
            return;
        }

        Image glow = CreateAnnotation("Tutorial Glow").SetConcise(AnnotationColor.SetAlpha(0.5f), MainManager.ResourceManager.GetImage("tutorial_glow"));
        glow.rectTransform.anchorMin = Vector2.zero;
        glow.rectTransform.anchorMax = Vector2.zero;
        glow.rectTransform.pivot = new Vector2(0.5f, 0.5f);
        glow.rectTransform.sizeDelta = new Vector2(GlowSize, GlowSize);
        AddAnchored(glow.rectTransform, starSystem.GetPosition(), Vector2.zero, false);
    }

    private void AddAnchored(RectTransform rectTransform, Vector3 worldPosition, Vector2 offset, bool isArrow)
    {
        AnchoredAnnotations.Add(new AnchoredAnnotation
        {
            Transform = rectTransform, WorldPosition = worldPosition, Offset = offset, IsArrow = isArrow
        });
        // Placed at once, so it shows where it belongs before the next LateUpdate.
        LateUpdate();
    }

    /// <summary>
    /// The arrow's pivot is its head, and it is turned so that its length runs back to "from".
    /// </summary>
    private static void PlaceArrow(RectTransform arrow, Vector2 from, Vector2 to)
    {
        Vector2 direction = to - from;
        arrow.anchorMin = Vector2.zero;
        arrow.anchorMax = Vector2.zero;
        arrow.pivot = new Vector2(1f, 0.5f);
        arrow.anchoredPosition = to;
        arrow.sizeDelta = new Vector2((float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y), ArrowThickness);
        arrow.localEulerAngles = new Vector3(0f, 0f, (float)(Math.Atan2(direction.y, direction.x) * 180.0 / Math.PI));
    }

    private class AnchoredAnnotation
    {
        public RectTransform Transform;
        public Vector3 WorldPosition;
        public Vector2 Offset;
        public bool IsArrow;
    }

    #endregion
}
