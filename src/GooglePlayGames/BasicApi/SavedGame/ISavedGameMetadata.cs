using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    // Class to expose Saved Game Metadata information to the caller. An instance of
    // this should not be created by the user of the plugin.
    public interface ISavedGameMetadata
    {
        /// <summary>
        /// Gets a value indicating whether this instance is open.
        /// </summary>
        /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
        bool IsOpen { get; }

        /// <summary>
        /// Gets the filename of the saved game. This is guaranteed to be unique and is
        /// how the game should identify a game (instead of description which is provided
        /// by the user of the app.
        /// </summary>
        /// <value>The filename.</value>
        string Filename { get; }

        /// <summary>
        /// Gets the description of the saved game. Can be provided by the user of the app
        /// and is not guaranteed to be unique.
        /// </summary>
        /// <value>The description.</value>
        string Description { get; }

        /// <summary>
        /// Gets the cover image UR.
        /// </summary>
        /// <value>The cover image UR.</value>
        string CoverImageURL { get; }

        /// <summary>
        /// Gets the total amount of time played on this saved game.
        /// </summary>
        /// <value>The total time played.</value>
        TimeSpan TotalTimePlayed { get; }

        /// <summary>
        /// Gets the last time the saved game was modified.
        /// </summary>
        /// <value>The last modified timestamp.</value>
        DateTime LastModifiedTimestamp { get; }
    }
}
