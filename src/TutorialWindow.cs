/*
 * Shows one tutorial message as a top-level window on the tutorial canvas. Initialization picks
 * the main button and its label from the message's ButtonAction, adds a close button if the
 * message supplies its own close text, and fills the title and body. It then sizes the body to fit
 * the text and places the window according to the message's alignment and position. Dragging
 * reapplies that placement with the drag offset. When the message supplies close text, close
 * clicks are passed to the message.
 */
using System;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Window that contains tutorial information.
/// </summary>
internal class TutorialWindow : TopLevelWindowController
{
    private const float MaxBodyWidth = 640f;

    /// <summary>
    /// Starting width for the Resize search and the smallest body height allowed.
    /// </summary>
    private static readonly Vector2 MinBodySize = new Vector2(300f, 64f);

    private TextRenderer BodyTextRenderer;
	private TutorialMessage Message;

    public TutorialWindow()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        IsDarkBackground = true;
        HasHeaderCloseButton = false;
        BodyTextRenderer = TextRenderer.CreateWithinContainer(Content);
        UIFactory.SetCustomStretch(BodyTextRenderer.ContainerObject, 0f, 0f, 1f, 1f);
    }

    public void InitializeRevisedTutorialWindow(GameManager gameManager, TutorialMessage message)
    {
        InitializeTopLevelWindowController(gameManager, gameManager.TutorialCanvas, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true);
        Message = message;

        // Next and Close each get their own label, None hides the button, and every other action,
        // such as OK, gets the OK label.
        if (Message.ButtonAction == TutorialMessage.ButtonActions.Next)
        {
            HasOKButton = true;
            OKButtonText = Parameters.GetString("Tutorial.Window.NextButton");
        }
        else if (Message.ButtonAction == TutorialMessage.ButtonActions.None)
        {
            HasOKButton = false;
        }
        else if (Message.ButtonAction == TutorialMessage.ButtonActions.Close)
        {
            HasOKButton = true;
            OKButtonText = Parameters.GetString("Tutorial.Window.CloseButton");
        }
        else
        {
            HasOKButton = true;
            OKButtonText = Parameters.GetString("Tutorial.Window.OKButton");
        }

        // A close button is added only when the message gives close text, and that text becomes
        // its label.
        if (!String.IsNullOrEmpty(Message.OverrideCloseButtonText))
        {
            HasCloseButton = true;
            CloseButtonText = Message.OverrideCloseButtonText;
        }
        
        using (var text = LazyText.Get())
        {
            // The title is built in the pooled text that this block disposes. The body is passed
            // to the renderer in a separate instance that is not disposed here.
            var title = message.AppendTitle(text).ToString();
            SetTitle(title);
            BodyTextRenderer.InitializeTextRenderer(GameManager, TextType.Large, text: message.AppendBody(LazyText.Get() /* Uses new instance, because TextRenderer might parse the object inbetween calls */));

            // The size is set before positioning, so the clamped placement works with the final
            // window size.
            Resize();
            RePosition();

            name = "Tutorial Window (" + title + ")";
        }
    }

    protected override void OnDragged(PointerEventData eventData)
    {
        base.OnDragged(eventData);
        RePosition();
    }

    protected override bool OnCloseButtonClicked()
    {
        // Messages with their own close text decide the result themselves; the base message
        // returns true.
        if (!String.IsNullOrEmpty(Message.OverrideCloseButtonText))
        {
            return Message.OnCloseButtonClick();
        }

        return base.OnCloseButtonClicked();
    }

	// Fancy resizing logic:
	// * Find width and height so that the textbox is 'as square as possible'. Start out narrow.
	// * Max out at 640 pixels wide, so that it doesn't become difficult to read.
	private void Resize()
	{
		// Widens the body in steps of 20 from 300 until its height is at most width/1.6. Example:
		// if the text is 300 tall at width 320 it keeps going, because 300 > 200. Past 640 it
		// continues only while each step still changes the measured height.
		var width = MinBodySize.x;
		
		// The starting height of twice the width makes sure the loop runs at least once.
		var preferredValues = new Vector2(width, width*2);
		while (preferredValues.y > width/1.6f)
		{
            width += 20;

			var prevHeight = preferredValues.y;
            // Measures the body text laid out at the trial width; y is the height it needs.
            preferredValues = BodyTextRenderer.GetPreferredValues(width, 0);
			if (preferredValues.y == prevHeight && width >= MaxBodyWidth)
			{
				break; // No improvement? Max limit? Kick out.
			}
		}

        // Adds 16 of padding to each dimension and keeps the height at least 64 before padding.
        preferredValues = new Vector2(width + 16f, Mathf.Max(preferredValues.y, MinBodySize.y) + 16f);
        SetSize(preferredValues);
    }

	private void RePosition()
	{
		// Every CornerAlignment value has a case. Each one adds the window's drag offset to the
		// message position, so the window stays where it was dragged.
		switch (Message.Alignment)
		{
			case TutorialMessage.CornerAlignment.Centre:
				SetAtMidpointClamped(Message.Position.x + DragOffset.x, Message.Position.y + DragOffset.y);
				break;
			case TutorialMessage.CornerAlignment.TopLeft:
				SetPositionFromTopLeftClamped(Message.Position.x + DragOffset.x, Message.Position.y + DragOffset.y);
				break;
			case TutorialMessage.CornerAlignment.TopRight:
				SetPositionFromTopRightClamped(Message.Position.x + DragOffset.x, Message.Position.y + DragOffset.y);
				break;
			case TutorialMessage.CornerAlignment.BottomLeft:
				SetPositionFromBottomLeftClamped(Message.Position.x + DragOffset.x, Message.Position.y + DragOffset.y);
				break;
			case TutorialMessage.CornerAlignment.BottomRight:
				SetPositionFromBottomRightClamped(Message.Position.x + DragOffset.x, Message.Position.y + DragOffset.y);
				break;
		}
	}
}
