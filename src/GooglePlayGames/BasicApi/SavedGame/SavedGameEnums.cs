namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Choices the user can make in response to a conflict being raised.
    /// </summary>
    public enum ConflictResolutionStrategy
    {
        /// <summary>
        /// Use the saved game with the longest playtime.
        /// </summary>
        UseLongestPlaytime,

        /// <summary>
        /// Use the original conflicting game snapshot.
        /// </summary>
        UseOriginal,

        /// <summary>
        /// Use the second of the two conflicting game snapshots.
        /// </summary>
        UseUnmerged,
    }

    /// <summary>
    /// Data source to use when loading data. If ReadCacheOrNetwork is specified
    /// a cached version will be returned if it exists otherwise it will do
    /// a network request. If ReadNetworkOnly is specified then the request
    /// will always go to the network.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Read the cache or network if no cached data was available.
        /// </summary>
        ReadCacheOrNetwork = 0,

        /// <summary>
        /// Read from the network only.
        /// </summary>
        ReadNetworkOnly = 1,
    }

    /// <summary>
    /// Success is the only positive value and every error is negative, so a check for a value above
    /// zero separates success from failure. The explicit numbers survive any reordering.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        /// <summary>
        /// The request was successfull.
        /// </summary>
        Success = 1,

        /// <summary>
        /// The request timed out.
        /// </summary>
        TimeoutError = -1,

        /// <summary>
        /// There was an internal error.
        /// </summary>
        InternalError = -2,

        /// <summary>
        /// There was an authentication error.
        /// </summary>
        AuthenticationError = -3,

        /// <summary>
        /// There was a bad request from the user of the API.
        /// </summary>
        BadInputError = -4,
    }

    /// <summary>
    /// Both non-error outcomes are positive, but UserClosedUI is not a selection. InternalError and
    /// TimeoutError swap values (-1 and -2) compared with SavedGameRequestStatus, so a cast between
    /// the two enums changes meaning.
    /// </summary>
    public enum SelectUIStatus
    {
        /// <summary>
        /// The saved game was selected.
        /// </summary>
        SavedGameSelected = 1,

        /// <summary>
        ///  The User closed the UI.
        /// </summary>
        UserClosedUI = 2,

        /// <summary>
        /// There was an internal error.
        /// </summary>
        InternalError = -1,

        /// <summary>
        /// The request timed out.
        /// </summary>
        TimeoutError = -2,

        /// <summary>
        /// There was an authentication error.
        /// </summary>
        AuthenticationError = -3,

        /// <summary>
        /// There was a bad request from the user of the API.
        /// </summary>
        BadInputError = -4,
    }
}
