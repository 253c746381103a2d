/*
 * Shows a small panel near the top centre that asks the player to pick a star system, driven by
 * the game's PlayerChooseStarSystemRequested event. The request handler copies the candidates
 * under a lock, keeps the event for validation and hover info, and queues the visible changes on
 * MainManager.ActionQueue. Map hover and focus callbacks then fill in the info text or submit a
 * choice. A choice or cancel clears the list and hides the panel before SetPlayerStarSystemChoice
 * is called, with null sent on cancel.
 */
using System.Collections.Generic;
using log4net;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;

internal class ChooseSystemPanelController : ExtendedBehaviour
{
    private static readonly Vector2 ButtonSize = new Vector2(64, 24);
    private const float Width = 240;
    private const float MessageHeight = 64;

    private const float Margin = 4;
    private const float InfoSpacing = 6;

    private GameManager GameManager;
    private WindowController Window;
    private TextRenderer Message;
    private TextRenderer Info;
    private TextStyledButtonController CancelButton;

    private readonly List<StarSystemView> _ChooseSystemList = new List<StarSystemView>();
    /// <summary>
    /// Guards _ChooseSystemList and LastEvent, which the request handler and the focus and cancel
    /// handlers share.
    /// </summary>
    private readonly object _ChooseSystemLock = new object();
    /// <summary>
    /// Read-only wrapper over the same list, so it reflects later clears and refills.
    /// </summary>
    public IList<StarSystemView> ChooseSystemList { get; private set; }

    private PlayerChooseStarSystemRequestEventArgs LastEvent;
    private StarSystemView LastHoveredSystem;

    private void Awake()
    {
        name = "Choose System Panel";
        ChooseSystemList = _ChooseSystemList.AsReadOnly();

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        UIFactory.SetCustomStretch(Window.gameObject, 0, 0, 1, 1);
        Message = TextRenderer.CreateWithinContainer(gameObject);
        Info = TextRenderer.CreateWithinContainer(gameObject);
        Info.margin = Vector4.zero;
        CancelButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
    }

    public void InitializeChooseSystemPanelController(GameManager gameManager)
    {
        GameManager = gameManager;

        Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None, false,
            WindowController.HeaderType.Simple, true, false);
        Window.IsDarkBackground = true;
        Message.InitializeTextRenderer(GameManager, TextType.PanelBodyFont2, TMPro.TextAlignmentOptions.Center, null, TextLinkMode.Inactive,
            ColorLibrary.Header.ToColor());
        Message.margin = new Vector4(16, 16, 16, 16);

        Info.InitializeTextRenderer(GameManager, TextType.FineText, TMPro.TextAlignmentOptions.Center);

        CancelButton.Text = Parameters.GetString("Map.ChooseSystemPanel.CancelButton");
        CancelButton.Clicked += CancelButton_Clicked;


        GameManager.Game.PlayerChooseStarSystemRequested += Game_PlayerChooseStarSystemRequested;

        // The panel stays hidden until a request arrives.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Acts only while visible and after at least one request. Leaving a system clears the info
    /// only if it was the last one hovered, so a late exit from an earlier system does not wipe
    /// newer info.
    /// </summary>
    public void OnHoverStarSystem(StarSystemView starSystem, bool show)
    {
        if (gameObject.activeSelf && LastEvent != null)
        {
            if (!show)
            {
                if (starSystem == LastHoveredSystem)
                {
                    Info.SetText(LazyText.Get());
                    UpdateSize(LastEvent.CanCancel);
                }
            }
            else
            {
                var infoText = LazyText.Get();

                LastEvent.AppendInfo(starSystem, infoText);

                Info.SetText(infoText);
                UpdateSize(LastEvent.CanCancel);
                LastHoveredSystem = starSystem;
            }
        }
    }

    /// <summary>
    /// A focus counts as a choice only if the system is a current candidate and the request's
    /// IsValid accepts it. Clearing the list inside the lock stops a second focus from submitting
    /// again, and with an empty list Contains fails before LastEvent is read.
    /// </summary>
    public void OnFocusStarSystem(StarSystemView starSystem)
    {
        bool chosen;
        lock (_ChooseSystemLock)
        {
            chosen = _ChooseSystemList.Contains(starSystem) && LastEvent.IsValid(starSystem);
            if (chosen) _ChooseSystemList.Clear();
        }
        if (chosen)
        {
            gameObject.SetActive(false);
            GameManager.Game.SetPlayerStarSystemChoice(starSystem);
        }
    }

    /// <summary>
    /// Only list and event state are touched here. Text and canCancel are copied into locals, and
    /// every Unity object change is left to the queued action.
    /// </summary>
    private void Game_PlayerChooseStarSystemRequested(object sender, PlayerChooseStarSystemRequestEventArgs e)
    {
        var text = e.Text;
        var canCancel = e.CanCancel;
        lock (_ChooseSystemLock)
        {
            _ChooseSystemList.Clear();
            _ChooseSystemList.AddFromList(e.CandidateList);
            LastEvent = e;
        }
	
        Log.Info("Engine Event: Player Choosing System");
        //move gameobjects to mainthread
        MainManager.ActionQueue.Add(() =>
        {
            GameManager.OnGalaxyUpdated();
            gameObject.SetActive(true);
            Message.SetText(text);
            Info.SetText(LazyText.Get());
            if (canCancel) CancelButton.gameObject.SetActive(true);
            else CancelButton.gameObject.SetActive(false);
            UpdateSize(canCancel);
        });
    }

    /// <summary>
    /// Hides the panel and clears the list before reporting null, so a later focus cannot also
    /// submit a choice.
    /// </summary>
    private void CancelButton_Clicked(object sender, PointerEventData eventData)
    {
        gameObject.SetActive(false);
        lock (_ChooseSystemLock)
        {
            _ChooseSystemList.Clear();
        }
        GameManager.Game.SetPlayerStarSystemChoice(null);
    }


    /// <summary>
    /// Height is 64 + info height + 6, plus 24 when cancel is allowed. Without cancel, cancelRect
    /// is Rect.zero, so an info height of 20 gives a size of 90, with the info at 6–26 and the
    /// message at 26–90. With cancel, the button is centred at x = (240 - 64) / 2 = 88.
    /// </summary>
    private void UpdateSize(bool canCancel)
    {
        var infoSize = Info.GetPreferredValues();
        var buttonSize = canCancel ? ButtonSize : Vector2.zero;
        Vector2 size = new Vector2(Width,  MessageHeight + infoSize.y + InfoSpacing + (canCancel ? ButtonSize.y : 0));
      
      UIFactory.SetSize(gameObject, size);
        UIFactory.SetPositionFromTopMiddle(gameObject, 0, -10);

         var cancelRect = canCancel ? new Rect((size.x - buttonSize.x) * 0.5f, Margin, buttonSize.x, buttonSize.y) : Rect.zero;
         if (canCancel) UIFactory.SetPositionInFixedParent(CancelButton.gameObject, cancelRect);

         var infoRect = new Rect(0, cancelRect.yMax + InfoSpacing, size.x, infoSize.y);
        UIFactory.SetPositionInFixedParent(Info.ContainerObject, infoRect);

        var messageRect = new Rect(0, infoRect.yMax, size.x, MessageHeight);
        UIFactory.SetPositionInFixedParent(Message.ContainerObject, messageRect);
    }

 
    private static ILog Log = LogManager.GetLogger(typeof(ChooseSystemPanelController));
}
