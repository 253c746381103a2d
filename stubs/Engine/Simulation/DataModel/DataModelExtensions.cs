// Stand-in for the engine's DataModelExtensions: helpers on the engine's data values.
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.DataModel
{
    public static class DataModelExtensions
    {
        /// <summary>True when the character has the money the cost asks for.</summary>
        public static bool CanPay(this Cost cost, CharacterView payer)
        {
            return payer != null && payer.Wealth >= cost.Money;
        }
    }
}
