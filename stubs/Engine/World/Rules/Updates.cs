// Stand-in for the engine's update posting: how new updates reach the player's queue, the map or only the history.
using System.Linq;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.WorldRules
{
    internal static class Updates
    {
        /// <summary>Updates pop up from this importance on, after the player's modifiers.</summary>
        private const int PopupAtImportance = 2;

        public static UpdateData New(string name, int importance, StarSystemView location, string title, string summary, string description, params CharacterView[] related)
        {
            return new UpdateData
            {
                Name = name,
                Importance = importance,
                LocationID = location == null ? 0 : location.Data.ID,
                Title = title,
                Summary = summary,
                Description = description,
                RelatedCharacterIDs = related.Where(c => c != null).Select(c => c.Data.ID).Distinct().ToList(),
            };
        }

        /// <summary>Adds the update and shows it after those already waiting.</summary>
        public static VisibleUpdate Show(World world, UpdateData data)
        {
            VisibleUpdate update = world.Add(data);
            world.Data.PendingUpdateIDs.Add(update.Data.ID);
            return update;
        }

        /// <summary>Adds the update as the next one to show: the result of what the player just did.</summary>
        public static VisibleUpdate ShowNext(World world, UpdateData data, VisibleUpdate parent)
        {
            if (parent != null)
            {
                data.GraphID = parent.Data.GraphID;
                data.ParentID = parent.Data.ID;
            }
            VisibleUpdate update = world.Add(data);
            world.Data.PendingUpdateIDs.Insert(0, update.Data.ID);
            return update;
        }

        /// <summary>
        /// Adds news of the turn: it pops up when important enough for the player's settings,
        /// otherwise it waits as a notification on its system's map label.
        /// </summary>
        public static VisibleUpdate Post(World world, UpdateData data)
        {
            VisibleUpdate update = world.Add(data);
            if (PopupImportance(world, update) >= PopupAtImportance)
            {
                update.Data.Explanation = "Shown because it concerns you closely enough for your popup settings.";
                world.Data.PendingUpdateIDs.Add(update.Data.ID);
            }
            else if (update.Location != null && update.Importance >= UpdateHistoryView.MajorAtImportance - 1)
            {
                update.Location.Data.NotificationIDs.Add(update.Data.ID);
            }
            return update;
        }

        private static int PopupImportance(World world, VisibleUpdate update)
        {
            int importance = update.Importance + world.Data.OverallImportanceModifier;
            CharacterView pc = world.PlayerCharacter;
            var related = update.RelatedCharacterViewList;
            if (related.Any(c => c.House == pc.House))
            {
                importance += world.Data.HouseMembersImportanceModifier;
            }
            if (related.Any(c => c == pc || pc.Spouses.Contains(c) || c.Data.ParentIDs.Contains(pc.Data.ID) || pc.Data.ParentIDs.Contains(c.Data.ID)))
            {
                importance += world.Data.KinImportanceModifier;
            }
            return importance;
        }
    }
}
