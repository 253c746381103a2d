using Telmetra.StarDynasties.Engine.Evaluator;

/// <summary>
/// What an update's description and choices report to the panel that shows them (the update box).
/// </summary>
internal interface IUpdatePanelController
{
    void OkButton_Clicked();

    /// <summary>
    /// The player asked to see a compact update in full.
    /// </summary>
    void DetailsButton_Clicked();

    void Choice_Selected(DecisionView.ChoiceView choiceView);
}
