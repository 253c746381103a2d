/// <summary>
/// The portrait art set, created with the ResourceManager. Nothing reads it yet, so it holds
/// nothing.
/// </summary>
internal class PortraitAssetLibrary
{
}
