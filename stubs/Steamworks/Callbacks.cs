// Stand-in for Steamworks.NET's Callback<T>, CallResult<T> and the callback structs: results wait for SteamAPI.RunCallbacks.
namespace Steamworks
{
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private Callback()
        {
        }

        /// <summary>
        /// Every callback of type T that RunCallbacks posts goes to func until the session ends.
        /// </summary>
        public static Callback<T> Create(DispatchDelegate func)
        {
            SteamSession.Subscribe(typeof(T), payload => func((T)payload));
            return new Callback<T>();
        }
    }

    public sealed class CallResult<T> where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private readonly APIDispatchDelegate Func;
        private SteamAPICall_t Call;

        private CallResult(APIDispatchDelegate func)
        {
            Func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func)
        {
            return new CallResult<T>(func);
        }

        /// <summary>
        /// Binds the call's result to this object; a call bound earlier is dropped, as in Steamworks.NET.
        /// </summary>
        public void Set(SteamAPICall_t hAPICall)
        {
            SteamSession.Unbind(Call);
            Call = hAPICall;
            SteamSession.Bind(hAPICall, payload =>
            {
                Call = default;
                if (payload is T result)
                {
                    Func(result, false);
                }
            });
        }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct GlobalStatsReceived_t
    {
        public EResult m_eResult;
    }

    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
    }

    public struct RemoteStoragePublishedFileSubscribed_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public AppId_t m_nAppID;
    }

    public struct RemoteStoragePublishedFileUnsubscribed_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public AppId_t m_nAppID;
    }

    public struct DownloadItemResult_t
    {
        public AppId_t m_unAppID;
        public PublishedFileId_t m_nPublishedFileId;
    }
}
