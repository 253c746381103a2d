// Stand-in for the engine's UI manager of a game: the sub-panels the engine offers and its requests to the front end.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine
{
    /// <summary>
    /// What the engine asks of the front end's interface: highlight systems, show an update or
    /// its context; and the engine-side logic behind the front end's sub-panels and controls.
    /// </summary>
    public class UIManager
    {
        /// <summary>The engine's entity sub-panels, in tab order.</summary>
        public List<EntitySubPanelFactory> OrderedSubPanelFactoryList { get; } = new List<EntitySubPanelFactory>(SubPanelFactories.CreateList());

        public event Action<IList<StarSystemView>> HighlightSystemsRequested;

        public event Action ClearHighlightedSystemsRequested;

        public event Action<VisibleUpdate> ShowUpdateRequested;

        public event Action<VisibleUpdate, UIPoint, IControlController> ShowUpdateContextRequested;

        /// <summary>
        /// Makes the engine-side logic of the given type for a front-end control: its constructor
        /// takes the control when it has such a parameter.
        /// </summary>
        public IControlSubController GetSubController<T>(Type subControllerType, T controller)
        {
            if (subControllerType.GetConstructor(new[] { typeof(T) }) != null)
            {
                return (IControlSubController)Activator.CreateInstance(subControllerType, controller);
            }

            return (IControlSubController)Activator.CreateInstance(subControllerType);
        }

        internal void RequestHighlightSystems(IList<StarSystemView> systems)
        {
            HighlightSystemsRequested?.Invoke(systems);
        }

        internal void RequestClearHighlightedSystems()
        {
            ClearHighlightedSystemsRequested?.Invoke();
        }
    }
}
