/*
 * A pooled panel with its own Canvas and GraphicRaycaster, 320 wide, whose height follows the
 * preferred size of a vertical layout. Initialization registers its canvas as blocking with map
 * camera movement, and OnDestroy unregisters it when the manager and the camera movement are still
 * present.
 */
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Param = Telmetra.StarDynasties.Engine.Parameters;
using Telmetra.StarDynasties.Engine.Views.Views;


/// <summary>
/// Panel for entities.
/// </summary>
internal class EntityPanel : PooledGalaxyUpdateLinkedBehaviour {
    #region Unity

    protected virtual void Awake() {
        name = "Entity Panel";

        // A RectTransform is added only when the object does not already have one.
        if(gameObject.GetComponent<RectTransform>() == null) {
            gameObject.AddComponent<RectTransform>();
        }
        gameObject.AddComponent<Canvas>();
        gameObject.AddComponent<GraphicRaycaster>();
        UIFactory.SetSize(gameObject, 320);

        if(Settings.UIType == Settings.UITypeSetting.Prototype)  {
            // Prototype UI draws the panel over a dark blurred background.
            gameObject.AddComponent<Image>().material = UIFactory._DarkBlur;
        }
        // Width is left as set, and the height grows or shrinks with the vertical layout's
        // preferred size.
        UIFactory.AddContentSizeFitter(gameObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
        gameObject.AddComponent<VerticalLayoutGroup>();
    }
    #endregion
    #region Methods

    public void InitializeEntityPanel(GameManager gameManager) {
        this.InitializePooledGalaxyUpdateLinkedBehaviour(gameManager);

        GameManager.MapCameraMovement.RegisterBlockingCanvas(GetComponent<Canvas>());

        name = "Entity Panel (Initialized)";
    }

    public override void OnDestroy() {
        // Checks the manager and camera movement first, since the panel may be destroyed without
        // them being there.
        if(GameManager != null && GameManager.MapCameraMovement != null) {
            GameManager.MapCameraMovement.UnregisterBlockingCanvas(GetComponent<Canvas>());
        }

        base.OnDestroy();
    }
    #endregion
}
