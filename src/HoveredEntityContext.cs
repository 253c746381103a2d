/// <summary>
/// Where the pointer found the entity it hovers.
/// </summary>
internal enum HoveredEntityContext
{
    Text,
    Portrait,
}
