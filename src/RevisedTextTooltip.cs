/*
 * Builds a tooltip window holding a title and a body text renderer, then sizes it to fit its text.
 * Awake creates the window and both renderers, so InitializeRevisedTextTooltip, which styles them,
 * must run after it. SetText fills the renderers, hides any that are empty, and searches for a
 * width by shrinking from MaxSize.x. The tooltip either takes the size the search found or, when
 * the text is too tall, falls back to MaxSize and splits the height between title and body.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

class RevisedTextTooltip : PooledBehaviour
{
	const float Margin = 8;
	private static readonly Vector2 MaxSize = new Vector2(1000, 650);

	WindowController Window;
	TextRenderer TitleText;
	TextRenderer BodyText;

	void Awake()
	{
		name = "Text Tooltip";

		gameObject.AddComponent<RectTransform>();

		Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
		UIFactory.SetCustomStretch(Window.gameObject, 0, 0, 1, 1);
		Window.Content.AddComponent<Image>().SetConcise(ColorLibrary.WindowBackgroundDarkerTint.ToColor());

		TitleText = UIFactory.CreateWithComponent<TextRenderer>(Window.Content);
		BodyText = UIFactory.CreateWithComponent<TextRenderer>(Window.Content);
	}

	const float WidthSearchMultiplier = .9375f;
	const float MinWidth = 160;

	public void InitializeRevisedTextTooltip(GameManager gameManager)
	{
		Window.InitializeWindowController(gameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None, false, WindowController.HeaderType.Simple, true);

		TitleText.InitializeTextRenderer(gameManager, Telmetra.StarDynasties.Engine.UI.TextType.Subhead, TextAlignmentOptions.TopLeft);
		TitleText.margin = new Vector4(Margin, Margin, Margin, Margin); // Left, Top, Right, Bottom

		BodyText.InitializeTextRenderer(gameManager, Telmetra.StarDynasties.Engine.UI.TextType.Regular, TextAlignmentOptions.TopLeft);
		BodyText.margin = new Vector4(Margin, Margin, Margin, Margin);
	}

	public void SetText(LazyText title, LazyText body, bool canClickToExpand)
	{
		name = "Text Tooltip (" + (title == null ? string.Empty : title.ToString()) + ")";

		bool hasTitle = title != null && !title.IsEmpty;
		TitleText.gameObject.SetActive(hasTitle);
		if (hasTitle)
		TitleText.SetText(title);

		bool hasBody = body != null && !body.IsEmpty;
		BodyText.gameObject.SetActive(hasBody);
		if (hasBody)
		BodyText.SetText(body);

		// Starts one step above MaxSize.x so the first pass measures at exactly 1000: 1000 /
		// 0.9375 ≈ 1066.67, times 0.9375 gives 1000.
		float width = MaxSize.x / WidthSearchMultiplier;

		float totalHeight;
		Vector2 titleSize, bodySize;
		do
		{
			width *= WidthSearchMultiplier;

			titleSize = hasTitle ? TitleText.GetPreferredValues(width, 24) : new Vector2(0, 0);
			bodySize = hasBody ? BodyText.GetPreferredValues(width, 24) : new Vector2(0, 0);

			totalHeight = titleSize.y + bodySize.y;
		} while (totalHeight <= MaxSize.y && (width / totalHeight > 1.78f) && width > MinWidth); // 1.78 is the target aspect ratio.

		// The height tested here is the one measured at the last, narrowest width tried. If that
		// step pushed the height past 650, the full-size branch below is used.
		if (totalHeight <= MaxSize.y)
		{
			// Adds 8 on each side, 16 in all. The heights are used as measured.
			width += Margin * 2;
			float titleHeight = hasTitle ? titleSize.y : 0;
			float bodyHeight = hasBody ? bodySize.y : 0;

			UIFactory.SetSize(gameObject, width, titleHeight + bodyHeight);
			UIFactory.SetSize(TitleText.gameObject, width, titleHeight);
			UIFactory.SetSize(BodyText.gameObject, width, bodyHeight);
		}
		else
		{
			if (canClickToExpand)
			{
				// Puts the prefix before the body when the text overflows and clicking can expand
				// it.
				LazyText appendedBody = LazyText.Get(Parameters.GetString("TextTooltip.ClickToSeeInFullPrefix")).Append(body);
				BodyText.SetText(appendedBody);
			}

			UIFactory.SetSize(gameObject, MaxSize);

			// The title is capped at 650 − 24 = 626, which leaves at least 24 for the body. The
			// body gets whatever height is left.
			var titleHeight = Math.Min(titleSize.y + Margin, MaxSize.y - 24); // Ensure the body is always at least one character of text tall.
			var bodyHeight = Math.Min(bodySize.y + Margin, MaxSize.y - titleHeight);
			UIFactory.SetSize(TitleText.gameObject, MaxSize.x, titleHeight);
			UIFactory.SetSize(BodyText.gameObject, MaxSize.x, bodyHeight);
		}
	}
}
