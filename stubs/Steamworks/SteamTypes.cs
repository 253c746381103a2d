// Stand-in for the Steamworks.NET id types and enums (CSteamID, AppId_t, PublishedFileId_t, SteamAPICall_t, UGCUpdateHandle_t, E*).
namespace Steamworks
{
    /// <summary>
    /// Unlike Steamworks.NET, this stub has no == or ToString override for CSteamID, so ToString
    /// gives the type name rather than the id.
    /// </summary>
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static bool operator ==(AppId_t x, AppId_t y)
        {
            return x.m_AppId == y.m_AppId;
        }

        public static bool operator !=(AppId_t x, AppId_t y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other is AppId_t id && this == id;
        }

        public override int GetHashCode()
        {
            return m_AppId.GetHashCode();
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }

    public struct PublishedFileId_t
    {
        public ulong m_PublishedFileId;

        public PublishedFileId_t(ulong value)
        {
            m_PublishedFileId = value;
        }

        public override string ToString()
        {
            return m_PublishedFileId.ToString();
        }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }
    }

    public struct UGCUpdateHandle_t
    {
        public ulong m_UGCUpdateHandle;

        public UGCUpdateHandle_t(ulong value)
        {
            m_UGCUpdateHandle = value;
        }
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, System.Text.StringBuilder pchDebugText);

    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam = 8,
        k_EResultFileNotFound = 9,
    }

    [System.Flags]
    public enum EItemState
    {
        k_EItemStateSubscribed = 1,
        k_EItemStateInstalled = 4,
        k_EItemStateNeedsUpdate = 8,
        k_EItemStateDownloading = 16,
        k_EItemStateDownloadPending = 32,
    }

    public enum EWorkshopFileType
    {
        k_EWorkshopFileTypeCommunity = 0,
    }

    public enum EActivateGameOverlayToWebPageMode
    {
        k_EActivateGameOverlayToWebPageMode_Default = 0,
    }
}
