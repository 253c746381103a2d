/*
 * Builds the scrolling body of an update panel: an optional description row, then either one row
 * per decision choice, a text-entry row plus a buttons row for a data entry form, or just a
 * buttons row when there is no decision. The controller implements IDynamicListViewController, so
 * the list asks it for the item count, each row's type and height, and to create, fill and release
 * cells, which come from and return to the global object pool.
 * InitializeUpdateBoxDescriptionController must run before Set. Set stores the update and
 * decision, counts the rows, measures the description to size every cell, and then reloads the
 * list. CalculateHeight repeats that measurement without changing any state, and the nested cells
 * send clicks back through this controller to the panel controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class UpdateBoxDescriptionController
    : ExtendedBehaviour, IDynamicListViewController
{
    /// <summary>
    /// Base layout width; the description is measured at Width - 20, which is 380.
    /// </summary>
    private const float Width = 400;
    private const float Spacing = 10;
    private const float LeftMargin = 10;
    private const float ScrollWidth = 20;
    private const float ChoiceHeight = 54;
    /// <summary>
    /// Ceiling on the height returned by Set and CalculateHeight. Content taller than this has to
    /// scroll inside the list.
    /// </summary>
    private const float MaxHeight = 370 - 9;

    private DynamicListViewController ListController;
    /// <summary>
    /// Hidden renderer used only to measure how tall the description text wraps. Awake deactivates
    /// it, so it is never shown.
    /// </summary>
    private TextRenderer WorkingText;

    private GameManager GameManager;
    private IUpdatePanelController UpdatePanelController;
    private VisibleUpdate Update;
    private DecisionView Decision;
    private IList<DecisionView.ChoiceView> ChoiceList;

    /// <summary>
    /// Set fills this from GetNumItems. Rows are ordered as the optional description first, then
    /// either the choices, or the data entry row followed by the buttons row, or the buttons row
    /// alone.
    /// </summary>
    private int _NumItems;
    private bool ShowOnlySummary;
    Vector2 DescriptionCellSize;
    Vector2 ButtonsCellSize;
    Vector2 ChoiceCellSize;

    int IDynamicListViewController.NumItems => _NumItems;
    float IDynamicListViewController.CellWidth => DescriptionCellSize.x;

    /// <summary>
    /// Creates the measuring text and the list controller, and stretches the list to fill this
    /// object.
    /// </summary>
    private void Awake()
    {
        name = "Combined Description & Choices ScrollView";
        WorkingText = TextRenderer.CreateWithinContainer(gameObject);
        WorkingText.ContainerObject.SetActive(false);
        ListController = DynamicListViewController.Create(gameObject);
        UIFactory.SetCustomStretch(ListController.gameObject, 0, 0, 1, 1);
    }

    /// <summary>
    /// Must be called before Set or CalculateHeight, because both use WorkingText and Set also
    /// reads GameManager.
    /// </summary>
    public void InitializeUpdateBoxDescriptionController(GameManager gameManager,
        IUpdatePanelController updatePanelController)
    {
        GameManager = gameManager;
        UpdatePanelController = updatePanelController;
        WorkingText
            .InitializeTextRenderer(GameManager, TextType.Small, TextAlignmentOptions.TopLeft);
        ListController.InitializeListViewController(this);
    }

    /// <summary>
    /// The order of these tests matters: index 0 is the description only while that row exists.
    /// Example: with a data entry form and a shown description, _NumItems is 3, so 0 is
    /// Description, 1 is DataEntry (_NumItems - 2) and 2 is Buttons. With no decision, every row
    /// other than the description is Buttons. GetCellHeight and UpdateCell repeat these same
    /// conditions, so all three must stay in step.
    /// </summary>
    string IDynamicListViewController.GetCellType(int index)
    {
        if(index == 0 && !ShowOnlySummary && !Update.Description.IsEmpty)
            return "Description";
        if(Decision == null || (Decision.IsDataEntryForm && index == _NumItems - 1))
            return "Buttons";
        if(Decision != null && Decision.IsDataEntryForm && index == _NumItems - 2)
            return "DataEntry";
        return "Choice";
    }

    /// <summary>
    /// No separate DataEntry case is needed: that row falls through to the choice height of 64.
    /// </summary>
    float IDynamicListViewController.GetCellHeight(int index)
    {
        if(index == 0 && !ShowOnlySummary && !Update.Description.IsEmpty)
            return DescriptionCellSize.y;
        if(Decision == null || (Decision.IsDataEntryForm && index == _NumItems - 1))
            return ButtonsCellSize.y;
        return ChoiceCellSize.y;
    }

    /// <summary>
    /// Maps the type strings from GetCellType to pooled cell classes; any other string gets a
    /// ChoiceCell.
    /// </summary>
    ExtendedBehaviour IDynamicListViewController.CreateCell(string cellType)
    {
        if(cellType == "Description")
            return MainManager.GlobalObjectPool.Get<DescriptionCell>();
        if(cellType == "Buttons")
            return MainManager.GlobalObjectPool.Get<ButtonsCell>();
        if(cellType == "DataEntry")
            return MainManager.GlobalObjectPool.Get<DataEntryCell>();
        return MainManager.GlobalObjectPool.Get<ChoiceCell>();
    }

    /// <summary>
    /// For a choice row, the index is shifted back by one while the description row is present.
    /// Example: with the description shown, index 2 fills from ChoiceList[1].
    /// </summary>
    void IDynamicListViewController.UpdateCell(int index, ExtendedBehaviour cell)
    {
        if(index == 0 && !ShowOnlySummary && !Update.Description.IsEmpty)
        {
            (cell as DescriptionCell)
                .InitializeDescriptionCell(GameManager, Update, DescriptionCellSize);
        }
        else if(Decision == null || (Decision.IsDataEntryForm && index == _NumItems - 1))
        {
            (cell as ButtonsCell)
                .InitializeButtonsCell(GameManager, this, Update,
                    ShowOnlySummary, ButtonsCellSize, Decision != null && Decision.IsDataEntryForm);
        }
        else if(Decision != null && Decision.IsDataEntryForm && index == _NumItems - 2)
        {
            (cell as DataEntryCell)
                .InitializeDataEntryItemController(GameManager, this, Decision, ChoiceCellSize);
        }
        else
        {
            (cell as ChoiceCell)
                .InitializeChoiceListItemController(GameManager, this,
                    ChoiceList[index - (ShowOnlySummary || Update.Description.IsEmpty ? 0 : 1)],
                    ChoiceCellSize);
        }
    }

    /// <summary>
    /// Sends the cell back to the global pool it was taken from in CreateCell.
    /// </summary>
    void IDynamicListViewController.DestroyCell(ExtendedBehaviour cell)
    {
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    /// <summary>
    /// Predicts the height Set would return for the same inputs, without storing anything or
    /// reloading the list. It measures only at the full 380 width and skips Set's narrower second
    /// measurement. Example: a description measuring 40 gives 50, three choices give 192, and there
    /// is no buttons row, so the result is 242, which is under 361.
    /// </summary>
    public float CalculateHeight(VisibleUpdate update, DecisionView decision, bool showOnlySummary)
    {
        WorkingText.SetText(update.Description);

        float descriptionHeight = showOnlySummary
            ? 0
            : WorkingText.GetPreferredValues(Width - 20, 0).y + Spacing;
        // Text with no measured height leaves only Spacing here. Zeroing it means a blank
        // description adds no gap.
        if(descriptionHeight == Spacing)
            descriptionHeight = 0;

        // Each choice row is 64 tall, and a data entry form counts as a single 64-tall row.
        float innerHeight = 64 * (decision == null
            ? 0 : (decision.IsDataEntryForm ? 1 : decision.GetChoices().Count()));

        // A buttons row exists only when there is no decision or the decision is a data entry
        // form. Its height is 10 + 32 = 42.
        float buttonsHeight = decision == null || decision.IsDataEntryForm
            ? Spacing + ButtonsCell.OKButtonSize.y
            : 0;

        //temporary clamp value to prevent items from being off screen
        return Math.Min(MaxHeight, descriptionHeight + innerHeight + buttonsHeight);
    }

    /// <summary>
    /// The fields are assigned first because GetNumItems and the cell callbacks read them.
    /// ChoiceList must be filled before ReloadData, because UpdateCell indexes into it.
    /// </summary>
    public float Set(VisibleUpdate update, DecisionView decision, bool showOnlySummary)
    {
        Update = update;
        Decision = decision;
        ShowOnlySummary = showOnlySummary;

        // A data entry form marks the player as typing; the OK button clears the flag again.
        if(Decision != null && Decision.IsDataEntryForm)
            GameManager.SetPlayerIsTyping();

        // we first calculate the main size of the cell based on the information we have
        _NumItems = GetNumItems();
        // The choices are copied into a list once, so UpdateCell can index them by position.
        ChoiceList = Decision == null
            ? MemoryHelper.EmptyList<DecisionView.ChoiceView>()
            : Decision.GetChoices().ToList();

        WorkingText.SetText(update.Description);

        // 380 at first; reduced to 370 below when the content will not fit.
        float width = Width - 20;

        float descriptionHeight = ShowOnlySummary
            ? 0
            : WorkingText.GetPreferredValues(width, 0).y + Spacing;
        if(descriptionHeight == Spacing)
            descriptionHeight = 0;

        float innerHeight =
            64 * (Decision != null && Decision.IsDataEntryForm ? 1 : ChoiceList.Count);

        float buttonsHeight = decision == null || decision.IsDataEntryForm
            ? Spacing + ButtonsCell.OKButtonSize.y
            : 0;

        // Only the description is measured again, at 370 instead of 380. The choice and button
        // heights do not depend on width.
        if(innerHeight + descriptionHeight + buttonsHeight > MaxHeight)
        {
            // we have some issues because the height is too tall. Often this will be because it has more
            // than three lines and we couldn't fit the scrollbar behind a line of text and an icon
            // therefore we need to recalculate when marked as such.
            width -= Spacing;
            descriptionHeight = ShowOnlySummary
                ? 0
                : WorkingText.GetPreferredValues(width, 0).y + Spacing;
            if(descriptionHeight == Spacing)
                descriptionHeight = 0;
        }

        // Spacing is added back to the width, so the description and choice cells are 390 wide, or
        // 380 after narrowing. The buttons cell always stays 400 wide.
        DescriptionCellSize = new Vector2(width + Spacing, descriptionHeight);
        ButtonsCellSize = new Vector2(400, buttonsHeight);
        ChoiceCellSize = new Vector2(width + Spacing, 64);
        // Reloaded last, so the list reads the counts and sizes just computed.
        ListController.ReloadData();

        //temporary - clamp to viewport height
        return Math.Min(MaxHeight, descriptionHeight + innerHeight + buttonsHeight);
    }

    /// <summary>
    /// Called by a ChoiceCell when its button is clicked; passes the choice to the panel
    /// controller.
    /// </summary>
    private void ChoiceSelected(DecisionView.ChoiceView choice)
    {
        UpdatePanelController.Choice_Selected(choice);
    }

    /// <summary>
    /// Example: a shown description plus three choices gives 4 rows. No decision gives description
    /// + buttons = 2. A data entry form adds its two rows to the description's one.
    /// </summary>
    private int GetNumItems()
    {
        var numItems = ShowOnlySummary || Update.Description.IsEmpty ? 0 : 1;
        if(Decision != null)
        {
            if(Decision.IsDataEntryForm)
                numItems += 2;
            else
                numItems += Decision.GetChoices().Count();
        }
        else
        {
            numItems++;
        }
        return numItems;
    }

    /// <summary>
    /// Row showing the full description in a darker colour, inset 10 from the left and top.
    /// </summary>
    private class DescriptionCell : PooledBehaviour
    {
        private TextRenderer TextBox;

        private void Awake()
        {
            name = "Description Cell";
            gameObject.AddComponent<RectTransform>();
            TextBox = TextRenderer.CreateWithinContainer(gameObject);
        }

        public void InitializeDescriptionCell(GameManager gameManager, VisibleUpdate update,
            Vector2 cellSize)
        {
            TextBox
                .InitializeTextRenderer(gameManager, TextType.Small, TextAlignmentOptions.TopLeft,
                    update.Description, color: ColorLibrary.TextDarker.ToColor());
            gameObject.SetSize(cellSize.x, cellSize.y);
            TextBox
                .ContainerObject
                .SetPositionInFixedParent(new Rect(10, 10, cellSize.x - Spacing,
                    cellSize.y - Spacing));
        }
    }

    /// <summary>
    /// Row holding the OK button and an optional details button.
    /// </summary>
    private class ButtonsCell : PooledBehaviour
    {
        private const float ButtonSpacing = 2 * 8;
        /// <summary>
        /// Shared with the parent controller, which uses its height to size the buttons row.
        /// </summary>
        public static readonly Vector2 OKButtonSize = new Vector2(100, 32);

        private UpdateBoxDescriptionController ParentController;

        private TextStyledButtonController OKButton;
        private TextStyledButtonController MoreButton;

        /// <summary>
        /// Both buttons and their click handlers are set up once per pooled instance, not each time
        /// the cell is reused.
        /// </summary>
        private void Awake()
        {
            name = "Buttons Cell";
            gameObject.AddComponent<RectTransform>();

            OKButton = gameObject.CreateWithComponent<TextStyledButtonController>();
            OKButton.Text = Parameters.GetString("UpdatePanel.OKButton");
            OKButton.SetTextType(TextType.Small);
            OKButton.Clicked += OkButton_Clicked;

            MoreButton = gameObject.CreateWithComponent<TextStyledButtonController>();
            MoreButton.Text = Parameters.GetString("UpdatePanel.DetailsButton");
            MoreButton.SetTextType(TextType.Small);
            MoreButton.Clicked += MoreButton_Clicked;
        }

        /// <summary>
        /// hideMore is true for data entry forms, and keeps the details button hidden.
        /// </summary>
        public void InitializeButtonsCell(GameManager gameManager,
            UpdateBoxDescriptionController parentController, VisibleUpdate update,
            bool showOnlySummary, Vector2 cellSize, bool hideMore)
        {
            ParentController = parentController;

            gameObject.SetSize(cellSize.x, cellSize.y);
            Rect okButtonRect;
            // Two buttons appear only when summary mode is hiding a description that is not empty.
            // Example: in a 400-wide cell with a 16 gap, OK sits at x = 200 - 100 - 8 = 92 and
            // More at 208, each 100 wide.
            if(!hideMore && showOnlySummary && !update.Description.IsEmpty)
            {
                // set up for having two buttons
                okButtonRect = new Rect(cellSize.x / 2 - OKButtonSize.x - ButtonSpacing / 2, 10,
                    OKButtonSize.x, OKButtonSize.y);
                MoreButton.gameObject.SetActive(true);
                Rect moreButtonRect = new Rect(cellSize.x / 2 + ButtonSpacing / 2, 10,
                    OKButtonSize.x, OKButtonSize.y);
                MoreButton
                    .gameObject
                    .SetPositionInFixedParent(moreButtonRect);
            }
            else
            {
                // just center the one button
                okButtonRect = new Rect(cellSize.x / 2 - OKButtonSize.x / 2, 10,
                    OKButtonSize.x, OKButtonSize.y);
                MoreButton.gameObject.SetActive(false);
            }
            OKButton
                .gameObject
                .SetPositionInFixedParent(okButtonRect);


            // OK stays disabled until the tutorial has unlocked InApp.
            OKButton.IsButtonEnabled = gameManager
                .Game
                .TutorialStateManager
                .IsUnlocked(TutorialLock.InApp);
        }

        /// <summary>
        /// Clears the typing flag that Set raised for a data entry form, and then notifies the
        /// panel.
        /// </summary>
        private void OkButton_Clicked(object sender, PointerEventData eventData)
        {
            ParentController.GameManager.UnsetPlayerIsTyping();
            ParentController.UpdatePanelController.OkButton_Clicked();
        }

        private void MoreButton_Clicked(object sender, PointerEventData eventData)
        {
            ParentController.UpdatePanelController.DetailsButton_Clicked();
        }
    }

    /// <summary>
    /// One choice row: an optional character card with a connector bar, a button showing the title
    /// and cost, and optional moral and status token controls on the right.
    /// </summary>
    private class ChoiceCell : PooledBehaviour
    {
        private GameManager GameManager;
        private UpdateBoxDescriptionController ParentController;
        private DecisionView.ChoiceView Choice;

        private TextStyledButtonController ChoiceButton;
        private Image Connector;
        private CombinedOutcomeStatusEventControl OutcomeControl;
        private CombinedOutcomeStatusEventControl StatusControl;
        private RevisedCharacterCardController RelatedCharacterCard;

        private void Awake()
        {
            name = "Choice List Item";
            gameObject.AddComponent<RectTransform>();

            ChoiceButton = UIFactory.CreateEmpty(gameObject).AddComponent<TextStyledButtonController>();
            ChoiceButton.Clicked += ChoiceButton_Clicked;

            RelatedCharacterCard = gameObject.CreateWithComponent<RevisedCharacterCardController>();

            Connector = gameObject.CreateWithComponent<Image>();
            Connector.color = ColorLibrary.Seperator.ToColor();

            OutcomeControl = gameObject.CreateWithComponent<CombinedOutcomeStatusEventControl>();
            StatusControl = gameObject.CreateWithComponent<CombinedOutcomeStatusEventControl>();
        }

        public void InitializeChoiceListItemController(GameManager gameManager,
            UpdateBoxDescriptionController parentController, DecisionView.ChoiceView choice,
            Vector2 cellSize)
        {
            GameManager = gameManager;
            ParentController = parentController;
            Choice = choice;

            gameObject.SetSize(cellSize);

            // In a 64-tall cell, innerHeight is 54.
            var edgeSpace = 10f;
            var innerHeight = cellSize.y - edgeSpace;

            Rect textRect;
            if(Choice.RelatedCharacters.Any())
            {
                // The card is shifted left by 16 units scaled from the card's reference height to
                // innerHeight. Its width is innerHeight times the card's aspect ratio.
                Rect cardRect = new Rect(edgeSpace - 16f * innerHeight / RevisedCharacterCardController.RefRect.height, edgeSpace, innerHeight * RevisedCharacterCardController.AspectRatio,
                    innerHeight);
                RelatedCharacterCard.gameObject.SetPositionInFixedParent(cardRect);
                RelatedCharacterCard.gameObject.SetActive(true);
                RelatedCharacterCard.InitializeRevisedCharacterCardController(GameManager, true,
                    true, true);
                RelatedCharacterCard.SetCharacter(Choice.RelatedCharacters.First(), null);

                // In a 64-tall cell, iconSize is 10.8. The 6-wide connector starts 10.8 below the
                // top inset and spans 32.4, the middle three fifths of the inner height.
                var iconSize = (cellSize.y - edgeSpace) / 5;
                var width = 6;
                Rect connectorRect = new Rect(cardRect.xMax, edgeSpace + iconSize, width, iconSize * 3);
                Connector.gameObject.SetActive(true);
                Connector.gameObject.SetPositionInFixedParent(connectorRect);

                // The button text starts at the right edge of the connector.
                textRect = new Rect(connectorRect.xMax, edgeSpace, cellSize.x - connectorRect.xMax,
                    cellSize.y - edgeSpace);
            }
            else
            {
                Connector.gameObject.SetActive(false);
                RelatedCharacterCard.gameObject.SetActive(false);
                textRect = new Rect(edgeSpace, edgeSpace, cellSize.x - edgeSpace,
                    cellSize.y - edgeSpace);
            }

            ChoiceButton.gameObject.SetPositionInFixedParent(textRect);

            var moralOutcomes = choice.MoralActOutcomes.ToList();
            var statusOutcomes = choice.SocialStatusEvents.ToList();

            var scrollWidth = ScrollWidth;
            // With scrollWidth 20, controlSize is (54 - 40) / 3, about 4.67. Each token control is
            // 40 by 20. The moral control sits lower, at yMin + 2*controlSize + 20, and the status
            // control at yMin + controlSize.
            var controlSize = (innerHeight - scrollWidth * 2) / 3;

            if(moralOutcomes.Count > 0)
            {
                OutcomeControl.gameObject.SetActive(true);
                OutcomeControl.gameObject.SetPositionInFixedParent(new Rect(
                    textRect.xMax - controlSize - scrollWidth * 2, textRect.yMin + controlSize * 2 + scrollWidth, scrollWidth * 2, scrollWidth));
                OutcomeControl.InitializeCombinedOutcomeStatusEventControl(GameManager,
                    new Vector2(scrollWidth * 2, scrollWidth), scrollWidth / 2, false,
                    TokenRow.AlignmentType.Right);
                OutcomeControl.Set(moralOutcomes, MemoryHelper.EmptyList<SocialStatusEventView>());
            }
            else
            {
                OutcomeControl.gameObject.SetActive(false);
            }

            if(statusOutcomes.Count > 0)
            {
                StatusControl.gameObject.SetActive(true);
                StatusControl.gameObject.SetPositionInFixedParent(new Rect(
                    textRect.xMax - controlSize - scrollWidth * 2, textRect.yMin + controlSize, scrollWidth * 2, scrollWidth));
                StatusControl.InitializeCombinedOutcomeStatusEventControl(GameManager,
                    new Vector2(scrollWidth * 2, scrollWidth), scrollWidth / 2, false,
                    TokenRow.AlignmentType.Right);
                StatusControl.Set(MemoryHelper.EmptyList<MoralActOutcomeView>(), statusOutcomes);
            }
            else
            {
                StatusControl.gameObject.SetActive(false);
            }

            LazyText choiceText;
            // The cost prefix is left out for free choices and in story mode. Otherwise the text
            // reads "cost: title", and the cost is wrapped in red rich-text tags when it cannot be
            // paid.
            if(Choice.IsFree || gameManager.Game.IsInStoryMode)
            {
                choiceText = choice.Title;
            }
            else
            {
                choiceText = LazyText.Get();
                if(!Choice.CanPayCost)
                    choiceText.Append("<color=#ff0000>");
                choiceText.Append(Choice.Cost);
                if(!Choice.CanPayCost)
                    choiceText.Append("</color>");
                choiceText.Append(": ");
                choiceText.Append(choice.Title);
            }

            ChoiceButton.SetTextAlignment(TextAlignmentOptions.Left);
            ChoiceButton.SetGameManager(GameManager, Settings.IsShowingLinksInChoices
                ? TextLinkMode.Active : TextLinkMode.Disabled);
            // When token controls are shown, the right margin grows by 40 + controlSize so the
            // text stays clear of them.
            if(moralOutcomes.Count > 0 || statusOutcomes.Count > 0)
                ChoiceButton.SetMargin(new Vector4(6, 0, 6 + scrollWidth*2 + controlSize, 0));
            else
                ChoiceButton.SetMargin(new Vector4(6, 0, 6, 0));

            ChoiceButton.SetTextType(TextType.Small);
            ChoiceButton.SetTooltip(GameManager, Choice.Description);
            ChoiceButton.LazyText = choiceText;
            // Enabled only if the cost can be paid, the choice is not disabled, and InApp is
            // unlocked in the tutorial.
            ChoiceButton.IsButtonEnabled = Choice.CanPayCost && !Choice.IsDisabled && gameManager
                .Game
                .TutorialStateManager
                .IsUnlocked(TutorialLock.InApp);
        }

        /// <summary>
        /// Sends the button a pointer-exit when the cell goes back to the pool, before it is reused
        /// for another row.
        /// </summary>
        public override void OnPoolRelease()
        {
            ChoiceButton.OnPointerExit(null);
        }


        /// <summary>
        /// The tooltip is hidden before the choice is passed up to the parent.
        /// </summary>
        private void ChoiceButton_Clicked(object sender, PointerEventData eventData)
        {
            ChoiceButton.HideTooltipHack();
            ParentController.ChoiceSelected(Choice);
        }
    }

    /// <summary>
    /// Row holding a text field that reads from and writes to the decision's DataEntered.
    /// </summary>
    private class DataEntryCell : PooledBehaviour
    {
        private DecisionView Decision;
        private InputFieldController DataEntryField;

        private void Awake()
        {
            name = "Date Entry 'Choice' Item";
            gameObject.AddComponent<RectTransform>();

            DataEntryField = InputFieldController.Create(gameObject);
            DataEntryField.ValueChanged += DataEntryField_ValueChanged;
            DataEntryField.RestyleGame();
        }

        public void InitializeDataEntryItemController(GameManager gameManager,
            UpdateBoxDescriptionController parentController, DecisionView decision, Vector2 cellSize)
        {
            Decision = decision;
            // Loads the decision's current text and gives the field focus each time the cell is
            // filled.
            DataEntryField.Text = Decision.DataEntered;
            DataEntryField.Focus();

            gameObject.SetSize(cellSize);
            // Inset 14 from the left and top. A 64-tall cell gives a field 36 tall.
            DataEntryField
                .gameObject
                .SetPositionInFixedParent(new Rect(14, 14, cellSize.x - 18,
                    cellSize.y - 28));
        }

        private void DataEntryField_ValueChanged(InputFieldController inputField)
        {
            Decision.DataEntered = inputField.Text;
        }
    }
}
