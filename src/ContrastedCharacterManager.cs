/*
 * Decides which character fills the contrast slot and raises ContrastedCharacterChanged when that
 * character or its override flag changes. The choice goes first to a visible hovered character,
 * then to the quickbar's contrasted character, and last to the player character. Hover changes,
 * quickbar changes and galaxy updates all lead into UpdateContrastCharacter. Views pass their own
 * character and request through DetermineLocalContrast to merge them with this global choice.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.FrontEnd.Logging;
using log4net;

using System;

// Knows which character should be in the contrast slot.
internal class ContrastedCharacterManager : GalaxyUpdateLinkedBehaviour, IHoveredEntityChangedHandler
{
    private static readonly ILog Log = LogManager.GetLogger(typeof (ContrastedCharacterManager));
    
    public event DisposableEventHandler<ContrastedCharacterChangedEventArgs> ContrastedCharacterChanged;

    /// <summary>
    /// True while the slot holds the player character as the fallback. UpdateContents uses it to
    /// re-pick when the galaxy's PlayerCharacter changes.
    /// </summary>
    private bool IsContrastingPC = false;

    #region Logic
    
    public CharacterView ContrastCharacter { get; private set; }
    public bool OverridesLocalContrast { get; private set; }

    public void InitializeContrastedCharacterManager(GameManager gameManager)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager);
        // Starts with the player character and the override flag set. A later fallback to the
        // player sets the flag to false, so the first such update still raises the event even
        // though the character is the same.
        IsContrastingPC = true;
        OverridesLocalContrast = true;
        ContrastCharacter = GameManager.Game.GalaxyView.PlayerCharacter;
        GameManager.HoveredEntityManager.Subscribe(this);
        
        GameManager.Quickbar.ContrastedCharacterChanged += Quickbar_ContrastedCharacterChanged;
    }

    protected override void OnDestroy()
    {
        // GameManager is null if initialization never ran, and then there is no quickbar
        // subscription to remove.
        if (GameManager != null)
        {
            GameManager.Quickbar.ContrastedCharacterChanged -= Quickbar_ContrastedCharacterChanged;
        }

        base.OnDestroy();
    }

    public override void UpdateContents()
    {
        base.UpdateContents();
        
        // Only the fallback case is rechecked on each update. Hover and quickbar choices change
        // only through their own notifications.
        if (IsContrastingPC && ContrastCharacter != GameManager.Game.GalaxyView.PlayerCharacter)
        {
            UpdateContrastCharacter();
        }
    }

    public void HoveredEntityChanged(HoveredEntityChangedEventArgs args)
    {
        UpdateContrastCharacter();
    }

    private void Quickbar_ContrastedCharacterChanged(CharacterView character)
    {
        UpdateContrastCharacter();
    }

    /// <summary>
    /// When the view has no request, or the global choice overrides local contrast, the view gets
    /// the global character. It gets null instead when that character is the view's own, so no
    /// character is contrasted with itself. Otherwise the view's own request wins.
    /// </summary>
    public CharacterView DetermineLocalContrast(CharacterView localCharacter, CharacterView localContrastRequest)
    {
        if (localContrastRequest == null || OverridesLocalContrast)
        {
            if (localCharacter == ContrastCharacter)
            {
                return null;
            }

            return ContrastCharacter;
        }

        return localContrastRequest;
    }

    private void UpdateContrastCharacter()
    {
        if (GameManager == null || GameManager.Game == null)
        {
            LoggingHelper.ErrorPause(Log, "GameManager or GameManager.Game is NULL");
        }
        
        Log.Debug("GameManager.Game = " + GameManager.Game.ID);

        bool overridesLocalContrast;

        var hoveredCharacter = GameManager.HoveredEntityManager.HoveredEntity as CharacterView;
        
        // A hovered character that is not visible is ignored, so the choice falls through to the
        // quickbar or the player.
        if (hoveredCharacter != null && !hoveredCharacter.IsVisible)
        {
            hoveredCharacter = null;
        }
        
        if (hoveredCharacter != null)
        {
            IsContrastingPC = false;
            overridesLocalContrast = true;
        }
        else if (GameManager.Quickbar.ContrastedCharacter != null)
        {
            hoveredCharacter = GameManager.Quickbar.ContrastedCharacter;
            IsContrastingPC = false;
            overridesLocalContrast = false;
        }
        else
        {
            hoveredCharacter = GameManager.Game.GalaxyView.PlayerCharacter;
            IsContrastingPC = true;
            overridesLocalContrast = false;
        }

        // Subscribers hear only real changes: a different character or a flipped override flag.
        if (hoveredCharacter != ContrastCharacter || overridesLocalContrast != OverridesLocalContrast)
        {
            ContrastCharacter = hoveredCharacter;
            OverridesLocalContrast = overridesLocalContrast;
            OnContrastedCharacterChanged(ContrastCharacter, OverridesLocalContrast);
        }
        
        Log.Debug("Handled Update");
    }
    #endregion

    #region Events
    private void OnContrastedCharacterChanged(CharacterView contrastCharacter, bool overridesLocalContent)
    {
        if (ContrastedCharacterChanged != null)
        {
            // The using block releases the arguments once the handlers return, so handlers must
            // not keep them.
            using (var args = ContrastedCharacterChangedEventArgs.Get(ContrastCharacter, OverridesLocalContrast))
            {
                ContrastedCharacterChanged(this, args);
            }
        }
    }
    #endregion
}
