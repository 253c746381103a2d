// Stand-in for the engine's update history: how important an update must be to count as major.
namespace Telmetra.StarDynasties.Engine.Evaluator
{
    public static class UpdateHistoryView
    {
        /// <summary>Updates from this importance up are major news (the scale runs 0 to 4).</summary>
        public const int MajorAtImportance = 2;
    }
}
