/*
 * Lays out a reusable row of square token images, optionally with a black drop shadow behind each,
 * aligned left, right or centred within a fixed width. InitializeTokenRow sets the geometry and
 * the shadow flag. PrepTokens then creates, positions and shows the requested number of tokens.
 * SetToken fills them one index at a time. Images are kept across calls and surplus ones are
 * hidden.
 */
using Telmetra.StarDynasties.Engine.Text;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class TokenRow : ExtendedBehaviour {
	private List<Image> TokenImageList = new List<Image>();
	private List<Image> ShadowImageList = new List<Image>();
	private Vector2 Size;
	private float MaxTokenSpacing;
	private AlignmentType Alignment;
	private bool DropShadow;

	public TokenRow() {
	}

	protected virtual void Awake() {
		name = "Token Row";
		if (gameObject.GetComponent<RectTransform>() == null) {
			gameObject.AddComponent<RectTransform>();
		}
	}

	public void InitializeTokenRow(Vector2 size, float maxTokenSpacing, AlignmentType alignment, bool dropShadow) {
		Size = size;
		MaxTokenSpacing = maxTokenSpacing;
		Alignment = alignment;
		DropShadow = dropShadow;
	}

	/// <summary>
	/// Creates only the tokens beyond the current count. Shadows are created alongside them only
	/// while DropShadow is true, so the shadow list matches the token list only if the flag is set
	/// before the first call.
	/// </summary>
	public void PrepTokens(int numTokens) {
		for (int i = TokenImageList.Count; i < numTokens; i++) {
			if (DropShadow) {
				ShadowImageList.Add(UIFactory.CreateWithComponent<Image>("Shadow", gameObject));
			}
			TokenImageList.Add(UIFactory.CreateWithComponent<Image>("Token", gameObject));
		}
		float spacing = (numTokens <= 1) ? Size.x : Math.Min(MaxTokenSpacing, (Size.x - Size.y) / (numTokens - 1));
		for (int i = 0; i < numTokens; i++) {
			TokenImageList[i].gameObject.SetActive(true);
			if (Alignment == AlignmentType.Left) {
				UIFactory.SetPositionInFixedParent(TokenImageList[i].gameObject, new Rect(i * spacing, 0, Size.y, Size.y));
			} else if (Alignment == AlignmentType.Right) {
				// Right alignment puts the last token's right edge at Size.x. With Size (100, 20),
				// spacing 16 and 3 tokens, they sit at 48, 64 and 80.
				UIFactory.SetPositionInFixedParent(TokenImageList[i].gameObject, new Rect(Size.x - (numTokens - 1) * spacing + i * spacing - Size.y, 0, Size.y, Size.y));
			} else {
				// Centring puts the group, which is (numTokens - 1) * spacing + Size.y wide, in
				// the middle. With the same numbers the group is 52 wide and tokens start at 24,
				// 40 and 56.
				UIFactory.SetPositionInFixedParent(TokenImageList[i].gameObject, new Rect(i * spacing + Size.x * 0.5f - ((numTokens - 1) * spacing + Size.y) * 0.5f, 0, Size.y, Size.y));
            }
			// Each token is moved to the front of the sibling order, and its shadow is moved in
			// front of it afterwards. Shadows therefore draw beneath their tokens, and token 0
			// ends up drawn above later tokens.
			TokenImageList[i].transform.SetAsFirstSibling();
			if (DropShadow) {
				ShadowImageList[i].gameObject.SetActive(true);
				if (Alignment == AlignmentType.Left) {
					// Each shadow is the token's rect shifted one unit along x.
					UIFactory.SetPositionInFixedParent(ShadowImageList[i].gameObject, new Rect(i * spacing + 1, 0, Size.y, Size.y));
				} else if (Alignment == AlignmentType.Right) {
					UIFactory.SetPositionInFixedParent(ShadowImageList[i].gameObject, new Rect(Size.x - (numTokens - 1) * spacing + i * spacing - Size.y + 1, 0, Size.y, Size.y));
				} else {
					UIFactory.SetPositionInFixedParent(ShadowImageList[i].gameObject, new Rect(i * spacing + Size.x * 0.5f - ((numTokens - 1) * spacing + Size.y) * 0.5f + 1, 0, Size.y, Size.y));
				}
				ShadowImageList[i].transform.SetAsFirstSibling();
			}
		}
		// Hidden images remain in the lists so a later PrepTokens can reuse them.
		for (int i = numTokens; i < TokenImageList.Count; i++) {
			if (DropShadow) {
				ShadowImageList[i].gameObject.SetActive(false);
			}
			TokenImageList[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The index must be below the count last passed to PrepTokens. The shadow gets the same sprite
	/// tinted black.
	/// </summary>
	public void SetToken(int index, IImage image) {
		if (DropShadow) {
			ShadowImageList[index].SetConcise(Color.black, MainManager.ResourceManager.GetImage(image.ID));
		}
		TokenImageList[index].SetConcise(image);
	}

	public void SetToken(int index, Color color, Sprite sprite) {
		if (DropShadow) {
			ShadowImageList[index].SetConcise(Color.black, sprite);
		}
		TokenImageList[index].SetConcise(color, sprite);
	}

	public enum AlignmentType {
		Left,
		Right,
		Centre
	}
}
