using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

/// <summary>
/// Holds the entity panels on the main UI canvas: the left one shows the focused entity, the right
/// one the contrasted character. One panel of each kind is kept per side and shown again for the
/// next entity of that kind. Also holds the pool of the engine's sub-panels.
/// </summary>
internal class PanelManager : ExtendedBehaviour
{
    private readonly Dictionary<Type, FixedEntityPanel> LeftPanels = new Dictionary<Type, FixedEntityPanel>();
    private readonly Dictionary<Type, FixedEntityPanel> RightPanels = new Dictionary<Type, FixedEntityPanel>();

    private GameManager GameManager;

    /// <summary>The panel showing the focused entity, null when nothing is focused.</summary>
    public ExtendedBehaviour LeftPanelController { get; private set; }

    /// <summary>The panel showing the contrasted character, null when there is none.</summary>
    public ExtendedBehaviour RightPanelController { get; private set; }

    public EntitySubPanelByFactoryPool SubPanelByFactoryPool { get; private set; }

    private void Awake()
    {
        name = "Panel Manager";
        UIFactory.SetCustomStretch(gameObject);

        SubPanelByFactoryPool = UIFactory.CreateWithComponent<EntitySubPanelByFactoryPool>("Sub Panel Pool", gameObject);
    }

    public void InitializePanelManager(GameManager gameManager)
    {
        GameManager = gameManager;
        SubPanelByFactoryPool.InitializeEntitySubPanelByFactoryPool(gameManager);
    }

    public void ShowLeft(EntityView entity)
    {
        LeftPanelController = Show(LeftPanels, LeftPanelController as FixedEntityPanel, entity, true);
    }

    public void HideLeft()
    {
        Hide(LeftPanelController as FixedEntityPanel);
        LeftPanelController = null;
    }

    public void ShowRight(EntityView entity)
    {
        RightPanelController = Show(RightPanels, RightPanelController as FixedEntityPanel, entity, false);
    }

    public void HideRight()
    {
        Hide(RightPanelController as FixedEntityPanel);
        RightPanelController = null;
    }

    /// <summary>
    /// Gives a sub-panel back to the pool it came from: the global pool, or the engine sub-panels'
    /// pool; anything else is destroyed.
    /// </summary>
    public void ReleaseOrDestroy(ExtendedBehaviour behaviour)
    {
        if (behaviour == null)
        {
            return;
        }

        if (MainManager.GlobalObjectPool.IsUsedPooledObject(behaviour))
        {
            MainManager.GlobalObjectPool.Release((PooledBehaviour)behaviour);
        }
        else if (behaviour is ExternalSubPanelController subPanel)
        {
            // Only the factory pool makes plain ExternalSubPanelControllers; the front-end tabs
            // deriving from it come from the global pool.
            SubPanelByFactoryPool.Release(subPanel);
        }
        else
        {
            Destroy(behaviour.gameObject);
        }
    }

    private FixedEntityPanel Show(Dictionary<Type, FixedEntityPanel> panels, FixedEntityPanel current, EntityView entity, bool isLeft)
    {
        FixedEntityPanel panel;
        if (entity is CharacterView)
        {
            panel = GetPanel<RevisedCharacterPanelController>(panels, isLeft);
        }
        else if (entity is StarSystemView)
        {
            panel = GetPanel<RevisedStarSystemPanelController>(panels, isLeft);
        }
        else
        {
            panel = GetPanel<DomainPanelController>(panels, isLeft);
        }

        if (current != null && current != panel)
        {
            current.Hide();
        }

        panel.Show(entity);
        return panel;
    }

    private static void Hide(FixedEntityPanel panel)
    {
        if (panel != null)
        {
            panel.Hide();
        }
    }

    private T GetPanel<T>(Dictionary<Type, FixedEntityPanel> panels, bool isLeft) where T : FixedEntityPanel
    {
        FixedEntityPanel panel;
        if (!panels.TryGetValue(typeof(T), out panel))
        {
            panel = UIFactory.CreateWithComponent<T>(gameObject);
            panel.InitializeFixedEntityPanel(GameManager, isLeft);
            panels[typeof(T)] = panel;
        }

        return (T)panel;
    }
}
