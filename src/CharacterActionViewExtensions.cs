/*
 * Marks an action disabled when it is invalid or its cost cannot be paid.
 */
using Telmetra.StarDynasties.Engine.Actions;


static class CharacterActionViewExtensions
{
    public static bool IsDisabled(this CharacterActionView actionView)
    {
        return !actionView.IsValid || !actionView.CanPayCost;
    }
}
