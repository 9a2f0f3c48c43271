namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>Callback for dealing with matches.</summary>
    /// <param name="match">Match being received.</param>
    /// <param name="shouldAutoLaunch">If set to <c>true</c> should automatically launch match.</param>
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
