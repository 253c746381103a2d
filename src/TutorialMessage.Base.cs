using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

/// <summary>
/// Base class for tutorial messages. It has no GameObjects in itself.
/// </summary>
internal class TutorialMessage
{
    public enum ButtonActions { Next, None, Close, OK }
    public enum CornerAlignment { TopLeft, TopRight, BottomLeft, BottomRight, Centre }

    /// <summary>
    /// Text keys are derived from the message name, so a message named "X" looks up "X.Title" and
    /// "X.Body".
    /// </summary>
    private static readonly CachedStringOperation GetTitleKey = new CachedStringOperation(n => n + ".Title");
    private static readonly CachedStringOperation GetBodyKey = new CachedStringOperation(n => n + ".Body");

    private readonly string Name;
    protected readonly GameManager GameManager;

    /// <summary>
    /// New messages default to centre alignment and a Next button; subclasses override these
    /// through the protected setters.
    /// </summary>
    public TutorialMessage(GameManager gameManager, string name)
    {
        GameManager = gameManager;
        Name = name;
        Alignment = CornerAlignment.Centre;
        ButtonAction = ButtonActions.Next;
    }

    public TutorialEvent? EventTrigger { get; protected set; }
    public Type ChainedFromMessageType { get; protected set; }
    public CornerAlignment Alignment { get; protected set; }
    public Vector2 Position { get; protected set; }
    public ButtonActions ButtonAction { get; protected set; }
    public string OverrideCloseButtonText { get; protected set; }
    
    /// <summary>
    /// Only call this ONCE and then reference the result. Calling several times on the same LazyText gives undefined results.
    /// </summary>
    public LazyText AppendTitle(LazyText text)
    {
        // The dictionary is pooled, so it must not be kept past this block; subclasses fill it
        // only through PopulateTextDictionary.
        using (var dict = PooledDictionary<string, object>.Get())
        {
            PopulateTextDictionary(dict);
            GameManager.Game.AppendText(GetTitleKey.Map(Name), dict, text);
        }

        return text;
    }

    /// <summary>
    /// Only call this ONCE and then reference the result. Calling several times on the same LazyText gives undefined results.
    /// </summary>
    public LazyText AppendBody(LazyText text)
    {
        using (var dict = PooledDictionary<string, object>.Get())
        {
            PopulateTextDictionary(dict);
            GameManager.Game.AppendText(GetBodyKey.Map(Name), dict, text);
        }

        return text;
    }

    public virtual void OnShow()
    {
    }

    public virtual void OnClose()
    {
    }

    public virtual void OnTutorialEvent(TutorialEvent tutEvent)
    {
    }

    /// <summary>
    /// Returning true lets the window close as usual; only consulted when OverrideCloseButtonText
    /// is set.
    /// </summary>
    public virtual bool OnCloseButtonClick()
    {
        return true;
    }

    /// <summary>
    /// Hook for subclasses to add values that the title and body text can substitute.
    /// </summary>
    protected virtual void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
    }
}
