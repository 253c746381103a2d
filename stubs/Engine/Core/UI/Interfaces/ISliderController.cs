// Stand-in for the engine's ISliderController: a slider, as the front end shows it for engine code.
using System;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface ISliderController : IControlController
    {
        bool WholeNumbers { get; set; }

        float MinValue { get; set; }

        float MaxValue { get; set; }

        float Value { get; set; }

        event EventHandler<SliderValueChangedEventArgs> ValueChanged;
    }
}
