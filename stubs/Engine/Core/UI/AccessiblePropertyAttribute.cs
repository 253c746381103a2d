// Stand-in for the engine's AccessibleProperty attribute: marks a property meant to be reached by name (tools, scripts).
using System;

namespace Telmetra.StarDynasties.Engine.UI
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AccessiblePropertyAttribute : Attribute
    {
    }
}
