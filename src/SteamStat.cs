/*
 * Base for a Steam stat that keeps a local value and a modified flag. Subclasses call
 * OnStatChanged on local edits, which flags the stat and notifies the listener. SetStat pushes the
 * value to Steam and clears the flag. GetStat reloads from Steam only when overwrite is true or no
 * change is pending, so unsent local edits survive an ordinary reload.
 */
using System;
using System.Text;

internal abstract class SteamStat
{
    protected readonly String Name;
    protected readonly IStatChangeListener Listener;
    protected readonly bool IsGlobalStat;

    private bool IsModified;

    public SteamStat(String name, IStatChangeListener listener, bool isGlobalStat)
    {
        Name = name;
        Listener = listener;
        IsGlobalStat = isGlobalStat;
    }

    public void GetStat(bool overwrite)
    {
        if(overwrite || !IsModified)
        {
            IsModified = false;
            GetStatSpecific();
        }
    }

    public void SetStat()
    {
        IsModified = false;
        SetStatSpecific();
    }

    public void AppendGlobalStat(StringBuilder stringBuilder, DateTime currentDateTime)
    {
        if (IsGlobalStat)
        {
            AppendGlobalStatSpecific(stringBuilder, currentDateTime);
        }
    }

    protected void OnStatChanged()
    {
        IsModified = true;
        Listener.OnStatChanged();
    }

    protected abstract void SetStatSpecific();

    protected abstract void GetStatSpecific();

    protected abstract void AppendGlobalStatSpecific(StringBuilder stringBuilder, DateTime currentDateTime);
}
