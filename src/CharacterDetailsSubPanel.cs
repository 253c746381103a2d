/*
 * Shows a character's feelings as three stacked sections, each a title row with a rounded score
 * over a feeling breakdown: the character's opinion of the currently contrasted character, its
 * general reputation and its happiness. Awake creates the text renderers, InitializeInternalPanel
 * configures them and subscribes to contrast changes, and SetEntity lays the rows out from the top
 * down and fills them. After that only the opinion section changes: UpdateOpinion either rebuilds
 * its breakdown or replaces it with a prompt when there is no contrast character or no
 * relationship to it. OnDestroy and OnPoolRelease remove the event subscription again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class CharacterDetailsSubPanel : ExternalSubPanelController, TabbedSubPanelsController.IInternalSubPanel
{
    /// <summary>
    /// Layout heights in UI units; SetEntity adds them into the panel height and steps each row
    /// down by them, so changing one shifts every row below it.
    /// </summary>
    private const float TopMargin = 10f;
    private const float TextHeight = 24f;
    /// <summary>
    /// Gap between a breakdown and the row beneath it; zero keeps the sections flush.
    /// </summary>
    private const float Spacing = 0f;
    private const float OpinionPanelHeight = 151.5f;
    private const float ReputationPanelHeight = 81.75f;
    private const float HappinessPanelHeight = 105f;

    private TextRenderer HappinessTitle;
    private TextRenderer HappinessScore;
    private GameObject HappinessPanel;

    private TextRenderer OpinionTitle;
    private TextRenderer OpinionScore;
    private GameObject OpinionPanel;

    private TextRenderer ReputationTitle;
    private TextRenderer ReputationScore;
    private GameObject ReputationPanel;

    /// <summary>
    /// Static, so every instance shares this prompt, which UpdateOpinion shows when no contrast
    /// character is found.
    /// </summary>
    private static LazyText ContrastText = LazyText.Get(Parameters.GetString("CharacterPanel.DetailsSubPanel.Contrast"));
    private TextRenderer ClickOrHoverText;
    /// <summary>
    /// Kept from SetEntity so UpdateOpinion can place the opinion breakdown and the prompt relative
    /// to the opinion title row.
    /// </summary>
    private Rect OpinionTitleRect;

    private CharacterView Character;
    private CharacterView ContrastCharacter;

    /// <summary>
    /// Creates the renderers under MainPanel once per component; they stay unconfigured until
    /// InitializeInternalPanel, which must run before SetEntity uses them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        OpinionTitle = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
        OpinionScore = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
        HappinessTitle = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
        HappinessScore = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
        ReputationTitle = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
        ReputationScore = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
        ClickOrHoverText = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
    }

    public void InitializeInternalPanel(GameManager gameManager, EntityView entity, Vector2 drawArea)
    {
        // No entity is passed here; the character arrives later through SetEntity.
        InitializeExternalSubPanelController(gameManager, null, drawArea.ToUISize());

        SetTitle(
            LazyText.Get(Parameters.GetString("CharacterPanel.DetailsSubPanel.Title")),
            GameManager.Game.GetTextSimple("Panel.Feelings.Title.Tooltip", entity),
            "happiness"
        );

        // Created with no text because UpdateOpinion sets the title for each contrast character.
        OpinionTitle.InitializeTextRenderer(GameManager, TextType.Title, TextAlignmentOptions.Left, null, TextLinkMode.Active, ColorLibrary.Header.ToColor(), null);
        OpinionTitle.SetBackingTooltipText(LazyText.Get(Parameters.GetString("Panel.Feelings.OpinionTitle.Tooltip")));
        OpinionScore.InitializeTextRenderer(GameManager, TextType.ContentText, TextAlignmentOptions.Right, null);
        OpinionScore.SetBackingTooltipText(LazyText.Get(Parameters.GetString("Panel.Feelings.OpinionTitle.Tooltip")));
        // Scores get 6 units of padding on both sides so the numbers keep clear of the row edges.
        OpinionScore.margin = new Vector4(6f, 0f, 6f, 0f);

        HappinessTitle.InitializeTextRenderer(GameManager, TextType.Title, TextAlignmentOptions.Left,
            LazyText.Get(Parameters.GetString("CharacterPanel.DetailsSubPanel.Happiness.Title")),
            TextLinkMode.TooltipOnly, ColorLibrary.Header.ToColor());
        HappinessTitle.SetBackingTooltipText(LazyText.Get(Parameters.GetString("Panel.Feelings.HappinessTitle.Tooltip")));
        HappinessScore.InitializeTextRenderer(GameManager, TextType.ContentText, TextAlignmentOptions.Right, null);
        HappinessScore.SetBackingTooltipText(LazyText.Get(Parameters.GetString("Panel.Feelings.HappinessTitle.Tooltip")));
        HappinessScore.margin = new Vector4(6f, 0f, 6f, 0f);

        ReputationTitle.InitializeTextRenderer(GameManager, TextType.Title, TextAlignmentOptions.Left,
            LazyText.Get(Parameters.GetString("CharacterPanel.DetailsSubPanel.Reputation.Title")),
            TextLinkMode.Inactive, ColorLibrary.Header.ToColor());
        ReputationTitle.SetBackingTooltipText(LazyText.Get(Parameters.GetString("Panel.Feelings.ReputationTitle.Tooltip")));
        ReputationScore.InitializeTextRenderer(GameManager, TextType.ContentText, TextAlignmentOptions.Right, null);
        ReputationScore.SetBackingTooltipText(LazyText.Get(Parameters.GetString("Panel.Feelings.ReputationTitle.Tooltip")));
        ReputationScore.margin = new Vector4(6f, 0f, 6f, 0f);
        
        ClickOrHoverText.InitializeTextRenderer(GameManager, TextType.ContentTextSmall, TextAlignmentOptions.Center, ContrastText);
        // Hidden until UpdateOpinion finds no usable contrast character.
        ClickOrHoverText.ContainerObject.SetActive(false);

        // Added on each initialization and removed in OnDestroy and OnPoolRelease, so a pooled
        // instance that is released and initialized again holds a single handler.
        GameManager.ContrastedCharacterManager.ContrastedCharacterChanged += ContrastedCharacterManager_ContrastedCharacterChanged;
    }

    public override void OnDestroy()
    {
        // GameManager is only set by initialization, so an instance destroyed before
        // InitializeInternalPanel has nothing to unsubscribe.
        if (GameManager != null)
        {
            GameManager.ContrastedCharacterManager.ContrastedCharacterChanged -= ContrastedCharacterManager_ContrastedCharacterChanged;
        }
        base.OnDestroy();
    }

    public override void OnPoolRelease()
    {
        if (GameManager != null)
        {
            GameManager.ContrastedCharacterManager.ContrastedCharacterChanged -= ContrastedCharacterManager_ContrastedCharacterChanged;
        }
        base.OnPoolRelease();
        // Clearing the views keeps a pooled instance from holding the last character until it is
        // given a new entity.
        Character = null;
        ContrastCharacter = null;
    }

    /// <summary>
    /// Expects a CharacterView, since Character is read directly for reputation and happiness; rows
    /// are placed by their distance from the bottom of MainPanel.
    /// </summary>
    public override void SetEntity(EntityView entity)
    {
        base.SetEntity(entity);

        // With the constants, height = 10 + 24 + 151.5 + 24 + 81.75 + 24 + 105 = 420.25.
        var height = TopMargin + TextHeight + OpinionPanelHeight + TextHeight + ReputationPanelHeight + TextHeight + HappinessPanelHeight;

        Character = entity as CharacterView;

        // The top row sits one margin below the top: y = 420.25 - 24 - 10 = 386.25.
        OpinionTitleRect = new Rect(0, height - TextHeight - TopMargin, MainPanelSize.x, TextHeight);
        OpinionTitle.ContainerObject.SetPositionInFixedParent(OpinionTitleRect);
        // The opinion score takes the right 64 units of the title row, leaving the rest for the
        // opinion title.
        OpinionScore.ContainerObject.SetPositionInFixedParent(new Rect(OpinionTitleRect.xMax - 64f, OpinionTitleRect.yMin, 64f, OpinionTitleRect.height));
        // Forced so the section is rebuilt for the new character even when the contrast character
        // stays the same.
        UpdateOpinion(true);

        // Reputation
        var reputationTitleRow = new Rect(0, OpinionTitleRect.yMin - (OpinionPanelHeight + Spacing) - TextHeight, MainPanelSize.x, TextHeight);
        // The reputation row sits under the opinion breakdown: 386.25 - 151.5 - 24 = 210.75.
        ReputationTitle.ContainerObject.SetPositionInFixedParent(reputationTitleRow);
        // The score shares the whole row with the title and relies on its right alignment to sit
        // at the far end.
        ReputationScore.ContainerObject.SetPositionInFixedParent(reputationTitleRow);
        // General opinion is scaled by 100 and rounded, so 0.456 is shown as 46.
        ReputationScore.SetText(
            LazyText.Get("<cv>").Append((int)Math.Round(Character.GeneralOpinion * 100f)).Append("</cv>")
        );
        // Reputation lists 3 breakdown lines, against 4 for happiness and 6 for opinion.
        AddReplaceBreakdownSubpanel(ref ReputationPanel, Character.GetGeneralOpinionHierarchy().ToList(), 3);
        // The breakdown's bottom lands at 210.75 - 81.75 = 129.
        ReputationPanel.SetPositionFromBottomRight(0f, reputationTitleRow.yMin - (ReputationPanelHeight + Spacing));

        // Happiness
        var happinessTitleRect = new Rect(0, reputationTitleRow.yMin - (ReputationPanelHeight + Spacing) - TextHeight, MainPanelSize.x, TextHeight);
        // The happiness row sits at 129 - 24 = 105 and its breakdown at 105 - 105 = 0, so the
        // stack ends exactly at the bottom of the panel.
        HappinessTitle.ContainerObject.SetPositionInFixedParent(happinessTitleRect);
        HappinessScore.ContainerObject.SetPositionInFixedParent(happinessTitleRect);
        HappinessScore.SetText(
            LazyText.Get("<cv>").Append((int)Math.Round(Character.Happiness * 100f)).Append("</cv>")
        );
        AddReplaceBreakdownSubpanel(ref HappinessPanel, Character.GetEmotionHierarchy().ToList(), 4);
        HappinessPanel.SetPositionFromBottomRight(0f, happinessTitleRect.yMin - (HappinessPanelHeight + Spacing));

        // The preferred height lets the enclosing layout size the panel to the full stack.
        MainPanel.GetComponent<LayoutElement>().preferredHeight = height;
    }
    
    /// <summary>
    /// Rebuilds the opinion section when forced, when the contrast character changed, or whenever
    /// there is none; with an unchanged contrast character it returns without touching anything.
    /// </summary>
    private void UpdateOpinion(bool forceUpdate = false)
    {
        var potentialNewContrast = GameManager.ContrastedCharacterManager.DetermineLocalContrast(Character, null);
        if (forceUpdate || potentialNewContrast == null || potentialNewContrast != ContrastCharacter)
        {
            ContrastCharacter = potentialNewContrast;
            // A contrast character with no relationship to this character is treated like no
            // contrast at all, apart from the prompt text shown.
            if (ContrastCharacter == null || Character.RelationshipTo(ContrastCharacter) == null)
            {
                OpinionTitle.SetText(LazyText.Get(null));
                OpinionScore.SetText(LazyText.Get(null));
                // The old breakdown is destroyed, not hidden; the next rebuild creates a fresh
                // one.
                if (!OpinionPanel.IsNull())
                {
                    UnityEngine.Object.Destroy(OpinionPanel);
                }

                if (ContrastCharacter == null)
                {
                    ClickOrHoverText.SetText(ContrastText);
                }
                else
                {
                    ClickOrHoverText.SetText(GameManager.Game.GetTextSimple("CharacterPanel.DetailsSubPanel.UnknownContrast", ContrastCharacter));
                }

                ClickOrHoverText.ContainerObject.SetActive(true);
                // The prompt covers the opinion title row and the breakdown area below it: with
                // the default sizes, from y 234.75 up to 234.75 + 175.5 = 410.25.
                ClickOrHoverText.ContainerObject
                    .SetPositionInFixedParent(new Rect(OpinionTitleRect.x, OpinionTitleRect.yMin - (OpinionPanelHeight + Spacing),
                        OpinionTitleRect.width, OpinionTitleRect.height + (OpinionPanelHeight + Spacing)));
            }
            else
            {
                
                OpinionTitle.SetText(GameManager.Game.GetTextSimple("CharacterPanel.DetailsSubPanel.Opinion.Title", ContrastCharacter));
                // Approval toward the contrast character is scaled by 100 and rounded like the
                // other scores.
                OpinionScore.SetText(LazyText.Get("<cv>").Append((int)Math.Round(Character.ApprovalTo(ContrastCharacter) * 100f)).Append("</cv>"));
                var relationship = Character.RelationshipTo(ContrastCharacter);
                
                AddReplaceBreakdownSubpanel(ref OpinionPanel, relationship == null ? MemoryHelper.EmptyList<Feeling>() : relationship.GetOpinionHierarchy().ToList(), 6);
                OpinionPanel.SetPositionFromBottomRight(0f, OpinionTitleRect.yMin - (OpinionPanelHeight + Spacing));
                // The prompt is hidden once a breakdown is shown, since both use the same area.
                ClickOrHoverText.ContainerObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Ignored while the panel is inactive; in that case the opinion is next refreshed by
    /// SetEntity.
    /// </summary>
    private void ContrastedCharacterManager_ContrastedCharacterChanged(object sender, ContrastedCharacterChangedEventArgs eventArgs)
    {
        if (gameObject.activeInHierarchy)
        {
            if (OpinionPanel != null)
            {
                var revisedFeelingLayerControl = OpinionPanel.GetComponent<RevisedFeelingLayerControl>();
                // When the current opinion breakdown's HideRequestTime equals float.MaxValue, the
                // change is skipped and that breakdown is left as it is.
                if (revisedFeelingLayerControl != null && revisedFeelingLayerControl.HideRequestTime == float.MaxValue)
                {
                    return;
                }
            }
            UpdateOpinion();
        }
    }

    /// <summary>
    /// Replaces the breakdown held in container: the old object is destroyed, a new
    /// RevisedFeelingLayerControl is created under MainPanel and shown at the origin with numLines
    /// rows, and container is pointed at it. Callers then move it into place with
    /// SetPositionFromBottomRight.
    /// </summary>
    private void AddReplaceBreakdownSubpanel(ref GameObject container, IList<Feeling> feelingList, int numLines)
    {
        if (!container.IsNull())
        {
            UnityEngine.Object.Destroy(container);
        }

        var revisedFeelingLayerControl = MainPanel.gameObject.CreateWithComponent<RevisedFeelingLayerControl>();
        revisedFeelingLayerControl.InitializeRevisedFeelingLayerControl(GameManager, revisedFeelingLayerControl);
        revisedFeelingLayerControl.Show(new Vector2(0, 0), feelingList, numLines);
        container = revisedFeelingLayerControl.gameObject;
    }
}
