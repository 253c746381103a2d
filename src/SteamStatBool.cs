/*
 * Boolean Steam stat stored on Steam as an integer; it writes 1 or 0, and on reading, only 1
 * becomes true.
 */
using System;
using System.Text;
using Telmetra.StarDynasties.Engine.Steam;

internal class SteamStatBool : SteamStat
{
    public readonly SteamStatBoolKey Key;

    private bool _Value;

    public SteamStatBool(SteamStatBoolKey key, String name, IStatChangeListener listener, bool isGlobalStat = false) : base(name, listener, isGlobalStat)
    {
        Key = key;
    }

    public bool Value
    {
        get
        {
            return _Value;
        }
        set
        {
            // Only a real change flags the stat, so assigning the current value does not schedule
            // a store.
            if (_Value != value)
            {
                _Value = value;
                OnStatChanged();
            }
        }
    }

    protected override void GetStatSpecific()
    {
        Steamworks.SteamUserStats.GetStat(Name, out int data);
        _Value = data == 1 ? true : false;
    }

    protected override void SetStatSpecific()
    {
        Steamworks.SteamUserStats.SetStat(Name, _Value ? 1 : 0);
    }

    protected override void AppendGlobalStatSpecific(StringBuilder stringBuilder, DateTime currentDateTime)
    {
        const int MAX_DAYS = 60;
        long[] data = new long[MAX_DAYS];
        // The buffer size is given in bytes, 60 longs at 8 bytes each, which is 480; the return
        // value is the number of entries filled.
        int numDays = Steamworks.SteamUserStats.GetGlobalStatHistory(Name, data, MAX_DAYS * sizeof(long));
        // Entry 0 is labelled with currentDateTime and each later entry one day earlier, so day 2
        // is dated two days before it. Each row begins with a newline so that it follows the
        // header line.
        for(int day = 0; day < numDays; ++day)
        {
            stringBuilder.Append(Environment.NewLine).Append(Name).Append(",")
                .Append(currentDateTime.AddDays(-day).ToString("yyyy-MM-dd")).Append(",").Append(data[day]);
        }
    }
}
