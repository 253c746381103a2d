/// <summary>
/// The kinds of row in the turn summary's update log.
/// </summary>
internal enum UpdateLogRowType
{
    Update,
    NoMatches,
}
