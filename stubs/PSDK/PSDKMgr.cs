// Stand-in for the publishing SDK's PSDKMgr: the SDK's own handling of the Android back key.
namespace TabTale.Plugins.PSDK
{
    /// <summary>The SDK manager; only the back key is asked of it.</summary>
    public class PSDKMgr
    {
        private static readonly PSDKMgr instance = new PSDKMgr();

        /// <summary>The one manager.</summary>
        public static PSDKMgr Instance
        {
            get { return instance; }
        }

        /// <summary>False: no SDK popup takes the back key, so the game handles it.</summary>
        public bool OnBackPressed()
        {
            return false;
        }
    }
}
