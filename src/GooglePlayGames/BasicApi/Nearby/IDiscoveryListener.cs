namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// An interface for handling discovery events in nearby.
    /// </summary>
    public interface IDiscoveryListener
    {
        void OnEndpointFound(EndpointDetails discoveredEndpoint);

        /// <summary>
        /// Loss is reported by endpoint id only, while discovery passes full details.
        /// </summary>
        void OnEndpointLost(string lostEndpointId);
    }
}
