// Stand-in for the engine's AccessibleMethod attribute: marks a method meant to be reached by name (tools, scripts).
using System;

namespace Telmetra.StarDynasties.Engine.UI
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class AccessibleMethodAttribute : Attribute
    {
    }
}
