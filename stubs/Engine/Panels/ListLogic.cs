// Stand-in for the engine's logic behind a front-end list and its rows: the list holds the items, each row shows one in a control of its own.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI
{
    internal sealed class ListLogic : IListSubController
    {
        private readonly List<object> Items = new List<object>();

        public ListLogic(IListController list)
        {
            List = list;
        }

        public IListController List { get; }

        /// <summary>The RowLogic the rows are made of.</summary>
        public Type RowType { get; set; }

        public UISize CellSize { get; set; }

        public int NumItems => Items.Count;

        public Type GetCellType(int index)
        {
            return RowType;
        }

        public void UpdateCell(int index, IListItemSubController cell)
        {
            ((RowLogic)cell).Show(Items[index], CellSize);
        }

        public void SetItems<T>(IEnumerable<T> items)
        {
            Items.Clear();
            foreach (T item in items)
            {
                Items.Add(item);
            }
            List.ReloadData();
        }
    }

    /// <summary>
    /// A row is made before the front end has set it up, so it adds its control on its first Show.
    /// </summary>
    internal abstract class RowLogic : IListItemSubController
    {
        protected RowLogic(IControlContainer row)
        {
            Row = row;
        }

        protected IControlContainer Row { get; }

        public abstract void Show(object item, UISize size);
    }

    /// <summary>A character with a line about them.</summary>
    internal sealed class RibbonItem
    {
        public RibbonItem(CharacterView character, LazyText text)
        {
            Character = character;
            Text = text;
        }

        public CharacterView Character { get; }

        public LazyText Text { get; }
    }

    internal sealed class RibbonRow : RowLogic
    {
        private ICharacterRibbonController Ribbon;

        public RibbonRow(IControlContainer row) : base(row)
        {
        }

        public override void Show(object item, UISize size)
        {
            if (Ribbon == null)
            {
                Ribbon = ((RibbonLogic)Row.AddControl(typeof(RibbonLogic), new UIRect(0, 0, size.Width, size.Height))).Ribbon;
                Ribbon.ConfigureRibbon(CharacterRibbonSection.Portrait, CharacterRibbonSection.Name);
            }

            RibbonItem ribbonItem = (RibbonItem)item;
            Ribbon.SetCharacter(ribbonItem.Character, null, null);
            Ribbon.SetText(ribbonItem.Text);
        }
    }

    /// <summary>A labelled button and what it does.</summary>
    internal sealed class ButtonItem
    {
        public ButtonItem(string label, Action clicked)
        {
            Label = label;
            Clicked = clicked;
        }

        public string Label { get; }

        public Action Clicked { get; }
    }

    internal sealed class ButtonRow : RowLogic
    {
        private ButtonLogic Button;
        private ButtonItem Item;

        public ButtonRow(IControlContainer row) : base(row)
        {
        }

        public override void Show(object item, UISize size)
        {
            if (Button == null)
            {
                Button = (ButtonLogic)Row.AddControl(typeof(ButtonLogic), new UIRect(0, 0, size.Width, size.Height));
                Button.Clicked += () => Item?.Clicked?.Invoke();
            }

            Item = (ButtonItem)item;
            Button.Button.Set(Item.Label);
            Button.Button.ShowEnabled(Item.Clicked != null);
        }
    }

    /// <summary>An entity's card at the row's left, as wide as the card's shape wants.</summary>
    internal sealed class EntityCardRow : RowLogic
    {
        private const float CardAspectRatio = 144f / 128f;

        private IEntityCardController Card;

        public EntityCardRow(IControlContainer row) : base(row)
        {
        }

        public override void Show(object item, UISize size)
        {
            if (Card == null)
            {
                Card = ((EntityCardLogic)Row.AddControl(typeof(EntityCardLogic), new UIRect(0, 0, size.Height * CardAspectRatio, size.Height))).Card;
            }

            Card.Set((EntityView)item, null, null);
        }
    }
}
