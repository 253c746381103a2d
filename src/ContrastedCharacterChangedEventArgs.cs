/*
 * Event arguments that carry the newly contrasted character and whether that choice overrides a
 * view's own contrast. Get obtains an instance through the base class's Get, giving it a factory
 * for new instances, and sets both values. OnRelease clears the character reference.
 */
using System;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Views;

internal class ContrastedCharacterChangedEventArgs : DisposablePooledObject
{
    ContrastedCharacterChangedEventArgs()
    {
    }
        
    static Func<ContrastedCharacterChangedEventArgs> it;
    
    public static ContrastedCharacterChangedEventArgs Get(CharacterView contrastedCharacter, bool overridesLocalContrast)
    {
        var args = Get(() => new ContrastedCharacterChangedEventArgs());
        args.ContrastedCharacter = contrastedCharacter;
        args.OverridesLocalContrast = overridesLocalContrast;
        return args;
    }

    protected override void OnRelease()
    {
        ContrastedCharacter = null;
    }
        
    public CharacterView ContrastedCharacter { get; private set; }
    public bool OverridesLocalContrast { get; private set; }
}
