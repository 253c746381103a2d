/*
 * Builds a character-creation panel with a name label and input, a randomize button, a live
 * portrait preview and a column of labelled left/right arrow pairs, each pair stepping one
 * appearance feature of a shared DynamicPortrait. Palettes for house colours, costume colours and
 * skin settings are built once in the static constructor and shared by all instances. Per-feature
 * palette positions live in fields and are clamped by the Set* methods. Arrow clicks run a change
 * action, mark the portrait as customized and refresh the preview. NewGame replaces the portrait,
 * applies a house colour and randomizes every feature and the name, so it depends on the controls
 * Awake creates.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Appearance;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Appearance = Telmetra.StarDynasties.Engine.Appearance;
using Simulation = Telmetra.StarDynasties.Engine.Simulation;

/// <summary>
/// Allows you to select a portrait for your character, as well as his/her name.
/// </summary>
class PortraitSelector : ExtendedBehaviour
{
	static readonly Vector2 PortraitSize = new Vector2(320, 320);
	static readonly Vector2 Spacing = new Vector2(6, 4);
	static readonly Vector2 LabelSpacing = new Vector2(6, 2);
	static readonly Vector2 TitleSize = new Vector2(PortraitSize.x, 32);
	/// <summary>
	/// Name label and input each take half the portrait width minus half a gap, 160 - 3 = 157, so
	/// label 0..157, gap 6 and input 163..320 line up with the portrait below.
	/// </summary>
	static readonly Vector2 NameInputSize = new Vector2(PortraitSize.x * 0.5f - Spacing.x * 0.5f, 32);
	static readonly Vector2 NameLabelSize = new Vector2(PortraitSize.x * 0.5f - Spacing.x * 0.5f, 32);
	static readonly Vector2 RandomizeButtonSize = new Vector2(PortraitSelectorLabel.Size.x, 32);

	/// <summary>
	/// Width is 320 + 6 + 140 = 466 (portrait, gap, label column); height is 320 + 32 + 32 + 8 =
	/// 392, covering the name row, portrait and title.
	/// </summary>
	public static readonly Vector2 Size = new Vector2(PortraitSize.x + Spacing.x + PortraitSelectorLabel.Size.x, PortraitSize.y + TitleSize.y + NameInputSize.y + Spacing.y * 2);
	public DynamicPortrait Portrait = new DynamicPortrait();
	private readonly System.Random Random = new System.Random();
	public string Name { get { return NameInputField.Text; } }
	/// <summary>
	/// Set only by the arrow buttons wired in AddLabel, never by Randomize or NewGame.
	/// </summary>
	public bool WasCustomized { get; private set; }
	readonly List<PortraitSelectorLabel> LabelList = new List<PortraitSelectorLabel>();

	static readonly List<RGBColor> _HouseColorList = new List<RGBColor>();
	/// <summary>
	/// Read-only view for outside callers over the same list the static constructor fills.
	/// </summary>
	public static readonly System.Collections.Generic.IList<RGBColor> HouseColorList = _HouseColorList.AsReadOnly();
	static readonly List<RGBColor> CostumeColorList = new List<RGBColor>();
	struct SkinConfig { public float H, S, V; public SkinConfig(float h, float s, float v) { H = h; S = s; V = v; } }
	static readonly List<SkinConfig> SkinConfigList = new List<SkinConfig>();

	TextRenderer NameLabelTextRenderer;
	InputFieldController NameInputField;
	TextStyledButtonController RandomizeButton;
	PortraitController PortraitController;
	TextRenderer TitleTextRenderer;

	/// <summary>
	/// Current palette positions; the Change* methods step these and the matching Set* method
	/// clamps them and writes the clamped value back, so a step past either end stays at that end
	/// instead of wrapping.
	/// </summary>
	int HouseColorID = 0;
	int CostumeColorID = 0;
	int HairColorID = 0;
	int EyeColorID = 0;
	int SkinColorID = 0;
	public event Action NameChanged;

	static PortraitSelector()
	{
		// Each channel takes 25, 135 and 245, giving 27 colours, and every one goes into the
		// costume palette.
		for (int r = 25; r <= 255; r += 110)
			for (int g = 25; g <= 255; g += 110)
				for (int b = 25; b <= 255; b += 110)
				{
					// Channel levels differ by 110 or 220, so any non-gray colour scores at least
					// 220; only the three grays (equal channels, score 0) are left out, leaving 24
					// house colours.
					if (Math.Abs(r - g) + Math.Abs(r - b) + Math.Abs(g - b) >= 100)
						_HouseColorList.Add(new RGBColor(r, g, b));

					CostumeColorList.Add(new RGBColor(r, g, b));
				}

		// Each loop takes three values, with bounds just past the last wanted value, so the skin
		// list holds 3 x 3 x 3 = 27 entries.
		for (float v = 1; v >= -0.1f; v -= 0.5f)
			for (float s = 0; s <= 1.1f; s += 0.5f)
				for (float h = 1; h >= -0.1f; h -= 0.5f)
					SkinConfigList.Add(new SkinConfig(h, v, s));
	}

	private void Awake()
	{
		name = "Portrait Selector";

		// The layout below positions children through RectTransform, so one is added if the object
		// lacks it.
		if (gameObject.GetComponent<RectTransform>() == null)
			gameObject.AddComponent<RectTransform>();

		NameLabelTextRenderer = TextRenderer.CreateWithinContainer(gameObject, new Color(0, 0, 0, 0.5f));
		NameLabelTextRenderer.InitializeTextRenderer(null, TextType.MAIN_MENU__TITLE_TEXT, TMPro.TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString("Main.NewGame.PortraitSelector.NameLabel")));
		NameLabelTextRenderer.margin = new Vector4(4, 4, 4, 4);
		Rect nameLabelRect = new Rect(0, 0, NameLabelSize.x, NameLabelSize.y);
		UIFactory.SetPositionInFixedParent(NameLabelTextRenderer.ContainerObject, nameLabelRect);

		NameInputField = InputFieldController.Create(gameObject);
		NameInputField.ValueChanged += NameInputField_ValueChanged;
		// Sits right of the name label on the same row; the randomize button follows, ending at x
		// = 466, the full Size width.
		Rect nameInputRect = new Rect(nameLabelRect.xMax + Spacing.x, nameLabelRect.yMin, NameInputSize.x, NameInputSize.y);
		UIFactory.SetPositionInFixedParent(NameInputField.gameObject, nameInputRect);
		NameInputField.RestyleMenu();
		
		RandomizeButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
		Rect randomizeButtonRect = new Rect(nameInputRect.xMax + Spacing.x, nameLabelRect.yMin, RandomizeButtonSize.x, RandomizeButtonSize.y);
		UIFactory.SetPositionInFixedParent(RandomizeButton.gameObject, randomizeButtonRect);
		RandomizeButton.Text = Parameters.GetString("Main.NewGame.PortraitSelector.RandomizeButton");
		RandomizeButton.HighlightColor = new Color(1f, 0.5f, 0f, 1f);
		RandomizeButton.Clicked += RandomizeButton_Clicked;

		var portraitControllerGO = UIFactory.CreateEmpty(gameObject);
		PortraitController = UIFactory.CreateWithComponent<PortraitController>(portraitControllerGO);
		PortraitController.InitializePortraitController();
		UIFactory.SetCustomStretch(PortraitController.gameObject, 0, 0, 1, 1);
		// Hands the current Portrait instance to the controller; NewGame later replaces Portrait,
		// and Randomize passes the new instance again.
		PortraitController.SetPortrait(Portrait);

		// The portrait starts below the name row at y = 32 + 4 = 36.
		Rect portraitRect = new Rect(0, nameLabelRect.yMax + Spacing.y, PortraitSize.x, PortraitSize.y);
		UIFactory.SetPositionInFixedParent(portraitControllerGO, portraitRect);
		// The label column starts right of the portrait at x = 326 and y = 36 - 4 + 14 = 46; the
		// rect has no size, and AddLabel moves it down 22 per label.
		Rect labelRect = new Rect(portraitRect.xMax + Spacing.x, portraitRect.yMin - Spacing.y + 14, 0, 0);

		// Call order is the top-to-bottom order on screen; the facing and sex rows use one toggle
		// for both arrows, and colour rows go through the clamped palette steps.
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.Accessory"), () => { Portrait.AccessoryID--; }, () => { Portrait.AccessoryID++; }, ref labelRect);
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.ClothColor"), () => ChangeCostumeColor(false), () => ChangeCostumeColor(true), ref labelRect);
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.Clothing"), () => { Portrait.CostumeID--; }, () => { Portrait.CostumeID++; }, ref labelRect);
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.Mouth"), () => { Portrait.MouthID--; }, () => { Portrait.MouthID++; }, ref labelRect);
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.Nose"), () => { Portrait.NoseID--; }, () => { Portrait.NoseID++; }, ref labelRect);
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.EyeColor"), () => ChangeEyeColor(false), () => ChangeEyeColor(true), ref labelRect);
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.Eyes"), () => { Portrait.EyesID--; }, () => { Portrait.EyesID++; }, ref labelRect);
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.Eyebrows"), () => { Portrait.EyebrowsID--; }, () => { Portrait.EyebrowsID++; }, ref labelRect);
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.HairColor"), () => ChangeHairColor(false), () => ChangeHairColor(true), ref labelRect);
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.Hair"), () => { Portrait.HairID--; }, () => { Portrait.HairID++; }, ref labelRect);
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.Face"), () => { Portrait.FaceID--; }, () => { Portrait.FaceID++; }, ref labelRect);
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.FacingDirection"), ToggleDirection, ToggleDirection, ref labelRect);
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.SkinColor"), () => ChangeSkinColor(false), () => ChangeSkinColor(true), ref labelRect);
		AddLabel(Parameters.GetString("Main.NewGame.PortraitSelector.Category.Sex"), ToggleSex, ToggleSex, ref labelRect);

		TitleTextRenderer = TextRenderer.CreateWithinContainer(gameObject, null);
		TitleTextRenderer.InitializeTextRenderer(null, TextType.LABEL, TMPro.TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString("Main.NewGame.PortraitSelector.StartingCharacterLabel")));
		// The title sits under the portrait at y = 356 + 2 = 358 and ends at 390, inside the 392
		// height.
		Rect titleRect = new Rect(0, portraitRect.yMax + LabelSpacing.y, TitleSize.x, TitleSize.y);
		UIFactory.SetPositionInFixedParent(TitleTextRenderer.ContainerObject, titleRect);
	}
	public void NewGame()
	{
		// Replacing the instance discards all earlier edits; age is set to 45 and house rank to
		// MINI, and neither is randomized.
		Portrait = new DynamicPortrait();
		Portrait.IsVisible = true;
		Portrait.AgeInYears = 45;
		Portrait.RankOfHouse = HouseType.MINI;
		// Steps the house index down one (clamped at 0) and applies it, which sets the new
		// portrait's costume highlight colour.
		ChangeHouseColor(false);
		Randomize();
	}
	void NameInputField_ValueChanged(InputFieldController obj)
	{
		// Forwards input changes to NameChanged listeners; with no subscribers nothing happens.
		if (NameChanged != null)
			NameChanged();
	}

	void RandomizeButton_Clicked(object sender, PointerEventData eventData)
	{
		Randomize();
	}
	public void SetHouseColor(int id)
	{
		// Clamps to the palette range, e.g. 30 becomes 23 and -1 becomes 0 with 24 house colours,
		// and refreshes the preview itself, unlike the other colour setters, whose callers
		// refresh.
		HouseColorID = Math.Max(0, Math.Min(_HouseColorList.Count - 1, id));

		Portrait.CostumeHighlightColor = _HouseColorList[HouseColorID];

		PortraitController.UpdateContents();
	}
	void Randomize()
	{
		// Sex must be set before the name is generated at the end, which takes it as input.
		Portrait.Sex = Random.Next(2) == 0 ? BiologicalSex.MALE : BiologicalSex.FEMALE;
		SetSkinColor(Random.Next(SkinConfigList.Count));

		// ID is 0 or 1, the same two values ToggleDirection flips between.
		Portrait.ID = Random.Next(2) == 0 ? 0 : 1;

		// Next(Max + 1) yields 0 to Max inclusive for each feature.
		Portrait.FaceID = Random.Next(Portrait.MaxFaceID + 1);

		Portrait.HairID = Random.Next(Portrait.MaxHairID + 1);
		SetHairColor(Random.Next(Appearance.HairColorSet.ColorList.Count));

		Portrait.EyebrowsID = Random.Next(Portrait.MaxEyebrowsID + 1);

		Portrait.EyesID = Random.Next(Portrait.MaxEyesID + 1);
		SetEyeColor(Random.Next(Appearance.EyeColorSet.ColorList.Count));

		Portrait.NoseID = Random.Next(Portrait.MaxNoseID + 1);
		Portrait.MouthID = Random.Next(Portrait.MaxMouthID + 1);

		Portrait.CostumeID = Random.Next(Portrait.MaxCostumeID + 1);
		// Maps a generated costume colour onto the nearest palette entry so the arrows can step on
		// from it.
		SetCostumeColorRandomly();

		Portrait.AccessoryID = Random.Next(Portrait.MaxAccessoryID + 1);

		// One SetPortrait after all changes refreshes the preview; the colour Set* methods called
		// above do not.
		PortraitController.SetPortrait(Portrait);

		NameInputField.Text = Simulation.Core.Names.CharacterNameGenerator.GetName(Random.Next(), Portrait.Sex);
	}
	void ToggleSex()
	{
		// Does not refresh the preview; the AddLabel handler calls UpdateContents after it.
		if (Portrait.Sex == BiologicalSex.MALE)
			Portrait.Sex = BiologicalSex.FEMALE;
		else
			Portrait.Sex = BiologicalSex.MALE;
	}
	void ToggleDirection()
	{
		Portrait.ID = Portrait.ID == 0 ? 1 : 0;
		PortraitController.SetPortrait(Portrait);
	}
	void ChangeHouseColor(bool incOrDec)
	{
		// True steps up and false steps down; the field may pass a palette end here, and
		// SetHouseColor pulls it back.
		HouseColorID += incOrDec ? +1 : -1;
		SetHouseColor(HouseColorID);
	}
	void ChangeCostumeColor(bool incOrDec)
	{
		CostumeColorID += incOrDec ? +1 : -1;
		SetCostumeColor(CostumeColorID);
	}
	void SetCostumeColor(int id)
	{
		CostumeColorID = Math.Max(0, Math.Min(CostumeColorList.Count - 1, id));
		Portrait.CostumeBaseColor = CostumeColorList[CostumeColorID];
	}
	void ChangeHairColor(bool incOrDec)
	{
		HairColorID += incOrDec ? +1 : -1;
		SetHairColor(HairColorID);
	}
	void SetHairColor(int id)
	{
		HairColorID = Math.Max(0, Math.Min(Appearance.HairColorSet.ColorList.Count - 1, id));

		Portrait.HairColor = Appearance.HairColorSet.ColorList[HairColorID];
	}
	void ChangeEyeColor(bool incOrDec)
	{
		EyeColorID += incOrDec ? +1 : -1;
		SetEyeColor(EyeColorID);
	}
	void SetEyeColor(int id)
	{
		EyeColorID = Math.Max(0, Math.Min(Appearance.EyeColorSet.ColorList.Count - 1, id));
		Portrait.IrisColor = Appearance.EyeColorSet.ColorList[EyeColorID];
	}
	void ChangeSkinColor(bool incOrDec)
	{
		SkinColorID += incOrDec ? +1 : -1;
		SetSkinColor(SkinColorID);
	}
	void SetSkinColor(int id)
	{
		// All three skin values come from one config entry, so they change together.
		SkinColorID = Math.Max(0, Math.Min(SkinConfigList.Count - 1, id));

		Portrait.NormalizedSkinColor_HueShift = SkinConfigList[SkinColorID].H;
		Portrait.NormalizedSkinColor_DarkContrast = SkinConfigList[SkinColorID].S;
		Portrait.NormalizedSkinColor_ValueShift = SkinConfigList[SkinColorID].V;
	}
	private class PortraitSelectorLabel : ExtendedBehaviour
	{
		public const int Spacing = 2;
		public const int Height = 20;
		public const int LabelWidth = 96;
		public const int ButtonWidth = 20;

		/// <summary>
		/// 140 by 20: label 96, gap 2, button 20, gap 2, button 20.
		/// </summary>
		public static readonly Vector2 Size = new Vector2(LabelWidth + Spacing + ButtonWidth + Spacing + ButtonWidth, Height);

		public TextRenderer TextRenderer { get; private set; }
		public IconStyledButtonController LeftButton { get; private set; }
		public IconStyledButtonController RightButton { get; private set; }

		private void Awake()
		{
			name = "Label";

			TextRenderer = TextRenderer.CreateWithinContainer(gameObject, new Color(0, 0, 0, 0.5f));
			Rect textRendererRect = new Rect(0, 0, LabelWidth, Height);
			UIFactory.SetPositionInFixedParent(TextRenderer.ContainerObject, textRendererRect);
			// Text starts empty; AddLabel sets it right after creation, relying on this Awake
			// having already built TextRenderer.
			TextRenderer.InitializeTextRenderer(null, TextType.MAIN_MENU__TITLE_TEXT, TMPro.TextAlignmentOptions.Left, null);
			TextRenderer.margin = new Vector4(4, 0, 4, 0);

			LeftButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
			LeftButton.Icon.SetConcise(new Color(1f, 0.5f, 0f, 0.5f), MainManager.ResourceManager.GetImage("window_back_button"), null);
			LeftButton.Margin = 0;
			// The left button sits at x 98 and the right at x 120, so the row ends at 140,
			// matching Size.x.
			Rect leftButtonRect = new Rect(textRendererRect.xMax + 2, 0, 20, 20);
			UIFactory.SetPositionInFixedParent(LeftButton.gameObject, leftButtonRect);
			LeftButton.HighlightColor = new Color(1f, 0.5f, 0f, 1f);
			

			RightButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
			RightButton.Icon.SetConcise(new Color(1f, 0.5f, 0f, 0.5f), MainManager.ResourceManager.GetImage("window_forward_button"), null);
			RightButton.Margin = 0;
			Rect rightButtonRect = new Rect(leftButtonRect.xMax + 2, 0, 20, 20);
			UIFactory.SetPositionInFixedParent(RightButton.gameObject, rightButtonRect);
			RightButton.HighlightColor = new Color(1f, 0.5f, 0f, 1f);
		}
	}

	private void AddLabel(string name, Action leftClick, Action rightClick, ref Rect positionRect)
	{
		var label = UIFactory.CreateWithComponent<PortraitSelectorLabel>(gameObject);

		label.TextRenderer.SetText(LazyText.Get(name));

		UIFactory.SetPositionInFixedParent(label.gameObject, positionRect);

		// A null action leaves that arrow without a handler; every call in Awake passes both.
		if (leftClick != null)
			label.LeftButton.Clicked += (s, e) =>
			{
				WasCustomized = true;

				leftClick();
				// The refresh runs after the action so the preview shows the changed portrait.
				PortraitController.UpdateContents();
			};

		if (rightClick != null)
			label.RightButton.Clicked += (s, e) =>
			{
				WasCustomized = true;

				rightClick();
				PortraitController.UpdateContents();
			};
		
		// Moving both edges keeps the rect's height; each label sits 22 below the previous, so the
		// 14 rows span 308.
		positionRect.yMin += PortraitSelectorLabel.Size.y + PortraitSelectorLabel.Spacing;
		positionRect.yMax += PortraitSelectorLabel.Size.y + PortraitSelectorLabel.Spacing;

		LabelList.Add(label);
	}
	void SetCostumeColorRandomly()
	{
		var costumeColor = Portrait.PickCostumeColorIntelligently(new Probability(Random));

		float lowestDistance = float.MaxValue;
		int closestDistanceID = -1;

		for (int i = 0; i < CostumeColorList.Count; i++)
		{
			// Sum of absolute channel differences; the strict comparison keeps the earliest entry
			// on ties, e.g. a generated (100, 140, 240) is 45 from (135, 135, 245) and 85 from
			// (25, 135, 245), so the first wins.
			float distance = Math.Abs(CostumeColorList[i].Red - costumeColor.Red) + Math.Abs(CostumeColorList[i].Green - costumeColor.Green) + Math.Abs(CostumeColorList[i].Blue - costumeColor.Blue);
			if (distance < lowestDistance)
			{
				lowestDistance = distance;
				closestDistanceID = i;
			}
		}

		SetCostumeColor(closestDistanceID);
	}
}
