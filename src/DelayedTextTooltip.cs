/*
 * Shows a tooltip whose body comes from an IDelayedText: a wait message appears first, and Update
 * polls until GeneratedText is set, then shows it once.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;

class DelayedTextTooltip : RevisedTextTooltip
{
	bool IsTextUpdated;

	IDelayedText Text;

	bool CanClickToExpand;

	readonly LazyText DefaultText = LazyText.Get(Parameters.GetString("DelayedTextTooltip.PleaseWaitMessage"));

	public void InitializeDelayedTextTooltip(GameManager gameManager)
	{
		InitializeRevisedTextTooltip(gameManager);
	}

	public override void OnPoolRelease()
	{
		base.OnPoolRelease();

		Text = null;
		IsTextUpdated = false;
	}

	private void Update()
	{
		if (!IsTextUpdated && Text != null && Text.GeneratedText != null)
		{
			SetText(null, Text.GeneratedText, CanClickToExpand);
			IsTextUpdated = true;
		}
	}

	public void SetText(IDelayedText text, bool canClickToExpand)
	{
		IsTextUpdated = false;
		Text = text;
		CanClickToExpand = canClickToExpand;

		Update();

		// Text was not ready, so generation starts and the wait message stays until a later Update
		// finds GeneratedText set.
		if (!IsTextUpdated)
		{
			Text.GenerateAsync();
			SetText(null, DefaultText, canClickToExpand);
		}
	}
}
