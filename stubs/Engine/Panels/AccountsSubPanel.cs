// Stand-in for the engine's Accounts sub-panel of a house: its income, the systems it holds and a projection of its treasury.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI
{
    internal sealed class AccountsSubPanel : SubPanel
    {
        private const float BarHeight = 12f;
        /// <summary>An income of this many credits a turn fills the bar.</summary>
        private const float FullBarIncome = 50f;
        private const float RowHeight = 32f;
        private const int VisibleRows = 4;
        private const float SliderHeight = 24f;
        private const float RibbonHeight = 56f;

        private readonly BarLogic IncomeBar;
        private readonly ButtonLogic IncomeButton;
        private readonly ListLogic HoldingList;
        private readonly SliderLogic TurnsSlider;
        private readonly RibbonLogic TreasuryRibbon;
        private HouseView House;

        public AccountsSubPanel(ISubPanelController panel)
            : base(panel, GetHeight(), "Accounts", "balance", "SubPanel.Accounts.Tooltip")
        {
            float top = 0;
            IncomeBar = Add<BarLogic>(0, top, Width, BarHeight);
            IncomeBar.Bar.SetColors(ColorLibrary.BarPositive, ColorLibrary.NeutralValue, ColorLibrary.BarNegative);
            top += BarHeight + Spacing;

            IncomeButton = Add<ButtonLogic>(0, top, Width, ButtonHeight);
            IncomeButton.Clicked += () => Highlight(House, GetHoldings());
            top += ButtonHeight + Spacing;

            HoldingList = AddList<ButtonRow>(top, RowHeight, VisibleRows);
            top += VisibleRows * (RowHeight + 2f) + Spacing;

            TurnsSlider = Add<SliderLogic>(0, top, Width, SliderHeight);
            TurnsSlider.Slider.WholeNumbers = true;
            TurnsSlider.Slider.MinValue = 1;
            TurnsSlider.Slider.MaxValue = 10;
            TurnsSlider.Slider.Value = 1;
            TurnsSlider.ValueChanged += value => ShowProjection();
            top += SliderHeight + Spacing;

            TreasuryRibbon = Add<RibbonLogic>(0, top, Width, RibbonHeight);
            TreasuryRibbon.Ribbon.ConfigureRibbon(CharacterRibbonSection.Portrait, CharacterRibbonSection.Name);
        }

        private static float GetHeight()
        {
            return BarHeight + ButtonHeight + VisibleRows * (RowHeight + 2f) + SliderHeight + RibbonHeight + 4 * Spacing;
        }

        public override void SetEntity(EntityView entity)
        {
            base.SetEntity(entity);
            House = (HouseView)entity;

            float income = House.FinalIncomeThisTick;
            IncomeBar.Bar.Set(income / FullBarIncome);
            IncomeButton.Button.Set("Income this turn: " + income.ToString("+0.0;-0.0;0") + " credits. Show holdings");

            HoldingList.SetItems(GetHoldings().Select(s => new ButtonItem(
                s.GetName() + ": wealth " + s.BaseWealthGenerated.ToString("0.0") + ", taxed at " + (s.EffectiveTaxRate * 100f).ToString("0") + "%",
                () => Highlight(s, new[] { s }))));

            TreasuryRibbon.Ribbon.SetCharacter(House.CurrentHead, null, null);
            ShowProjection();
        }

        /// <summary>The systems ruled by members of the house.</summary>
        private IEnumerable<StarSystemView> GetHoldings()
        {
            return House.World.Systems.Where(s => s.CurrentRuler != null && s.CurrentRuler.House == House);
        }

        /// <summary>The head's treasury now and after the slider's number of turns at this turn's income.</summary>
        private void ShowProjection()
        {
            if (House == null)
            {
                return;
            }

            int turns = (int)TurnsSlider.Slider.Value;
            float wealth = House.CurrentHead == null ? 0f : House.CurrentHead.Wealth;
            float projected = wealth + turns * House.FinalIncomeThisTick;
            TreasuryRibbon.Ribbon.SetText(LazyText.Get("Treasury " + wealth.ToString("0") + " credits; in " + turns + (turns == 1 ? " turn" : " turns") + " about " + projected.ToString("0")));
        }
    }
}
