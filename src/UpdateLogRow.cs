/*
 * Holds one turn summary list row: its kind and the update it shows.
 */
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Views;

internal class UpdateLogRow
{
   public UpdateLogRowType RowType;
   public VisibleUpdate Update;
   public FactionView Faction;
   public bool ConnectsUp;
   public bool ConnectsDown;
}
