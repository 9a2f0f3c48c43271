namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>Status code for initialization.</summary>
    public enum InitializationStatus
    {
        /// <summary>Everything is new and shiny</summary>
        Success,

        /// <summary>
        /// Update the gms package. This will be triggerred by the InitializeConnectionService
        /// when an update that provides a more recent version of the connection service api is available.
        /// </summary>
        VersionUpdateRequired,

        /// <summary>Fatal error while initializing.</summary>
        InternalError,
    }
}
