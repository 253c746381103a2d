/*
 * Shows the characters the galaxy view marks as visible in a scrolling list, next to a panel of
 * toggles that filter and order them. Awake builds every widget once and connects each toggle's
 * ValueChanged event to a handler. Each handler enforces its group's rule: one ordering at a time,
 * or clearing the other choices of a filter group. It then calls RefreshList. RefreshList chains
 * LINQ filters and at most one sort over GalaxyView.VisibleCharacters, stores the result in
 * ContactList and asks the list view to reload. The list view calls back through the
 * IListViewController members, which read ContactList by index and fill pooled ContactRow cells
 * that each show one character ribbon.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;

/// <summary>
/// Window controller that also acts as its own list data source. ContactsListView is initialized
/// with this instance, so row count, row size and row contents all come from the
/// IListViewController members at the end of the class.
/// </summary>
internal class ContactsPanelController : TopLevelWindowController, IListViewController
{
    /// <summary>
    /// Subtracted from CellSize.y in GetCellSize. The list is therefore told each row is 84 - 2 =
    /// 82 tall, while ContactRow sizes its own object to the full 84.
    /// </summary>
    private const float VerticalSpacing = 2;
    /// <summary>
    /// Outer window size. Awake applies it to the window, and ContentsSize is derived from it.
    /// </summary>
    static readonly Vector2 Size = new Vector2(x: 650f, y: 720f);
    /// <summary>
    /// Usable area inside the window. The width loses the left and right margins (Margin.x and
    /// Margin.z). The height loses 37, 32, Margin.w and twice Margin.y. The list and the toggle
    /// panel are both laid out inside this area.
    /// </summary>
    public static readonly Vector2 ContentsSize = new Vector2(
        x: Size.x - TopLevelWindowController.Margin.x - TopLevelWindowController.Margin.z,
        y: Size.y - 37f - TopLevelWindowController.Margin.y * 2 - TopLevelWindowController.Margin.w - 32f);
    /// <summary>
    /// Its x of 250 sets the toggle panel width. Halved or split in three, it also sets the width
    /// of every toggle.
    /// </summary>
    static readonly Vector2 TogglePanelSize = new Vector2(250f, 360f);
    /// <summary>
    /// The list takes the contents width left over beside the 250-wide panel, and the full contents
    /// height.
    /// </summary>
    static readonly Vector2 ListSize = new Vector2(ContentsSize.x - TogglePanelSize.x, ContentsSize.y);
    /// <summary>
    /// Row size: 20 narrower than the list and 84 tall. It is used both by ContactRow and by
    /// GetCellSize.
    /// </summary>
    static readonly Vector2 CellSize = new Vector2(ListSize.x - 20f, y: 84f);
    /// <summary>
    /// The list sits at the contents origin and fills ListSize.
    /// </summary>
    static readonly Rect ListRect = new Rect(0f, 0f, ListSize.x, ListSize.y);
    static readonly Vector2 OrderByLabelSize = new Vector2(TogglePanelSize.x, y: 30f);
    /// <summary>
    /// Half-width toggles (125 wide) pair up on one row, such as Rank beside Contact. Full-width
    /// toggles (250) sit alone on their row.
    /// </summary>
    static readonly Vector2 OrderByRankToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 OrderByContactToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 OrderByAgeToggleSize = new Vector2(TogglePanelSize.x, y: 21f);
    static readonly Vector2 OrderByApprovalToPCToggleSize = new Vector2(TogglePanelSize.x, y: 21f);
    static readonly Vector2 OrderByApprovalFromPCToggleSize = new Vector2(TogglePanelSize.x, y: 21f);
    static readonly Vector2 FilterByLabelSize = new Vector2(TogglePanelSize.x, y: 34f);
    static readonly Vector2 LivingToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 DeadToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 AdultToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 ChildToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 BiologicalSexLabelSize = new Vector2(TogglePanelSize.x, y: 26f);
    static readonly Vector2 MaleToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 FemaleToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 MarriageStatusLabelSize = new Vector2(TogglePanelSize.x, y: 26f);
    static readonly Vector2 MarriedToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 UnmarriedToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 HouseRankLabelSize = new Vector2(TogglePanelSize.x, y: 26f);
    static readonly Vector2 GreatHouseToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 LeadingHouseToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 RulingHouseToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 NobleHouseToggleSize = new Vector2(TogglePanelSize.x / 2f, y: 21f);
    static readonly Vector2 HouseRoleLabelSize = new Vector2(TogglePanelSize.x, y: 26f);
    /// <summary>
    /// Head, Council and Member share one row, each a third of 250 (about 83.3) wide, chained by
    /// xMax.
    /// </summary>
    static readonly Vector2 HeadToggleSize = new Vector2(TogglePanelSize.x / 3f, y: 21f);
    static readonly Vector2 CouncilToggleSize = new Vector2(TogglePanelSize.x / 3f, y: 21f);
    static readonly Vector2 MemberToggleSize = new Vector2(TogglePanelSize.x / 3f, y: 21f);
    /// <summary>
    /// Panel height adds one entry per row of the stack below, plus 32 for the sixteen 2-unit gaps
    /// between its seventeen rows. The heights sum to 399, giving 431. That equals
    /// OrderByLabelRect.yMax, so the stacked rows fill the panel exactly. Adding or removing a row
    /// means changing both this sum and the gap count.
    /// </summary>
    static readonly Vector2 ActualTogglePanelSize = new Vector2(
        TogglePanelSize.x,
        y: 32
            + OrderByLabelSize.y
            + OrderByRankToggleSize.y
            + OrderByAgeToggleSize.y
            + OrderByApprovalToPCToggleSize.y
            + OrderByApprovalFromPCToggleSize.y
            + FilterByLabelSize.y
            + LivingToggleSize.y
            + AdultToggleSize.y
            + BiologicalSexLabelSize.y
            + MaleToggleSize.y
            + MarriedToggleSize.y
            + MarriageStatusLabelSize.y
            + HouseRankLabelSize.y
            + GreatHouseToggleSize.y
            + RulingHouseToggleSize.y
            + HouseRoleLabelSize.y
            + HeadToggleSize.y);
    /// <summary>
    /// The panel starts 4 to the right of the list. Its y of ContentsSize.y - 431 makes its far
    /// edge end exactly at ContentsSize.y.
    /// </summary>
    static readonly Rect TogglePanelRect = new Rect(ListSize.x + 4, ContentsSize.y - ActualTogglePanelSize.y, TogglePanelSize.x, ActualTogglePanelSize.y);
    /// <summary>
    /// The toggle rows stack by increasing y, starting here at 0. Each row starts 2 past the
    /// previous row's yMax, and a row's second rect starts at the first one's xMax. Traced: Head 0
    /// to 21, House role label 23 to 49, Ruling/Noble 51 to 72, Great/Leading 74 to 95, up to the
    /// Order By label at 401 to 431. Moving one rect shifts every rect built from it.
    /// </summary>
    static readonly Rect HeadToggleRect = new Rect(x: 0f, y: 0f, HeadToggleSize.x, HeadToggleSize.y);
    static readonly Rect CouncilToggleRect = new Rect(HeadToggleRect.xMax, y: 0f, CouncilToggleSize.x, CouncilToggleSize.y);
    static readonly Rect MemberToggleRect = new Rect(CouncilToggleRect.xMax, y: 0f, MemberToggleSize.x, MemberToggleSize.y);
    static readonly Rect HouseRoleLabelRect = new Rect(x: 0f, y: 2 + HeadToggleRect.yMax, HouseRoleLabelSize.x, HouseRoleLabelSize.y);
    static readonly Rect RulingHouseToggleRect = new Rect(x: 0f, y: 2 + HouseRoleLabelRect.yMax, RulingHouseToggleSize.x, RulingHouseToggleSize.y);
    static readonly Rect NobleHouseToggleRect = new Rect(RulingHouseToggleRect.xMax, 2 + HouseRoleLabelRect.yMax, NobleHouseToggleSize.x, NobleHouseToggleSize.y);
    static readonly Rect GreatHouseToggleRect = new Rect(x: 0f, 2 + RulingHouseToggleRect.yMax, GreatHouseToggleSize.x, GreatHouseToggleSize.y);
    static readonly Rect LeadingHouseToggleRect = new Rect(GreatHouseToggleRect.xMax, 2 + RulingHouseToggleRect.yMax, LeadingHouseToggleSize.x, LeadingHouseToggleSize.y);
    static readonly Rect HouseRankLabelRect = new Rect(x: 0f, 2 + GreatHouseToggleRect.yMax, HouseRankLabelSize.x, HouseRankLabelSize.y);
    static readonly Rect MarriedToggleRect = new Rect(x: 0f, 2 + HouseRankLabelRect.yMax, MarriedToggleSize.x, MarriedToggleSize.y);
    static readonly Rect UnmarriedToggleRect = new Rect(MarriedToggleRect.xMax, 2 + HouseRankLabelRect.yMax, UnmarriedToggleSize.x, UnmarriedToggleSize.y);
    static readonly Rect MarriageStatusLabelRect = new Rect(x: 0f, 2 + MarriedToggleRect.yMax, MarriageStatusLabelSize.x, MarriageStatusLabelSize.y);
    static readonly Rect MaleToggleRect = new Rect(x: 0f, 2 + MarriageStatusLabelRect.yMax, MaleToggleSize.x, MaleToggleSize.y);
    static readonly Rect FemaleToggleRect = new Rect(MaleToggleRect.xMax, 2 + MarriageStatusLabelRect.yMax, FemaleToggleSize.x, FemaleToggleSize.y);
    static readonly Rect BiologicalSexLabelRect = new Rect(x: 0f, 2 + MaleToggleRect.yMax, BiologicalSexLabelSize.x, BiologicalSexLabelSize.y);
    static readonly Rect AdultToggleRect = new Rect(x: 0f, 2 + BiologicalSexLabelRect.yMax, AdultToggleSize.x, AdultToggleSize.y);
    static readonly Rect ChildToggleRect = new Rect(AdultToggleRect.xMax, 2 + BiologicalSexLabelRect.yMax, ChildToggleSize.x, ChildToggleSize.y);
    static readonly Rect LivingToggleRect = new Rect(x: 0f, 2 + AdultToggleRect.yMax, LivingToggleSize.x, LivingToggleSize.y);
    static readonly Rect DeadToggleRect = new Rect(LivingToggleRect.xMax, 2 + AdultToggleRect.yMax, DeadToggleSize.x, DeadToggleSize.y);
    static readonly Rect FilterByLabelRect = new Rect(x: 0, 2 + LivingToggleRect.yMax, FilterByLabelSize.x, FilterByLabelSize.y);
    static readonly Rect OrderByApprovalFromPCToggleRect = new Rect(x: 0f, 2 + FilterByLabelRect.yMax, OrderByApprovalFromPCToggleSize.x, OrderByApprovalFromPCToggleSize.y);
    static readonly Rect OrderByApprovalToPCToggleRect = new Rect(x: 0f, 2 + OrderByApprovalFromPCToggleRect.yMax, OrderByApprovalToPCToggleSize.x, OrderByApprovalToPCToggleSize.y);
    static readonly Rect OrderByAgeToggleRect = new Rect(x: 0f, 2 + OrderByApprovalToPCToggleRect.yMax, OrderByAgeToggleSize.x, OrderByAgeToggleSize.y);
    static readonly Rect OrderByRankToggleRect = new Rect(x: 0f, 2 + OrderByAgeToggleRect.yMax, OrderByRankToggleSize.x, OrderByRankToggleSize.y);
    static readonly Rect OrderByContactToggleRect = new Rect(OrderByRankToggleRect.xMax, 2 + OrderByAgeToggleRect.yMax, OrderByContactToggleSize.x, OrderByContactToggleSize.y);
    /// <summary>
    /// Last row of the stack. Its yMax of 431 is the value ActualTogglePanelSize must match.
    /// </summary>
    static readonly Rect OrderByLabelRect = new Rect(x: 0, 2 + OrderByRankToggleRect.yMax, OrderByLabelSize.x, OrderByLabelSize.y);

    /// <summary>
    /// List widget on the left. Its callbacks land in the IListViewController members of this
    /// class.
    /// </summary>
    ListViewController ContactsListView;
    /// <summary>
    /// Filtered, ordered snapshot built by RefreshList and indexed by GetNumItems and UpdateCell.
    /// It stays null until RefreshList first runs with a GameManager.
    /// </summary>
    List<CharacterView> ContactList;

    /// <summary>
    /// Parent of every header and toggle, placed at TogglePanelRect. All the toggle rects above are
    /// relative to it.
    /// </summary>
    GameObject TogglePanel;
    /// <summary>
    /// Order toggles. Their handlers put an unchecked toggle back on if it was the last one on, and
    /// clear the other four when one is picked.
    /// </summary>
    ToggleController OrderByRankToggle;
    ToggleController OrderByContactToggle;
    ToggleController OrderByAgeToggle;
    ToggleController OrderByApprovalToPCToggle;
    ToggleController OrderByApprovalFromPCToggle;
    /// <summary>
    /// Filter toggles, in pairs or sets whose handlers clear the other members when one is turned
    /// on. A group with nothing checked applies no filter.
    /// </summary>
    ToggleController FilterByLivingToggle;
    ToggleController FilterByDeadToggle;
    ToggleController FilterByAdultToggle;
    ToggleController FilterByChildToggle;
    ToggleController FilterByMaleToggle;
    ToggleController FilterByFemaleToggle;
    ToggleController FilterByMarriedToggle;
    ToggleController FilterByUnmarriedToggle;
    ToggleController FilterByGreatHouseToggle;
    ToggleController FilterByLeadingHouseToggle;
    ToggleController FilterByRulingHouseToggle;
    ToggleController FilterByNobleHouseToggle;
    ToggleController FilterByHeadToggle;
    ToggleController FilterByCouncilToggle;
    ToggleController FilterByMemberToggle;

    /// <summary>
    /// Cell type for the list: a fixed-size row holding one character ribbon. Rows are taken from
    /// and returned to the global object pool, so one instance can show different characters over
    /// time.
    /// </summary>
    class ContactRow : PooledBehaviour
    {
        /// <summary>
        /// The ribbon is inset 2 from the row's left edge and at y 2. It is 4 narrower than the row
        /// and takes 74 of the row's 84 height.
        /// </summary>
        static readonly Rect RibbonRect = new Rect(x: 2f, y: 2f, CellSize.x - 4f, height: 74f);

        RevisedCharacterRibbonController Ribbon;

        /// <summary>
        /// One-time setup: gives the row its size and creates its ribbon. Character-specific data
        /// is applied later by InitializeContactRow.
        /// </summary>
        void Awake()
        {
            // Align and name it.
            gameObject.name = "Contact Row (Uninitialized)";
            // A GameObject holds at most one RectTransform, so one is added only when it is
            // missing.
            if (gameObject.GetComponent<RectTransform>() == null)
            {
                gameObject.AddComponent<RectTransform>();
            }
            UIFactory.SetSize(gameObject, CellSize.x, CellSize.y);

            // Add the ribbon.
            Ribbon = UIFactory.CreateWithComponent<RevisedCharacterRibbonController>(gameObject);
            // Places the ribbon inside this row using RibbonRect.
            UIFactory.SetPositionInFixedParent(Ribbon.gameObject, RibbonRect);
        }

        /// <summary>
        /// Binds the pooled row to a character. UpdateCell calls this every time a row is shown, so
        /// each call redoes the ribbon's full setup instead of relying on what a previous character
        /// left behind.
        /// </summary>
        public void InitializeContactRow(GameManager gameManager, CharacterView character)
        {
            Ribbon.InitializeRevisedCharacterRibbonController(gameManager);
            // Each contact row shows only the portrait and name sections of the ribbon.
            Ribbon.ConfigureRibbon(sections: new[] { CharacterRibbonSection.Portrait, CharacterRibbonSection.Name });
            Ribbon.SetCharacter(character);
            // Replaces the placeholder name set in Awake with one that carries the character's
            // name.
            gameObject.name = $"Contact Row ({character.GetName()})";
        }
    }

    /// <summary>
    /// Builds the whole window once: the header, the size and the list view, then the toggle panel
    /// with its headers and twenty toggles. The toggles are created from the Order By header, at
    /// the highest y, down to the Head row at y 0.
    /// </summary>
    protected override void Awake()
    {
        // Initialize base.
        base.Awake();

        // Configure header.
        IsDarkBackground = true;
        SetTitle(Parameters.GetString("ContactsWindow.Title"));

        // Size myself.
        UIFactory.SetSize(gameObject, Size);

        // Set up the list view.
        ContactsListView = ListViewController.Create(Content);
        UIFactory.SetPositionInFixedParent(ContactsListView.gameObject, ListRect);
        // Registers this controller as the list's data source. The list's row count and row
        // contents then come from ContactList through GetNumItems and UpdateCell.
        ContactsListView.InitializeListViewController(this);

        // Panel for toggles.
        TogglePanel = UIFactory.CreateEmpty("Toggle Panel", Content);
        // All the following headers and toggles are children of TogglePanel, so their rects are in
        // panel coordinates.
        UIFactory.SetPositionInFixedParent(TogglePanel, TogglePanelRect);

        // "Order By".
        TextRenderer orderByHeader = TextRenderer.CreateWithinContainer(TogglePanel);
        UIFactory.SetPositionInFixedParent(orderByHeader.ContainerObject, OrderByLabelRect);
        orderByHeader.InitializeTextRenderer(
            gameManager: GameManager,
            textType: TextType.Header,
            alignment: TMPro.TextAlignmentOptions.BottomLeft,
            text: LazyText.Get(Parameters.GetString("ContactsWindow.OrderByHeader")),
            linkMode: TextLinkMode.Inactive,
            color: ColorLibrary.Header.ToColor());

        // Order by rank.
        OrderByRankToggle = ToggleController.Create(TogglePanel);
        // Rank is the only toggle checked at start, so the first list is ordered by rank with no
        // filter applied. IsChecked is set before ValueChanged is subscribed, so this initial
        // value does not run the handler.
        OrderByRankToggle.IsChecked = true;
        OrderByRankToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(OrderByRankToggle.gameObject, OrderByRankToggleRect);
        OrderByRankToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.OrderBy.Rank")));
        OrderByRankToggle.ValueChanged += OrderByRankToggle_ValueChanged;

        // Order by contact.
        OrderByContactToggle = ToggleController.Create(TogglePanel);
        OrderByContactToggle.IsChecked = false;
        OrderByContactToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(OrderByContactToggle.gameObject, OrderByContactToggleRect);
        OrderByContactToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.OrderBy.Contact")));
        OrderByContactToggle.ValueChanged += OrderByContactToggle_ValueChanged;

        // Order by age.
        OrderByAgeToggle = ToggleController.Create(TogglePanel);
        OrderByAgeToggle.IsChecked = false;
        OrderByAgeToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(OrderByAgeToggle.gameObject, OrderByAgeToggleRect);
        OrderByAgeToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.OrderBy.Age")));
        OrderByAgeToggle.ValueChanged += OrderByAgeToggle_ValueChanged;

        // Order by approval given to the PC.
        OrderByApprovalToPCToggle = ToggleController.Create(TogglePanel);
        OrderByApprovalToPCToggle.IsChecked = false;
        OrderByApprovalToPCToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(OrderByApprovalToPCToggle.gameObject, OrderByApprovalToPCToggleRect);
        OrderByApprovalToPCToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.OrderBy.OpinionOfYou")));
        OrderByApprovalToPCToggle.ValueChanged += OrderByApprovalToPCToggle_ValueChanged;

        // Order by approval given from the PC.
        OrderByApprovalFromPCToggle = ToggleController.Create(TogglePanel);
        OrderByApprovalFromPCToggle.IsChecked = false;
        OrderByApprovalFromPCToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(OrderByApprovalFromPCToggle.gameObject, OrderByApprovalFromPCToggleRect);
        OrderByApprovalFromPCToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.OrderBy.OpinionOfThem")));
        OrderByApprovalFromPCToggle.ValueChanged += OrderByApprovalFromPCToggle_ValueChanged;

        // "Filter By".
        TextRenderer filterByHeader = TextRenderer.CreateWithinContainer(TogglePanel);
        UIFactory.SetPositionInFixedParent(filterByHeader.ContainerObject, FilterByLabelRect);
        filterByHeader.InitializeTextRenderer(
            gameManager: GameManager,
            textType: TextType.Header,
            alignment: TMPro.TextAlignmentOptions.BottomLeft,
            text: LazyText.Get(Parameters.GetString("ContactsWindow.FilterByHeader")),
            linkMode: TextLinkMode.Inactive,
            color: ColorLibrary.Header.ToColor());

        // Living "filter by".
        FilterByLivingToggle = ToggleController.Create(TogglePanel);
        // Every filter toggle starts unchecked, the same way as this one.
        FilterByLivingToggle.IsChecked = false;
        FilterByLivingToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByLivingToggle.gameObject, LivingToggleRect);
        FilterByLivingToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.Living")));
        FilterByLivingToggle.ValueChanged += FilterByLivingToggle_ValueChanged;

        // Dead "filter by".
        FilterByDeadToggle = ToggleController.Create(TogglePanel);
        FilterByDeadToggle.IsChecked = false;
        FilterByDeadToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByDeadToggle.gameObject, DeadToggleRect);
        FilterByDeadToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.Dead")));
        FilterByDeadToggle.ValueChanged += FilterByDeadToggle_ValueChanged;

        // Adult "filter by".
        FilterByAdultToggle = ToggleController.Create(TogglePanel);
        FilterByAdultToggle.IsChecked = false;
        FilterByAdultToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByAdultToggle.gameObject, AdultToggleRect);
        FilterByAdultToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.Adult")));
        FilterByAdultToggle.ValueChanged += FilterByAdultToggle_ValueChanged;

        // Child "filter by".
        FilterByChildToggle = ToggleController.Create(TogglePanel);
        FilterByChildToggle.IsChecked = false;
        FilterByChildToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByChildToggle.gameObject, ChildToggleRect);
        FilterByChildToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.Child")));
        FilterByChildToggle.ValueChanged += FilterByChildToggle_ValueChanged;

        // Biological Sex "filter by"
        TextRenderer biologicalSexLabel = TextRenderer.CreateWithinContainer(TogglePanel);
        UIFactory.SetPositionInFixedParent(biologicalSexLabel.ContainerObject, BiologicalSexLabelRect);
        biologicalSexLabel.InitializeTextRenderer(
            gameManager: GameManager,
            textType: TextType.SecondaryHeader,
            alignment: TMPro.TextAlignmentOptions.BottomLeft,
            text: LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.BiologicalSex")),
            linkMode: TextLinkMode.Inactive,
            color: ColorLibrary.Header.ToColor());

        // Male "filter by".
        FilterByMaleToggle = ToggleController.Create(TogglePanel);
        FilterByMaleToggle.IsChecked = false;
        FilterByMaleToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByMaleToggle.gameObject, MaleToggleRect);
        FilterByMaleToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.BiologicalSex.Male")));
        FilterByMaleToggle.ValueChanged += FilterByMaleToggle_ValueChanged;

        // Female "filter by".
        FilterByFemaleToggle = ToggleController.Create(TogglePanel);
        FilterByFemaleToggle.IsChecked = false;
        FilterByFemaleToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByFemaleToggle.gameObject, FemaleToggleRect);
        FilterByFemaleToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.BiologicalSex.Female")));
        FilterByFemaleToggle.ValueChanged += FilterByFemaleToggle_ValueChanged;

        // Marriage status "filter by"
        TextRenderer marriageStatusLabel = TextRenderer.CreateWithinContainer(TogglePanel);
        UIFactory.SetPositionInFixedParent(marriageStatusLabel.ContainerObject, MarriageStatusLabelRect);
        marriageStatusLabel.InitializeTextRenderer(
            gameManager: GameManager,
            textType: TextType.SecondaryHeader,
            alignment: TMPro.TextAlignmentOptions.BottomLeft,
            text: LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.MarriageStatus")),
            linkMode: TextLinkMode.Inactive,
            color: ColorLibrary.Header.ToColor());

        // Married "filter by".
        FilterByMarriedToggle = ToggleController.Create(TogglePanel);
        FilterByMarriedToggle.IsChecked = false;
        FilterByMarriedToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByMarriedToggle.gameObject, MarriedToggleRect);
        FilterByMarriedToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.MarriageStatus.Married")));
        FilterByMarriedToggle.ValueChanged += FilterByMarriedToggle_ValueChanged;

        // Unmarried "filter by".
        FilterByUnmarriedToggle = ToggleController.Create(TogglePanel);
        FilterByUnmarriedToggle.IsChecked = false;
        FilterByUnmarriedToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByUnmarriedToggle.gameObject, UnmarriedToggleRect);
        FilterByUnmarriedToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.MarriageStatus.Unmarried")));
        FilterByUnmarriedToggle.ValueChanged += FilterByUnmarriedToggle_ValueChanged;

        // House rank "filter by"
        TextRenderer rankOfHouseLabel = TextRenderer.CreateWithinContainer(TogglePanel);
        UIFactory.SetPositionInFixedParent(rankOfHouseLabel.ContainerObject, HouseRankLabelRect);
        rankOfHouseLabel.InitializeTextRenderer(
            gameManager: GameManager,
            textType: TextType.SecondaryHeader,
            alignment: TMPro.TextAlignmentOptions.BottomLeft,
            text: LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.RankOfHouse")),
            linkMode: TextLinkMode.Inactive,
            color: ColorLibrary.Header.ToColor());

        // Great house "filter by".
        FilterByGreatHouseToggle = ToggleController.Create(TogglePanel);
        FilterByGreatHouseToggle.IsChecked = false;
        FilterByGreatHouseToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByGreatHouseToggle.gameObject, GreatHouseToggleRect);
        FilterByGreatHouseToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.RankOfHouse.Great")));
        FilterByGreatHouseToggle.ValueChanged += FilterByGreatHouseToggle_ValueChanged;

        // Leading house "filter by".
        FilterByLeadingHouseToggle = ToggleController.Create(TogglePanel);
        FilterByLeadingHouseToggle.IsChecked = false;
        FilterByLeadingHouseToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByLeadingHouseToggle.gameObject, LeadingHouseToggleRect);
        FilterByLeadingHouseToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.RankOfHouse.Leading")));
        FilterByLeadingHouseToggle.ValueChanged += FilterByLeadingHouseToggle_ValueChanged;

        // Ruling house "filter by".
        FilterByRulingHouseToggle = ToggleController.Create(TogglePanel);
        FilterByRulingHouseToggle.IsChecked = false;
        FilterByRulingHouseToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByRulingHouseToggle.gameObject, RulingHouseToggleRect);
        FilterByRulingHouseToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.RankOfHouse.Ruling")));
        FilterByRulingHouseToggle.ValueChanged += FilterByRulingHouseToggle_ValueChanged;

        // Noble house "filter by".
        FilterByNobleHouseToggle = ToggleController.Create(TogglePanel);
        FilterByNobleHouseToggle.IsChecked = false;
        FilterByNobleHouseToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByNobleHouseToggle.gameObject, NobleHouseToggleRect);
        FilterByNobleHouseToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.RankOfHouse.Noble")));
        FilterByNobleHouseToggle.ValueChanged += FilterByNobleHouseToggle_ValueChanged;

        // House role "filter by"
        TextRenderer roleInHouseLabel = TextRenderer.CreateWithinContainer(TogglePanel);
        UIFactory.SetPositionInFixedParent(roleInHouseLabel.ContainerObject, HouseRoleLabelRect);
        roleInHouseLabel.InitializeTextRenderer(
            gameManager: GameManager,
            textType: TextType.SecondaryHeader,
            alignment: TMPro.TextAlignmentOptions.BottomLeft,
            text: LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.RoleInHouse")),
            linkMode: TextLinkMode.Inactive,
            color: ColorLibrary.Header.ToColor());

        // Head "filter by".
        FilterByHeadToggle = ToggleController.Create(TogglePanel);
        FilterByHeadToggle.IsChecked = false;
        FilterByHeadToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByHeadToggle.gameObject, HeadToggleRect);
        FilterByHeadToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.RoleInHouse.Head")));
        FilterByHeadToggle.ValueChanged += FilterByHeadToggle_ValueChanged;

        // Council "filter by".
        FilterByCouncilToggle = ToggleController.Create(TogglePanel);
        FilterByCouncilToggle.IsChecked = false;
        FilterByCouncilToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByCouncilToggle.gameObject, CouncilToggleRect);
        FilterByCouncilToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.RoleInHouse.Council")));
        FilterByCouncilToggle.ValueChanged += FilterByCouncilToggle_ValueChanged;

        // Member "filter by".
        FilterByMemberToggle = ToggleController.Create(TogglePanel);
        FilterByMemberToggle.IsChecked = false;
        FilterByMemberToggle.SetTextColor(UIFactory._TextNormalColor);
        UIFactory.SetPositionInFixedParent(FilterByMemberToggle.gameObject, MemberToggleRect);
        FilterByMemberToggle.SetText(LazyText.Get(Parameters.GetString("ContactsWindow.FilterBy.RoleInHouse.Member")));
        FilterByMemberToggle.ValueChanged += FilterByMemberToggle_ValueChanged;
    }

    /// <summary>
    /// Completes setup after Awake. It configures the window frame through the base class, names
    /// the object, and fills the list for the first time.
    /// </summary>
    public void InitializeContactsPanelController(GameManager gameManager)
    {
        InitializeTopLevelWindowController(
            gameManager,
            shadowType: WindowBackgroundController.ShadowType.Normal,
            sigilType: WindowBackgroundController.SigilType.Normal,
            showVignette: true,
            headerType: WindowController.HeaderType.Window,
            showContentsBorder: true);
        name = "Contacts Panel";

        // First fill of the list. RefreshList does nothing if GameManager is still null at this
        // point.
        RefreshList();
    }

    /// <summary>
    /// Rebuilds the list whenever the base window refreshes its contents. The current toggle state
    /// is reapplied to the latest visible characters.
    /// </summary>
    public override void UpdateContents()
    {
        base.UpdateContents();
        RefreshList();
    }

    /// <summary>
    /// The five order toggles behave like a radio group that cannot be emptied by unchecking.
    /// Turning the only checked one off puts it back on and skips the refresh. Any other change
    /// clears the other four and rebuilds the list. The next four handlers repeat this for their
    /// own toggle.
    /// </summary>
    private void OrderByRankToggle_ValueChanged(object sender, bool isOn)
    {
        // True only when this toggle was just turned off while none of the other four is checked,
        // which would leave the list with no ordering.
        if (isOn == false && OrderByContactToggle.IsChecked == false && OrderByAgeToggle.IsChecked == false
            && OrderByApprovalToPCToggle.IsChecked == false && OrderByApprovalFromPCToggle.IsChecked == false)
        {
            OrderByRankToggle.IsChecked = true;
        }
        else
        {
            // Clearing the others leaves this toggle as the ordering RefreshList applies. Its
            // if/else chain tests Rank first, so any other checked toggle would otherwise be
            // ignored.
            OrderByAgeToggle.IsChecked = false;
            OrderByContactToggle.IsChecked = false;
            OrderByApprovalToPCToggle.IsChecked = false;
            OrderByApprovalFromPCToggle.IsChecked = false;
            RefreshList();
        }
    }

    /// <summary>
    /// Same rule as the rank handler, for ordering by contact.
    /// </summary>
    private void OrderByContactToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn == false && OrderByRankToggle.IsChecked == false && OrderByAgeToggle.IsChecked == false
            && OrderByApprovalToPCToggle.IsChecked == false && OrderByApprovalFromPCToggle.IsChecked == false)
        {
            OrderByContactToggle.IsChecked = true;
        }
        else
        {
            OrderByRankToggle.IsChecked = false;
            OrderByAgeToggle.IsChecked = false;
            OrderByApprovalToPCToggle.IsChecked = false;
            OrderByApprovalFromPCToggle.IsChecked = false;
            RefreshList();
        }
    }

    /// <summary>
    /// Same rule as the rank handler, for ordering by age.
    /// </summary>
    private void OrderByAgeToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn == false && OrderByContactToggle.IsChecked == false && OrderByRankToggle.IsChecked == false
            && OrderByApprovalToPCToggle.IsChecked == false && OrderByApprovalFromPCToggle.IsChecked == false)
        {
            OrderByAgeToggle.IsChecked = true;
        }
        else
        {
            OrderByRankToggle.IsChecked = false;
            OrderByContactToggle.IsChecked = false;
            OrderByApprovalToPCToggle.IsChecked = false;
            OrderByApprovalFromPCToggle.IsChecked = false;
            RefreshList();
        }
    }

    /// <summary>
    /// Same rule as the rank handler, for ordering by the character's approval of the PC.
    /// </summary>
    private void OrderByApprovalToPCToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn == false && OrderByContactToggle.IsChecked == false && OrderByRankToggle.IsChecked == false
            && OrderByAgeToggle.IsChecked == false && OrderByApprovalFromPCToggle.IsChecked == false)
        {
            OrderByApprovalToPCToggle.IsChecked = true;
        }
        else
        {
            OrderByRankToggle.IsChecked = false;
            OrderByContactToggle.IsChecked = false;
            OrderByAgeToggle.IsChecked = false;
            OrderByApprovalFromPCToggle.IsChecked = false;
            RefreshList();
        }
    }

    /// <summary>
    /// Same rule as the rank handler, for ordering by the PC's approval of the character.
    /// </summary>
    private void OrderByApprovalFromPCToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn == false && OrderByContactToggle.IsChecked == false && OrderByRankToggle.IsChecked == false
            && OrderByAgeToggle.IsChecked == false && OrderByApprovalToPCToggle.IsChecked == false)
        {
            OrderByApprovalFromPCToggle.IsChecked = true;
        }
        else
        {
            OrderByRankToggle.IsChecked = false;
            OrderByContactToggle.IsChecked = false;
            OrderByAgeToggle.IsChecked = false;
            OrderByApprovalToPCToggle.IsChecked = false;
            RefreshList();
        }
    }

    /// <summary>
    /// Living and Dead are cleared against each other but may both be off, which keeps both living
    /// and dead characters. Turning Living on clears Dead. Every change, including turning Living
    /// off, rebuilds the list.
    /// </summary>
    private void FilterByLivingToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByDeadToggle.IsChecked)
        {
            FilterByDeadToggle.IsChecked = false;
        }
        RefreshList();
    }

    /// <summary>
    /// Mirror of the Living handler: turning Dead on clears Living.
    /// </summary>
    private void FilterByDeadToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByLivingToggle.IsChecked)
        {
            FilterByLivingToggle.IsChecked = false;
        }
        RefreshList();
    }

    /// <summary>
    /// When the toggle turns on and Adult reports checked, Child is cleared. The list is rebuilt in
    /// every case.
    /// </summary>
    private void FilterByAdultToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByAdultToggle.IsChecked)
        {
            FilterByChildToggle.IsChecked = false;
        }
        RefreshList();
    }

    /// <summary>
    /// Mirror of the Adult handler: when Child turns on and reports checked, Adult is cleared.
    /// </summary>
    private void FilterByChildToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByChildToggle.IsChecked)
        {
            FilterByAdultToggle.IsChecked = false;
        }
        RefreshList();
    }

    /// <summary>
    /// Male and Female are cleared against each other. With neither checked, no sex filter applies.
    /// </summary>
    private void FilterByMaleToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByFemaleToggle.IsChecked)
        {
            FilterByFemaleToggle.IsChecked = false;
        }
        RefreshList();
    }

    /// <summary>
    /// Mirror of the Male handler: turning Female on clears Male.
    /// </summary>
    private void FilterByFemaleToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByMaleToggle.IsChecked)
        {
            FilterByMaleToggle.IsChecked = false;
        }
        RefreshList();
    }

    /// <summary>
    /// Married and Unmarried are cleared against each other. With neither checked, marital status
    /// is not filtered.
    /// </summary>
    private void FilterByMarriedToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByUnmarriedToggle.IsChecked)
        {
            FilterByUnmarriedToggle.IsChecked = false;
        }
        RefreshList();
    }

    /// <summary>
    /// Mirror of the Married handler: turning Unmarried on clears Married.
    /// </summary>
    private void FilterByUnmarriedToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByMarriedToggle.IsChecked)
        {
            FilterByMarriedToggle.IsChecked = false;
        }
        RefreshList();
    }

    /// <summary>
    /// The four house-rank toggles keep at most one on. Turning Great on clears Leading, Ruling and
    /// Noble. Turning it off only rebuilds, which leaves no house-rank filter.
    /// </summary>
    private void FilterByGreatHouseToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByLeadingHouseToggle.IsChecked)
            {
                FilterByLeadingHouseToggle.IsChecked = false;
            }
            if (FilterByRulingHouseToggle.IsChecked)
            {
                FilterByRulingHouseToggle.IsChecked = false;
            }
            if (FilterByNobleHouseToggle.IsChecked)
            {
                FilterByNobleHouseToggle.IsChecked = false;
            }
        }

        RefreshList();
    }

    /// <summary>
    /// Turning Leading on clears the other three house-rank toggles.
    /// </summary>
    private void FilterByLeadingHouseToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByGreatHouseToggle.IsChecked)
            {
                FilterByGreatHouseToggle.IsChecked = false;
            }
            if (FilterByRulingHouseToggle.IsChecked)
            {
                FilterByRulingHouseToggle.IsChecked = false;
            }
            if (FilterByNobleHouseToggle.IsChecked)
            {
                FilterByNobleHouseToggle.IsChecked = false;
            }
        }

        RefreshList();
    }

    /// <summary>
    /// Turning Ruling on clears the other three house-rank toggles.
    /// </summary>
    private void FilterByRulingHouseToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByGreatHouseToggle.IsChecked)
            {
                FilterByGreatHouseToggle.IsChecked = false;
            }
            if (FilterByLeadingHouseToggle.IsChecked)
            {
                FilterByLeadingHouseToggle.IsChecked = false;
            }
            if (FilterByNobleHouseToggle.IsChecked)
            {
                FilterByNobleHouseToggle.IsChecked = false;
            }
        }

        RefreshList();
    }

    /// <summary>
    /// Turning Noble on clears the other three house-rank toggles.
    /// </summary>
    private void FilterByNobleHouseToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByGreatHouseToggle.IsChecked)
            {
                FilterByGreatHouseToggle.IsChecked = false;
            }
            if (FilterByLeadingHouseToggle.IsChecked)
            {
                FilterByLeadingHouseToggle.IsChecked = false;
            }
            if (FilterByRulingHouseToggle.IsChecked)
            {
                FilterByRulingHouseToggle.IsChecked = false;
            }
        }

        RefreshList();
    }

    /// <summary>
    /// Head, Council and Member follow the same pattern: turning one on clears the other two, and
    /// any change rebuilds the list.
    /// </summary>
    private void FilterByHeadToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByCouncilToggle.IsChecked)
            {
                FilterByCouncilToggle.IsChecked = false;
            }
            if (FilterByMemberToggle.IsChecked)
            {
                FilterByMemberToggle.IsChecked = false;
            }
        }

        RefreshList();
    }

    /// <summary>
    /// Turning Council on clears Head and Member.
    /// </summary>
    private void FilterByCouncilToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByHeadToggle.IsChecked)
            {
                FilterByHeadToggle.IsChecked = false;
            }
            if (FilterByMemberToggle.IsChecked)
            {
                FilterByMemberToggle.IsChecked = false;
            }
        }

        RefreshList();
    }

    /// <summary>
    /// Turning Member on clears Head and Council.
    /// </summary>
    private void FilterByMemberToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByHeadToggle.IsChecked)
            {
                FilterByHeadToggle.IsChecked = false;
            }
            if (FilterByCouncilToggle.IsChecked)
            {
                FilterByCouncilToggle.IsChecked = false;
            }
        }

        RefreshList();
    }

    /// <summary>
    /// Rebuilds ContactList from the current toggles. Each filter group adds at most one deferred
    /// LINQ Where, and at most one sort is added, and nothing is evaluated until ToList. In each
    /// group only the first checked toggle in the if/else chain applies. Example: Living and Male
    /// checked with Age ordering yields the living male visible characters, youngest first.
    /// </summary>
    private void RefreshList()
    {
        // Without a GameManager the method leaves ContactList and the list view untouched.
        if (GameManager != null)
        {
            // Source set is the galaxy view's visible characters. The filters below only remove
            // from it.
            IEnumerable<CharacterView> charactersIEnumerable = GameManager.Game.GalaxyView.VisibleCharacters;

            // Living/Dead.
            if (FilterByLivingToggle.IsChecked)
            {
                // Keeps only characters whose IsAlive is true. The Dead branch keeps the rest.
                charactersIEnumerable = charactersIEnumerable.Where(c => c.IsAlive);
            }
            else if (FilterByDeadToggle.IsChecked)
            {
                charactersIEnumerable = charactersIEnumerable.Where(c => c.IsAlive == false);
            }

            // Life stage.
            if (FilterByAdultToggle.IsChecked)
            {
                // Keeps adults. The Child branch keeps only characters whose IsAdult is false.
                charactersIEnumerable = charactersIEnumerable.Where(c => c.IsAdult);
            }
            else if (FilterByChildToggle.IsChecked)
            {
                charactersIEnumerable = charactersIEnumerable.Where(c => c.IsAdult == false);
            }

            // Biological sex.
            if (FilterByMaleToggle.IsChecked)
            {
                charactersIEnumerable = charactersIEnumerable.Where(c => c.Sex == BiologicalSex.Male);
            }
            else if (FilterByFemaleToggle.IsChecked)
            {
                charactersIEnumerable = charactersIEnumerable.Where(c => c.Sex == BiologicalSex.Female);
            }

            // Marital status.
            if (FilterByMarriedToggle.IsChecked)
            {
                charactersIEnumerable = charactersIEnumerable.Where(c => c.IsMarried);
            }
            else if (FilterByUnmarriedToggle.IsChecked)
            {
                charactersIEnumerable = charactersIEnumerable.Where(c => c.IsMarried == false);
            }

            // House rank.
            if (FilterByGreatHouseToggle.IsChecked)
            {
                // Each house tier excludes the property tested by the tier before it: Leading
                // drops archon houses, Ruling drops leading houses, and Noble keeps only houses
                // that are not ruling. Example: a house with IsRulingHouse true and IsLeadingHouse
                // and IsArchonHouse false passes only the Ruling filter.
                charactersIEnumerable = charactersIEnumerable.Where(c => c.House.IsArchonHouse);
            }
            else if (FilterByLeadingHouseToggle.IsChecked)
            {
                charactersIEnumerable = charactersIEnumerable.Where(c => c.House.IsLeadingHouse && c.House.IsArchonHouse == false);
            }
            else if (FilterByRulingHouseToggle.IsChecked)
            {
                charactersIEnumerable = charactersIEnumerable.Where(c => c.House.IsRulingHouse && c.House.IsLeadingHouse == false);
            }
            else if (FilterByNobleHouseToggle.IsChecked)
            {
                charactersIEnumerable = charactersIEnumerable.Where(c => c.House.IsRulingHouse == false);
            }

            // Role in house.
            if (FilterByHeadToggle.IsChecked)
            {
                // Head and Council test separate flags, so a character with both passes either
                // filter. Member keeps only characters who are neither.
                charactersIEnumerable = charactersIEnumerable.Where(c => c.IsHead);
            }
            else if (FilterByCouncilToggle.IsChecked)
            {
                charactersIEnumerable = charactersIEnumerable.Where(c => c.IsCouncilMember);
            }
            else if (FilterByMemberToggle.IsChecked)
            {
                charactersIEnumerable = charactersIEnumerable.Where(c => c.IsHead == false && c.IsCouncilMember == false);
            }

            // OrderBy Rank.
            if (OrderByRankToggle.IsChecked)
            {
                // Highest social rank first. LINQ's OrderBy and OrderByDescending are stable, so
                // tied characters keep their order from the visible-characters set.
                charactersIEnumerable = charactersIEnumerable.OrderByDescending(c => c.SocialRank);
            }
            // OrderBy contact.
            else if (OrderByContactToggle.IsChecked)
            {
                // Sorts on ContactFromPC.Value cast to int, highest first.
                charactersIEnumerable = charactersIEnumerable.OrderByDescending(c => (int)c.ContactFromPC.Value);
            }
            // OrderBy age.
            else if (OrderByAgeToggle.IsChecked)
            {
                // Ascending, so the youngest character comes first. The other four orderings put
                // the largest value first.
                charactersIEnumerable = charactersIEnumerable.OrderBy(c => c.AgeInYears);
            }
            // OrderBy approval to PC.
            else if (OrderByApprovalToPCToggle.IsChecked)
            {
                // Highest approval of the PC first.
                charactersIEnumerable = charactersIEnumerable.OrderByDescending(c => c.ApprovalToPC);
            }
            // OrderBy approval from PC.
            else if (OrderByApprovalFromPCToggle.IsChecked)
            {
                // Highest approval from the PC first.
                charactersIEnumerable = charactersIEnumerable.OrderByDescending(c => c.ApprovalFromPC);
            }

            // Refresh.
            ContactList = charactersIEnumerable.ToList();
            // ToList just above evaluates the query once, so ContactList stays fixed until the
            // next RefreshList. The list view is then told to reload from it.
            ContactsListView.ReloadData();
        }
    }

    /// <summary>
    /// Hands out a ContactRow from the shared pool for any cellType, matching the single "Default"
    /// kind that GetCellType reports.
    /// </summary>
    public ExtendedBehaviour CreateCell(string cellType)
    {
        return MainManager.GlobalObjectPool.Get<ContactRow>();
    }

    /// <summary>
    /// Hands the cell back to the same shared pool that CreateCell draws from.
    /// </summary>
    public void DestroyCell(ExtendedBehaviour cell)
    {
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    /// <summary>
    /// Reports the full row width and a height of 84 - 2 = 82.
    /// </summary>
    public Vector2 GetCellSize()
    {
        return new Vector2(CellSize.x, CellSize.y - VerticalSpacing);
    }

    /// <summary>
    /// Returns the same type for every index, so every row is the same interchangeable pooled
    /// ContactRow.
    /// </summary>
    public string GetCellType(int index)
    {
        return "Default";
    }

    /// <summary>
    /// Counts the current snapshot. This needs RefreshList to have run with a GameManager, because
    /// ContactList starts out null.
    /// </summary>
    public int GetNumItems()
    {
        return ContactList.Count;
    }

    /// <summary>
    /// Rebinds a row to the character at index. The cell must be a ContactRow from CreateCell, and
    /// index must lie within ContactList.
    /// </summary>
    public void UpdateCell(int index, ExtendedBehaviour cell)
    {
        (cell as ContactRow).InitializeContactRow(GameManager, ContactList[index]);
    }
}
