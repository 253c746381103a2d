/*
 * Integer Steam stat whose local value is copied to and from Steam unchanged. It uses the same
 * change tracking and per-day global history export as the boolean stat.
 */
using System;
using System.Text;
using Telmetra.StarDynasties.Engine.Steam;

internal class SteamStatInt : SteamStat
{
    public readonly SteamStatIntKey Key;

    private int _Value;

    public SteamStatInt(SteamStatIntKey key, String name, IStatChangeListener listener, bool isGlobalStat = false) : base(name, listener, isGlobalStat)
    {
        Key = key;
    }

    public int Value
    {
        get
        {
            return _Value;
        }
        set
        {
            // Assigning an equal value does nothing, so no store is scheduled and the listener is
            // not notified.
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
        _Value = data;
    }

    protected override void SetStatSpecific()
    {
        Steamworks.SteamUserStats.SetStat(Name, _Value);
    }

    protected override void AppendGlobalStatSpecific(StringBuilder stringBuilder, DateTime currentDateTime)
    {
        const int MAX_DAYS = 60;
        long[] data = new long[MAX_DAYS];
        // Asks for at most 60 days, sized in bytes as 60 times 8; only the returned count of
        // entries is written out.
        int numDays = Steamworks.SteamUserStats.GetGlobalStatHistory(Name, data, MAX_DAYS * sizeof(long));
        for (int day = 0; day < numDays; ++day)
        {
            // Writes rows as name,yyyy-MM-dd,value, with the date moving back one day per entry
            // from currentDateTime.
            stringBuilder.Append(Environment.NewLine).Append(Name).Append(",")
                .Append(currentDateTime.AddDays(-day).ToString("yyyy-MM-dd")).Append(",").Append(data[day]);
        }
    }
}
