/*
 * Builds a centered notice dialog once and then reuses it, with a title, a half-transparent body
 * and a single close button. Initialization creates the panel and leaves it hidden. Open fills in
 * the texts and width and shows the panel, and the close button simply hides it again.
 */
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine;
using TMPro;
using UnityEngine.EventSystems;

internal class GeneralNoticeSubMenuController : SubMenuController
{
    /// <summary>
    /// Root object that Open and Close show or hide; it is created only in
    /// InitializeWelcomeSubMenuController, which must therefore run before either of them.
    /// </summary>
    private GameObject Panel;
    private TextRenderer TitleRenderer;
    private TextRenderer BodyRenderer;
    private ButtonController CloseButton;

    public GeneralNoticeSubMenuController()
		: base()
	{        
    }

    public void InitializeWelcomeSubMenuController(GameObject menuContainer)
    {
        // Panel
		Panel = UIFactory.CreateEmpty ("General Notice Panel", menuContainer);
		Panel.AddComponent<Image> ().SetConcise (Color.black, UIFactory._BorderSprite);
		// 680 matches Open's default width, so an Open call without a width keeps the panel at the
		// size it was built with.
		Panel.AddComponent<LayoutElement> ().SetConcise (preferredWidth: 680);
		UIFactory.AddLayoutGroup<VerticalLayoutGroup> (Panel);

		// Panel Contents
		var panelContents = UIFactory.CreateEmpty ("General Notice Panel Contents", Panel);
		UIFactory.AddLayoutGroup<VerticalLayoutGroup> (panelContents, spacing: 8);
		UIFactory.AddContentSizeFitter (panelContents, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

		// Title
		TitleRenderer = TextRenderer.CreateWithinContainer (panelContents);
		TitleRenderer.InitializeTextRenderer (null, TextType.Header2, TextAlignmentOptions.Center);
		TitleRenderer.ContainerLayoutElement.SetConcise (minWidth: 300, preferredHeight: 24);

		// Body
		BodyRenderer = TextRenderer.CreateWithinContainer (panelContents, new Color(0f,0f,0f,0.5f));
		BodyRenderer.InitializeTextRenderer (null, TextType.Header4, TextAlignmentOptions.Center);
		BodyRenderer.ContainerLayoutElement.SetConcise (minWidth: 300, preferredHeight: 340);
		// The 24-unit margin on every side keeps body text away from the border sprite inside the
		// 340-high area.
		BodyRenderer.margin = new Vector4 (24, 24, 24, 24);

		// Close Button
		CloseButton = MainMenuController.AddButton (panelContents, Parameters.GetString ("Menu.General.CloseButton"));
		CloseButton.SetColors (normal: new Color (1f, 0.5f, 0, 0.2f), highlighted: new Color (1f, 0.5f, 0, 0.5f), pressed: new Color (1f, 0.5f, 0, 0.25f));
		CloseButton.Clicked += CloseButton_Clicked;

		// The dialog starts hidden, so nothing shows until Open is called.
		Close ();
    }

	public void Close()
	{
		Panel.SetActive (false);
	}

	public void Open(LazyText title, LazyText body, string buttonText, float width = 680)
	{
		Close ();
		Panel.SetActive (true);
		// The width is applied again on every Open, so a call with width 400 narrows the panel,
		// and the next call without a width sets it back to 680.
		Panel.GetComponent<LayoutElement> ().SetConcise (preferredWidth: width);

		TitleRenderer.SetText (title);
		BodyRenderer.SetText (body);
		CloseButton.SetText (buttonText);
	}

	/// <summary>
	/// The handler only hides the panel, and the old texts stay until the next Open overwrites
	/// them.
	/// </summary>
	private void CloseButton_Clicked(object sender, PointerEventData eventData)
	{
		Close ();
	}
}
