/*
 * Pools ExternalSubPanelController objects, keyed by a pair made of a subpanel factory and a size.
 * A new controller is built with that factory and size and with the pool's game manager. Every
 * handed-out object, new or reused, is activated and reset. Released objects are deactivated and
 * moved under the pool's own game object.
 */
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using System;
using UnityEngine;

using KeyPair = ValueTuple<Telmetra.StarDynasties.Engine.UI.EntitySubPanelFactory, Telmetra.StarDynasties.Engine.UI.UISize>;

internal class EntitySubPanelByFactoryPool : ObjectPool<ValueTuple<EntitySubPanelFactory, UISize>, ExternalSubPanelController>
{
    /// <summary>
    /// The gamemanager to use for all that controllers that we create.
    /// </summary>
    private GameManager GameManager;

    public EntitySubPanelByFactoryPool() : base() { }

    public void InitializeEntitySubPanelByFactoryPool(GameManager gameManager)
    {
        // This must be called before the first object is requested, because both creation and
        // reset read this field.
        GameManager = gameManager;
    }

    protected override ExternalSubPanelController CreateObject(KeyPair key)
    {
        // The controller is created without a parent, and the caller positions it.
        ExternalSubPanelController controller = UIFactory.CreateWithComponent<ExternalSubPanelController>(null);
        controller.InitializeExternalSubPanelController(GameManager, key.Item1, key.Item2);
        return controller;
    }

    protected override void ObjectCreatedOrReused(ExternalSubPanelController obj)
    {
        obj.gameObject.SetActive(true);
        // Reset runs on every hand-out, so a reused panel does not keep state from its last use.
        obj.Reset(GameManager);
    }

    protected override void ObjectReleased(ExternalSubPanelController obj)
    {
        obj.gameObject.SetActive(false);
        // Parking released panels under the pool keeps them in the hierarchy, inactive, until they
        // are reused.
        obj.gameObject.SetParent(gameObject);
    }
}
