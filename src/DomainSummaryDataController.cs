/*
 * Fills a house's data card: a square head portrait in the top-right corner, an explanatory text
 * block beside it, a one-unit separator line and a single-line name tag underneath.
 * InitializeDomainSummaryDataController lays these children out once from the given size, text
 * height and spacing. Set stores the house, shows its current head and calls UpdateContents.
 * UpdateContents reads the stored house to build the name tag and the data text. The member,
 * system and vassal parts of that text come from the private block builders, and each pairs a
 * count line with a tooltip.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Param = Telmetra.StarDynasties.Engine.Parameters;


/// <summary>
/// Decorates data card.
/// </summary>
internal class DomainSummaryDataController : GalaxyUpdateLinkedBehaviour {
    /// <summary>
    /// Side length of the square head portrait; the same amount is also taken off the text width so
    /// the text stops short of the portrait.
    /// </summary>
    const float HeadPortraitHeight = 76;

    TextRenderer NameRelationship;
    Image Seperator;
    TextRenderer DataText;
    DecoratedPortraitController HeadPortrait;

    /// <summary>
    /// House currently shown. Set assigns it, and UpdateContents and the block builders read it, so
    /// they depend on Set having run first.
    /// </summary>
    HouseView House;


    #region Unity

    /// <summary>
    /// Only creates the children here; their rectangles and text settings are applied later by
    /// InitializeDomainSummaryDataController.
    /// </summary>
    void Awake() {
        name = "Data Card";

        NameRelationship = TextRenderer.CreateWithinContainer(gameObject);

        Seperator = UIFactory.CreateWithComponent<Image>("Seperator", gameObject).SetConcise(ColorLibrary.Seperator.ToColor());

        DataText = TextRenderer.CreateWithinContainer(gameObject);

        HeadPortrait = UIFactory.CreateWithComponent<DecoratedPortraitController>(gameObject);
    }
    #endregion
    #region Properties
    #endregion
    #region Methods

    public void InitializeDomainSummaryDataController(GameManager gameManager, Vector2 size, float textHeight, Vector2 spacing) {
        this.InitializeGalaxyUpdateLinkedBehaviour(gameManager);

        // Height left for the data text after the name tag, the one-unit separator and two gaps.
        // For example, size (300, 120), textHeight 20 and spacing (8, 4) give 120 - 20 - 1 - 8 =
        // 91.
        float firstHeight = size.y - textHeight - 1 - spacing.y * 2;

        // The head portrait is a square pinned to the top-right corner, beside the text area.
        Rect headRect = new Rect(size.x - HeadPortraitHeight, 0, HeadPortraitHeight, HeadPortraitHeight);
        UIFactory.SetPositionInFixedParent(HeadPortrait.gameObject, headRect);
        HeadPortrait.InitializeDecoratedPortraitController(gameManager, true, true, true, true);

        // Continuing the example, the text is 300 - 76 - 8 = 216 wide and 91 high, and the
        // portrait starts at x = 224.
        Rect textRect = new Rect(0, 0, size.x - HeadPortraitHeight - spacing.x, firstHeight);
        UIFactory.SetPositionInFixedParent(DataText.ContainerObject, textRect);
        // TooltipOnly link mode lets the tooltips attached by the block builders show when
        // hovered.
        DataText.InitializeTextRenderer(gameManager, TextType.Explanatory, TextAlignmentOptions.TopLeft, null, TextLinkMode.TooltipOnly);

        // Separator sits one vertical gap after the text: y = 91 + 4 = 95 in the example, ending
        // at 96.
        Rect seperatorRect = new Rect(0, textRect.yMax + spacing.y, size.x, 1);
        UIFactory.SetPositionInFixedParent(Seperator.gameObject, seperatorRect);

        // Name tag follows after another gap: y = 100, and with height 20 it ends exactly at
        // size.y = 120.
        Rect relationshipRect = new Rect(0, seperatorRect.yMax + spacing.y, size.x, textHeight);
        UIFactory.SetPositionInFixedParent(NameRelationship.ContainerObject, relationshipRect);
        NameRelationship.InitializeTextRenderer(gameManager, TextType.Explanatory, TextAlignmentOptions.Left, null, TextLinkMode.Inactive);
        // The name tag has one line of height textHeight, so long tags are cut with an ellipsis.
        NameRelationship.overflowMode = TextOverflowModes.Ellipsis;
    }

    public override void UpdateContents() {
        base.UpdateContents();

        LazyText typeText = LazyText.Get();
        // Picks the type label. Leagues and factions get a separate wording when they are the
        // player's own, and any other HouseType leaves the label empty.
        switch(House.HouseType) {
            case HouseType.League: typeText.Append(Param.GetString((House.IsPlayerHouse ? "DomainSummary.NameTag.MainClassification.PlayerLeague" : "DomainSummary.NameTag.MainClassification.League"))); break;
            case HouseType.Faction: typeText.Append(Param.GetString((House.IsPlayerHouse ? "DomainSummary.NameTag.MainClassification.PlayerFaction" : "DomainSummary.NameTag.MainClassification.Faction"))); break;
            case HouseType.Ruling: typeText.Append(Param.GetString("DomainSummary.NameTag.MainClassification.RulingHouse")); break;
            case HouseType.Noble: typeText.Append(Param.GetString("DomainSummary.NameTag.MainClassification.NobleHouse")); break;
        }
        
        // War or peace is shown only for leagues and factions that are not the player's; the
        // player's own house, noble houses and ruling houses use the plain name-tag text.
        if(!House.IsPlayerHouse && (House.HouseType == HouseType.Faction || House.HouseType == HouseType.League)) {
            FactionView faction = House.GetFaction();
            if(faction.AtWarWith(GameManager.Game.GalaxyView.PlayerFaction)) {
                NameRelationship.SetText(GameManager.Game.GetText("DomainSummary.NameTag.CouldBeAtWar",
                    "MainClassification", typeText,
                    "WarStatus", Param.GetString("DomainSummary.NameTag.WarStatus.War")
                ));
            } else {
                NameRelationship.SetText(GameManager.Game.GetText("DomainSummary.NameTag.CouldBeAtWar",
                    "MainClassification", typeText,
                    "WarStatus", Param.GetString("DomainSummary.NameTag.WarStatus.Peace")
                ));
            }
        } else {
            NameRelationship.SetText(GameManager.Game.GetText("DomainSummary.NameTag",
                    "MainClassification", typeText
                ));
        }

        LazyText dataText;
        if(House.HouseType == HouseType.Noble) {
            LazyText mbBlock = GetMembersBlock();
            dataText = GameManager.Game.GetText("DomainSummary.Data.Noble",
                "MembersBlock", mbBlock
            );
        } else if(House.HouseType == HouseType.Ruling) {
            LazyText mbBlock = GetMembersBlock();
            // Ruling houses get a fixed systems line with its own tooltip instead of a count.
            LazyText sysBlock = LazyText.Get(new SimpleTextElement(Param.GetString("DomainSummary.Data.Ruling.SystemsBlock.Text"),
                LazyText.Get(Param.GetString("DomainSummary.Data.Ruling.SystemsBlock.Tooltip"))
                ));
            dataText = GameManager.Game.GetText("DomainSummary.Data.Ruling",
                "MembersBlock", mbBlock,
                "SystemsBlock", sysBlock
            );
        } else {
            LazyText mbBlock = GetMembersBlock();
            // Factions count their systems by enumerating Systems, while leagues report NumSystems
            // directly.
            LazyText sysBlock = GetSystemsBlock(House.HouseType == HouseType.Faction ? System.Linq.Enumerable.Count(House.GetFaction().Systems) : House.League.NumSystems);
            LazyText vassalBlock = GetVassalsBlock();
            dataText = GameManager.Game.GetText("DomainSummary.Data.ArchonOrLeading",
                "HouseName", House.GetName(),
                "MembersBlock", mbBlock,
                "SystemsBlock", sysBlock,
                "VassalsBlock", vassalBlock
            );
        }

        DataText.SetText(dataText);
    }

    public void Set(HouseView house) {
        House = house;

        // Portrait follows the house's current head; it is refreshed only here, not on each
        // UpdateContents.
        HeadPortrait.Set(house.CurrentHead, null);

        UpdateContents();
    }


    LazyText GetMembersBlock() {
        // Compares the counted members with FairPopulationLimit to choose the wording. For
        // example, 5 members against a limit of 4 selects OverLimit, and 4 against 4 selects
        // AtLimit.
        int curMembers = System.Linq.Enumerable.Count(House.Members);
        int maxMembers = House.FairPopulationLimit;

        // Members block.
        string membersKey;
        if (curMembers < maxMembers) {
            membersKey = "DomainSummary.Data.MembersBlock.Text.UnderLimit";
        } else if (curMembers > maxMembers) {
            membersKey = "DomainSummary.Data.MembersBlock.Text.OverLimit";
        } else {
            membersKey = "DomainSummary.Data.MembersBlock.Text.AtLimit";
        }
        LazyText mbBlock = GameManager.Game.GetText(membersKey,
            "NumMembers", curMembers,
            "MaxMembers", maxMembers
        );

        // Add a tooltip if there are any members.
        if (curMembers > 0) {
            // The line is flattened to a string and wrapped with the house-size tooltip. With zero
            // members the plain line is returned without a tooltip.
            mbBlock = LazyText.Get(new SimpleTextElement(mbBlock.ToString(), House.FairPopulationLimitTooltip.AppendSeeTopic("housesizelimit")));
        }
        return mbBlock;
    }

    LazyText GetSystemsBlock(int numSystems) {
        LazyText text = GameManager.Game.GetText("DomainSummary.Data.ArchonOrLeading.SystemsBlock.Text",
            "NumSystems", numSystems);
        // Both the visible line and its tooltip are filled from the same numSystems, and the
        // tooltip also names the house's domain.
        return LazyText.Get(new SimpleTextElement(text.ToString(), GameManager.Game.GetText("DomainSummary.Data.ArchonOrLeading.SystemsBlock.Tooltip",
            "NumSystems", numSystems,
            "Domain", House.GetDomain())));
    }
    LazyText GetVassalsBlock() {
        // Uses the same three-way limit comparison as the members block, here against the house's
        // faction vassal counts.
        int curVassals = House.GetFaction().NumVassals;
        int maxVassals = House.GetFaction().MaxVassals;

        // Vassals block.
        string key;
        if (curVassals < maxVassals) {
            key = "DomainSummary.Data.VassalsBlock.Text.UnderLimit";
        } else if (curVassals > maxVassals) {
            key = "DomainSummary.Data.VassalsBlock.Text.OverLimit";
        } else {
            key = "DomainSummary.Data.VassalsBlock.Text.AtLimit";
        }
        LazyText text = GameManager.Game.GetText(key,
            "NumVassals", curVassals,
            "MaxVassals", maxVassals
        );

        // Add a tooltip.
        LazyText tooltip;
        // The player's version of the tooltip also includes the player faction's vassal limit
        // description.
        if(House.IsPlayerHouse) {
            tooltip = GameManager.Game.GetText("DomainSummary.Data.VassalsBlock.Tooltip.Player",
                "VassalsBlock", text,
                "House", House,
                "VassalLimitDesc", GameManager.Game.GalaxyView.PlayerFaction.VassalLimitDesc
            );
        } else {
            tooltip = GameManager.Game.GetText("DomainSummary.Data.VassalsBlock.Tooltip",
                "VassalsBlock", text,
                "House", House
            );
        }
        tooltip.AppendSeeTopic("vassallimit");
        return LazyText.Get(new SimpleTextElement(text.ToString(), tooltip));
    }


    #endregion
}
