/// <summary>
/// Marks a fragment of the update panel that can work out its own size before it is laid out (the
/// update box does so with CalculateDimensions). Nothing asks it through this interface yet, so
/// the interface itself declares no member.
/// </summary>
internal interface IUpdateBoxFragmentSizeCalculator
{
}
