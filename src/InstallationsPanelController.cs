/*
 * Lays out a star system's installations as a grid of cards, four per row, and sizes the panel to
 * fit them. InitializeInstallationsPanelController must run before Set, because it fixes the card
 * size and the panel width. Set reads the installations into a pooled list, reuses or creates one
 * nested card control per installation, places it and binds it, then hides any surplus cards. Each
 * card builds its layered images once in Awake and rebinds them in Initialize.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Color = UnityEngine.Color;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;

internal class InstallationsPanelController : ExtendedBehaviour {
	public Vector2 Size { get; private set; }

	private const Int32 MaxCols = 4;

	private GameManager GameManager;

	private readonly static Vector2 Spacing = new Vector2(4, 4);
	private readonly static Vector4 Margin = new Vector4(0, 0, 0, 0);
	private Vector2 CardSize = new Vector2();

	private List<InstallationControl> ControlList = new List<InstallationControl>();

	private void Awake() {
		name = "Installations Panel";

		gameObject.GetAddComponent<RectTransform>();
	}

	public void InitializeInstallationsPanelController(GameManager gameManager, float width) {
		GameManager = gameManager;

		// The width left after the margins and the three gaps between four columns is split
		// evenly. For example, a width of 400 gives (400 - 12) / 4 = 97, and h = 97 * 9/16 ≈
		// 54.56.
		var w = (width - Margin.x - Margin.z - 3 * Spacing.x) / MaxCols;
		var h = w * (9f / 16f);

		CardSize = new Vector2(w, h);
		// The height stays 0 until Set derives it from the row count.
		Size = new Vector2(width, 0);
	}

	public void Set(StarSystemView starSystem) {
		// An uncolonized system collapses the panel and hides every card, but the cards are kept
		// for later reuse.
		if (starSystem.IsColonized == false) {
			Size = new Vector2(0, 0);
			for (Int32 i = 0; i < ControlList.Count; i += 1) {
				ControlList[i].gameObject.SetActive(false);
			}
		}
		else {
			// The `using` declaration returns the pooled list at the end of this block; 32 is only
			// an initial capacity.
			using var installationList = PooledList<InstallationView>.Get(32);
			starSystem.AppendInstallations(installationList);
			
			// Ceiling division: 5 installations give 1 + 1 = 2 rows, and 8 give exactly 2.
			var rows = installationList.Count / MaxCols + (installationList.Count % MaxCols == 0 ? 0 : 1);

			Size = new Vector2(Size.x, Margin.y + Margin.w + (rows - 1) * Spacing.y + rows * CardSize.y);

			for (Int32 i = 0; i < installationList.Count; i += 1) {
				var row = i / MaxCols;
				var col = i % MaxCols;

				if (ControlList.Count <= i) {
					ControlList.Add(UIFactory.CreateWithComponent<InstallationControl>(gameObject));
				}
				else {
					ControlList[i].gameObject.SetActive(true);
				}

				// The y coordinate counts up from the bottom, so row 0 sits at the top. With 2
				// rows of height 54.56, row 0 gets y = 113.12 - 54.56 = 58.56 and row 1 gets 0.
				UIFactory.SetPositionInFixedParent(ControlList[i].gameObject, new Rect(Margin.x + col * (CardSize.x + Spacing.x), Size.y - Margin.y - CardSize.y - row * (CardSize.y + Spacing.y), CardSize.x, CardSize.y));
				ControlList[i].Initialize(GameManager, starSystem, installationList[i]);
			}

			// Hides cards left over from an earlier system that had more installations.
			for (Int32 i = installationList.Count; i < ControlList.Count; i += 1) {
				ControlList[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Images are created as siblings in a fixed order, and later siblings draw on top. DarkenB
	/// therefore covers the border and the icon, while DarkenA sits beneath the ranged and effect
	/// icons.
	/// </summary>
	internal class InstallationControl : ExtendedBehaviour {
		private Image Image;
		private Image ImageTint;
		private Image Border;
		private Image Icon;
		private Image DarkenA;
		private Image DarkenB;

		private Image UnderConstruction;

		private Image RangedIconUnderlay;
		private Image RangedIcon;

		private Image EffectsIconUnderlay;
		private List<Image> EffectIconList = new List<Image>();

		private void Awake() {
			Image = gameObject.AddComponent<Image>();

			ImageTint = UIFactory.CreateWithComponent<Image>(gameObject);
			UIFactory.SetCustomStretch(ImageTint.gameObject, 0, 0, 1, 1);

			DarkenA = UIFactory.CreateWithComponent<Image>(gameObject);
			DarkenA.color = new Color(0f, 0f, 0f, 0.25f);
			UIFactory.SetCustomStretch(DarkenA.gameObject, 0, 0, 1, 1);

			RangedIconUnderlay = UIFactory.CreateWithComponent<Image>(gameObject);
			RangedIconUnderlay.SetConcise(InstallationView.RangedIconUnderlay);
			UIFactory.SetCustomStretch(RangedIconUnderlay.gameObject, 0, 0, 1, 1);

			RangedIcon = UIFactory.CreateWithComponent<Image>(gameObject);
			RangedIcon.SetConcise(InstallationView.RangedIcon);
			// Placed as a rect within a 136.89 by 77 reference card, so it scales with the real
			// card size.
			UIFactory.SetCustomStretch(RangedIcon.gameObject, new Rect(0, 0, /* ratio 16:9 */ 136.88889f, 77f), new Rect(2, 2, 32, 32));

			EffectsIconUnderlay = UIFactory.CreateWithComponent<Image>(gameObject);
			EffectsIconUnderlay.SetConcise(InstallationView.EffectsIconUnderlay);
			UIFactory.SetCustomStretch(EffectsIconUnderlay.gameObject, 0f, 0f, 1f, 1f);

			for (Int32 i = 0; i < MaxCols; i += 1) {
				var image = UIFactory.CreateWithComponent<Image>(gameObject);
				EffectIconList.Add(image);
				// These are right-aligned slots 26 units apart. Slot 0 starts at 136.89 - 104 =
				// 32.89, and slot 3 starts at 110.89.
				UIFactory.SetCustomStretch(image.gameObject, new Rect(0, 0, /* ratio 16:9 */ 136.88889f, 77f), new Rect(136.88889f - 26 * (MaxCols - i), 2, 24, 24));
			}

			UnderConstruction = UIFactory.CreateWithComponent<Image>(gameObject);
			UnderConstruction.SetConcise(InstallationView.UnderConstructionIcon);
			UIFactory.SetCustomStretch(UnderConstruction.gameObject, 0, 0, 1, 1);

			Icon = UIFactory.CreateWithComponent<Image>(gameObject);
			UIFactory.SetCustomStretch(Icon.gameObject, new Rect(0, 0, /* ratio 16:9 */ 136.88889f, 77f), new Rect(102.888885f, 43f, 32, 32));

			Border = UIFactory.CreateWithComponent<Image>(gameObject);
			Border.sprite = MainManager.ResourceManager.GetImage("border2px_wshadow");
			Border.type = Image.Type.Sliced;
			UIFactory.SetCustomStretch(Border.gameObject, 0f, 0f, 1f, 1f);

			DarkenB = UIFactory.CreateWithComponent<Image>(gameObject);
			DarkenB.color = new Color(0f, 0f, 0f, 0.25f);
			UIFactory.SetCustomStretch(DarkenB.gameObject, 0, 0, 1, 1);
		}

		public void Initialize(GameManager gameManager, StarSystemView starSystem, InstallationView installation) {
			Image.SetConcise(installation.Image);

			if (installation.ImageTint == null) {
				ImageTint.gameObject.SetActive(false);
			}
			else {
				ImageTint.gameObject.SetActive(true);
				ImageTint.SetConcise(installation.ImageTint);
			}

			Border.color = installation.BorderColor.ToColor();

			Icon.SetConcise(installation.Icon);

			DarkenA.gameObject.SetActive(!installation.IsFunctional);
			DarkenB.gameObject.SetActive(!installation.IsFunctional);

			// Both darken layers show only while the installation is not functional. DarkenB is
			// set to 0.75 for an installation that is neither ranged nor in the player's home
			// system, so that case looks darker.
			if (installation.IsRanged || starSystem == gameManager.Game.GalaxyView.PlayerHomeSystem) {
				DarkenB.color = new Color(0f, 0f, 0f, 0.25f);
			}
			else {
				DarkenB.color = new Color(0f, 0f, 0f, 0.75f);
			}

			UnderConstruction.gameObject.SetActive(!installation.IsFunctional);

			RangedIcon.gameObject.SetActive(installation.IsRanged);
			RangedIconUnderlay.gameObject.SetActive(installation.IsRanged);

			using var effectIconList = PooledList<IImage>.Get(4);
			installation.AppendEffectIcons(effectIconList);

			// Left-hand slots are hidden so effects fill from the right. With 1 effect, leftCount
			// is 3 and slot 3 shows effect 0. With more than four effects, only the first four are
			// shown.
			var leftCount = Math.Max(0, MaxCols - effectIconList.Count);
			for (Int32 i = 0; i < leftCount; i += 1) {
				EffectIconList[i].gameObject.SetActive(false);
			}

			if (effectIconList.Count > 0) {
				for (Int32 i = leftCount; i < MaxCols; i += 1) {
					EffectIconList[i].gameObject.SetActive(true);
					EffectIconList[i].SetConcise(effectIconList[i - leftCount]);
				}

				EffectsIconUnderlay.gameObject.SetActive(true);

				// The underlay is sized to the visible icons: 26 units each plus 4, ending at the
				// right edge. Two icons give x = 136.89 - 56 = 80.89 and width 56.
				var effectsIconUnderlayStretch = new Rect(136.88889f - effectIconList.Count * 26 - 4, 0, 26 * effectIconList.Count + 4, 30);
				UIFactory.SetCustomStretch(EffectsIconUnderlay.gameObject, new Rect(0, 0, /* ratio 16:9 */ 136.88889f, 77f), effectsIconUnderlayStretch);
			}
			else {
				EffectsIconUnderlay.gameObject.SetActive(false);
			}
		}
	}
}
