// Stand-in for the engine's logic behind single front-end controls (button, bar, slider, character card, ribbon, entity card): each keeps its control for the sub-panel that drives it.
using System;
using Telmetra.StarDynasties.Engine.UI.Interfaces;

namespace Telmetra.StarDynasties.Engine.UI
{
    /// <summary>
    /// Game.UIManager makes one of these per control with the control as the constructor's
    /// argument; the sub-panel then sets the control through it.
    /// </summary>
    internal sealed class ButtonLogic : IButtonSubController
    {
        public ButtonLogic(IButtonController button)
        {
            Button = button;
            Button.Clicked += (sender, pointer) => Clicked?.Invoke();
        }

        public IButtonController Button { get; }

        public event Action Clicked;
    }

    internal sealed class BarLogic : IHorizontalBarSubController
    {
        public BarLogic(IHorizontalBarController bar)
        {
            Bar = bar;
        }

        public IHorizontalBarController Bar { get; }
    }

    internal sealed class SliderLogic : ISliderSubController
    {
        public SliderLogic(ISliderController slider)
        {
            Slider = slider;
            Slider.ValueChanged += (sender, e) => ValueChanged?.Invoke(e.Value);
        }

        public ISliderController Slider { get; }

        public event Action<float> ValueChanged;
    }

    internal sealed class CharacterCardLogic : ICharacterCardSubController
    {
        public CharacterCardLogic(ICharacterCardController card)
        {
            Card = card;
        }

        public ICharacterCardController Card { get; }
    }

    internal sealed class RibbonLogic : ICharacterRibbonSubController
    {
        public RibbonLogic(ICharacterRibbonController ribbon)
        {
            Ribbon = ribbon;
        }

        public ICharacterRibbonController Ribbon { get; }
    }

    internal sealed class EntityCardLogic : IEntityCardSubController
    {
        public EntityCardLogic(IEntityCardController card)
        {
            Card = card;
        }

        public IEntityCardController Card { get; }
    }
}
