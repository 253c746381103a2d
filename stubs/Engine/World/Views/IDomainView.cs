// Stand-in for the engine's IDomainView: what a domain card shows of a house (flag and kind).
namespace Telmetra.StarDynasties.Engine.Views
{
    public interface IDomainView
    {
        HouseFlag Flag { get; }

        HouseType HouseType { get; }
    }
}
