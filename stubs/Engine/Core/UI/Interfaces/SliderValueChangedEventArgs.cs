// Stand-in for the engine's SliderValueChangedEventArgs: a slider's new value.
using System;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public class SliderValueChangedEventArgs : EventArgs
    {
        public SliderValueChangedEventArgs(float value)
        {
            Value = value;
        }

        public float Value { get; }
    }
}
