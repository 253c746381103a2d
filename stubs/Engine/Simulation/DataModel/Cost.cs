// Stand-in for the engine's Cost: what something costs in credits.
namespace Telmetra.StarDynasties.Engine.DataModel
{
    public class Cost
    {
        public Cost(float money)
        {
            Money = money;
        }

        public float Money { get; }

        public override string ToString()
        {
            return Money.ToString("n0") + " credits";
        }
    }
}
