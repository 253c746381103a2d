using System;
using System.Collections;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Round;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;

/// <summary>
/// One side of a battle: the fleet leader's card with the commander's card beside it and the
/// fleet's strength, a row of the other characters fighting with the fleet, and (in combat) the
/// effects of the tactic the side uses. The attacker's side reads from the left, the defender's is
/// mirrored to read from the right.
/// </summary>
internal class CombatSidePanelController : ExtendedBehaviour
{
    private const float Spacing = 4f;
    private const float StrengthTextHeight = 24f;
    private const float StrengthBarHeight = 8f;
    /// <summary>
    /// Seconds for the strength to fall to what is left after a round's damage.
    /// </summary>
    private const float DamageDuration = 0.75f;
    private static readonly WaitForSeconds EffectDelay = new WaitForSeconds(0.5f);

    private GameManager GameManager;
    private bool IsAttacker;
    private bool AreCardsClickable;
    private float Width;
    private float ParticipantCardHeight;
    private Rect ParticipantRowRect;

    private RevisedCharacterCardController LeaderCard;
    private RevisedCharacterCardController CommanderCard;
    private readonly List<RevisedCharacterCardController> ParticipantCards = new List<RevisedCharacterCardController>();
    private TextRenderer StrengthText;
    private BarController StrengthBar;
    private TextRenderer EffectsText;

    private FleetView Fleet;
    private Combat Combat;
    /// <summary>
    /// The strength the bar measures against: the fleet's strength when it was first shown.
    /// </summary>
    private float FullStrength;

    /// <summary>
    /// The leader's row, then the participants' row, then the effects text if there is room for it.
    /// </summary>
    public static float GetHeight(float leaderCardHeight, float participantCardHeight, float modifierTextHeight)
    {
        return leaderCardHeight + Spacing + participantCardHeight + (modifierTextHeight > 0f ? Spacing + modifierTextHeight : 0f);
    }

    private void Awake()
    {
        name = "Combat Side Panel";

        if (gameObject.GetComponent<RectTransform>() == null)
            gameObject.AddComponent<RectTransform>();

        LeaderCard = UIFactory.CreateWithComponent<RevisedCharacterCardController>(gameObject);
        CommanderCard = UIFactory.CreateWithComponent<RevisedCharacterCardController>(gameObject);
        StrengthText = TextRenderer.CreateWithinContainer(gameObject);
        StrengthBar = MainManager.GlobalObjectPool.Get<BarController>(gameObject);
        EffectsText = TextRenderer.CreateWithinContainer(gameObject, ColorLibrary.WindowBackgroundDarkerTint.ToColor());
    }

    private void OnDestroy()
    {
        if (StrengthBar != null)
        {
            MainManager.GlobalObjectPool.Release(StrengthBar);
        }
    }

    /// <summary>
    /// Lays the panel out for the given card heights; a modifierTextHeight of 0 leaves out the
    /// tactic effects. Cards are clickable only when areCardsClickable.
    /// </summary>
    public void InitializeCombatSidePanelController(GameManager gameManager, bool isAttacker, float width, float leaderCardHeight, float commanderCardHeight, float participantCardHeight, float modifierTextHeight, bool areCardsClickable = false)
    {
        GameManager = gameManager;
        IsAttacker = isAttacker;
        AreCardsClickable = areCardsClickable;
        Width = width;
        ParticipantCardHeight = participantCardHeight;

        float height = GetHeight(leaderCardHeight, participantCardHeight, modifierTextHeight);
        TextAlignmentOptions alignment = IsAttacker ? TextAlignmentOptions.Left : TextAlignmentOptions.Right;

        // The leader's row is at the top; positions are from the bottom.
        Rect leaderRect = Place(0f, height - leaderCardHeight, leaderCardHeight * RevisedCharacterCardController.AspectRatio, leaderCardHeight);
        LeaderCard.gameObject.SetPositionInFixedParent(leaderRect);
        LeaderCard.InitializeRevisedCharacterCardController(gameManager, true, areCardsClickable, true, false);

        float commanderX = leaderCardHeight * RevisedCharacterCardController.AspectRatio + Spacing;
        float commanderWidth = commanderCardHeight * RevisedCharacterCardController.AspectRatio;
        CommanderCard.gameObject.SetPositionInFixedParent(Place(commanderX, height - commanderCardHeight, commanderWidth, commanderCardHeight));
        CommanderCard.InitializeRevisedCharacterCardController(gameManager, true, areCardsClickable, true, false);

        // The strength fills the rest of the row, beside the commander, with its bar below the
        // number.
        float strengthX = commanderX + commanderWidth + Spacing;
        float strengthWidth = Math.Max(0f, Width - strengthX);
        StrengthText.ContainerObject.SetPositionInFixedParent(Place(strengthX, height - StrengthTextHeight, strengthWidth, StrengthTextHeight));
        StrengthText.InitializeTextRenderer(gameManager, TextType.Header, alignment, null, TextLinkMode.TooltipOnly);
        StrengthBar.gameObject.SetPositionInFixedParent(Place(strengthX, height - StrengthTextHeight - StrengthBarHeight, strengthWidth, StrengthBarHeight));

        ParticipantRowRect = new Rect(0f, height - leaderCardHeight - Spacing - participantCardHeight, Width, participantCardHeight);

        EffectsText.ContainerObject.SetActive(modifierTextHeight > 0f);
        EffectsText.ContainerObject.SetPositionInFixedParent(new Rect(0f, 0f, Width, modifierTextHeight));
        EffectsText.InitializeTextRenderer(gameManager, TextType.SmallText, alignment == TextAlignmentOptions.Left ? TextAlignmentOptions.TopLeft : TextAlignmentOptions.TopRight, null, TextLinkMode.TooltipOnly);
        EffectsText.margin = new Vector4(Spacing, Spacing, Spacing, Spacing);
    }

    /// <summary>
    /// Outside combat (the build-up): the fleet without a commander or tactic.
    /// </summary>
    public void Set(FleetView fleet)
    {
        Set(fleet, null, true);
    }

    /// <summary>
    /// clearEffects drops the tactic effects shown; a round keeps them on screen until its damage
    /// is shown.
    /// </summary>
    public void Set(FleetView fleet, Combat combat, bool clearEffects)
    {
        // A new fleet or a new combat starts the bar full.
        if (fleet != Fleet || combat != Combat)
            FullStrength = fleet.Strength.Total;
        else
            FullStrength = Math.Max(FullStrength, fleet.Strength.Total);

        Fleet = fleet;
        Combat = combat;

        name = fleet.Leader == null ? "Combat Side Panel" : "Combat Side Panel (" + fleet.Leader.GetName() + ")";

        LeaderCard.Set(fleet.Leader);

        // A fleet led into battle by its own leader has no second card.
        CharacterView commander = combat == null ? null : (fleet == combat.AttackerFleet ? combat.AttackingCommanderView : combat.DefendingCommanderView);
        if (commander == fleet.Leader)
            commander = null;
        CommanderCard.gameObject.SetActive(commander != null);
        if (commander != null)
            CommanderCard.Set(commander);

        SetParticipants(fleet.Participants);
        ShowStrength(fleet.Strength.Total, 0f);

        if (clearEffects)
            EffectsText.SetText(LazyText.Get());
    }

    /// <summary>
    /// Lists the tactic's effects one by one, a moment apart.
    /// </summary>
    public IEnumerator AddTacticEffects(Tactic tactic)
    {
        LazyText text = LazyText.Get("<v>", tactic.GetTitle(), "</v>");
        EffectsText.SetText(text);

        IList<ITacticEffect> effectList = tactic.EffectList;
        for (int i = 0; i < effectList.Count; i++)
        {
            yield return EffectDelay;

            text.Append(Environment.NewLine);
            effectList[i].AppendOutOfContextTo(text, TextContext.Default);
            EffectsText.SetText(text);
        }
    }

    /// <summary>
    /// Shows the tactic's effects with those in excludeList (countered by the other side) struck
    /// through.
    /// </summary>
    public void ShowAddedTacticEffects(Combat combat, Tactic tactic, IList<ITacticEffect> excludeList)
    {
        Combat = combat;

        LazyText text = LazyText.Get("<v>", tactic.GetTitle(), "</v>");

        IList<ITacticEffect> effectList = tactic.EffectList;
        for (int i = 0; i < effectList.Count; i++)
        {
            bool isCountered = excludeList.Contains(effectList[i]);

            text.Append(Environment.NewLine, isCountered ? "<s>" : string.Empty);
            effectList[i].AppendOutOfContextTo(text, TextContext.Default);
            text.Append(isCountered ? "</s>" : string.Empty);
        }

        EffectsText.SetText(text);
    }

    /// <summary>
    /// Lets the strength fall from the round's start to what the other side's damage left, with
    /// the damage shown beside it.
    /// </summary>
    public IEnumerator ShowStrengthDamage(CombatRound round)
    {
        bool isAttackerFleet = Combat != null && Fleet == Combat.AttackerFleet;
        FleetStrength startStrength = isAttackerFleet ? round.DamageStep.AttackerStartFleetStrength : round.DamageStep.DefenderStartFleetStrength;
        FleetStrength damageTaken = isAttackerFleet ? round.DamageStep.DefenderDamageDealt : round.DamageStep.AttackerDamageDealt;

        // Each kind of vessel loses at most what it has, so damage beyond that is not shown.
        float start = startStrength.Total;
        float end = 0f;
        foreach (Vessel vessel in Enum.GetValues(typeof(Vessel)))
        {
            end += Math.Max(0f, startStrength[vessel] - damageTaken[vessel]);
        }
        float damage = start - end;

        float startTime = Time.time;
        while (Time.time < startTime + DamageDuration)
        {
            ShowStrength(Mathf.Lerp(start, end, (Time.time - startTime) / DamageDuration), damage);
            yield return null;
        }

        ShowStrength(end, damage);
    }

    /// <summary>
    /// The strength as a number and as a share of the full strength; damage, if any, follows the
    /// number in red.
    /// </summary>
    private void ShowStrength(float strength, float damage)
    {
        LazyText text = LazyText.Get("<v>", strength.ToString("n1"), "</v>");
        if (damage > 0f)
            text.Append(" <color=#", ColorLibrary.Negative.ToColor().ToHex(), ">-", damage.ToString("n1"), "</color>");
        StrengthText.SetText(text);

        StrengthBar.Value = FullStrength > 0f ? strength / FullStrength : 0f;
    }

    /// <summary>
    /// As many cards as fit the row; cards are made as needed and kept for later fleets.
    /// </summary>
    private void SetParticipants(IList<CharacterView> participants)
    {
        float cardWidth = ParticipantCardHeight * RevisedCharacterCardController.AspectRatio;
        int numFitting = cardWidth > 0f ? (int)((Width + Spacing) / (cardWidth + Spacing)) : 0;
        int numShown = Math.Min(numFitting, participants.Count);

        for (int i = 0; i < numShown; i++)
        {
            if (ParticipantCards.Count <= i)
            {
                RevisedCharacterCardController card = UIFactory.CreateWithComponent<RevisedCharacterCardController>(gameObject);
                card.InitializeRevisedCharacterCardController(GameManager, true, AreCardsClickable, true, false);
                ParticipantCards.Add(card);
            }

            ParticipantCards[i].gameObject.SetActive(true);
            ParticipantCards[i].gameObject.SetPositionInFixedParent(Place(i * (cardWidth + Spacing), ParticipantRowRect.y, cardWidth, ParticipantCardHeight));
            ParticipantCards[i].Set(participants[i]);
        }

        for (int i = numShown; i < ParticipantCards.Count; i++)
            ParticipantCards[i].gameObject.SetActive(false);
    }

    /// <summary>
    /// A rect measured from the side the panel reads from: the left for the attacker, the right for
    /// the defender.
    /// </summary>
    private Rect Place(float x, float y, float width, float height)
    {
        return IsAttacker ? new Rect(x, y, width, height) : new Rect(Width - x - width, y, width, height);
    }
}
