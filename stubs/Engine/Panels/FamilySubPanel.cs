// Stand-in for the engine's Family sub-panel of a character: spouses, children and parents, and where they are.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI
{
    internal sealed class FamilySubPanel : SubPanel
    {
        private const float RowHeight = 48f;
        private const int VisibleRows = 5;
        private const float ListHeight = VisibleRows * (RowHeight + 2f);

        private readonly ListLogic List;
        private readonly ButtonLogic MapButton;
        private CharacterView Character;

        public FamilySubPanel(ISubPanelController panel)
            : base(panel, ListHeight + Spacing + ButtonHeight, "Family", "people", "SubPanel.Family.Tooltip")
        {
            List = AddList<RibbonRow>(0, RowHeight, VisibleRows);
            MapButton = Add<ButtonLogic>(0, ListHeight + Spacing, Width, ButtonHeight);
            MapButton.Button.Set("Show where they are");
            MapButton.Clicked += () => Highlight(Character, GetFamily().Where(c => c.IsAlive).Select(c => c.Location));
        }

        public override void SetEntity(EntityView entity)
        {
            base.SetEntity(entity);
            Character = (CharacterView)entity;

            List<CharacterView> family = GetFamily().ToList();
            List.SetItems(family.Select(c => new RibbonItem(c, LazyText.Get(Describe(c)))));
            MapButton.Button.ShowEnabled(family.Any(c => c.IsAlive));
        }

        private IEnumerable<CharacterView> GetFamily()
        {
            return Character.Spouses.Concat(Character.Children).Concat(Character.Parents);
        }

        private string Describe(CharacterView relative)
        {
            string relation;
            if (Character.Spouses.Contains(relative))
            {
                relation = relative.Sex == BiologicalSex.Female ? "Wife" : "Husband";
            }
            else if (Character.Children.Contains(relative))
            {
                relation = relative.Sex == BiologicalSex.Female ? "Daughter" : "Son";
            }
            else
            {
                relation = relative.Sex == BiologicalSex.Female ? "Mother" : "Father";
            }

            return relative.IsAlive ? relation + ", aged " + relative.AgeInYears : relation + ", deceased";
        }
    }
}
