namespace GooglePlayGames.BasicApi.SavedGame
{
    // Callback to alert the caller when a conflict occurs. The resolver shoudl be
    // used to provide the reolvution when a conflict occurs.
    public interface IConflictResolver
    {
        // Method to invoke to choose the provided metadata.
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    /// <summary>
    /// originalData belongs to original and unmergedData belongs to unmerged. These are the two
    /// snapshots named by UseOriginal and UseUnmerged.
    /// </summary>
    public delegate void ConflictCallback(
            IConflictResolver resolver,
            ISavedGameMetadata original,
            byte[] originalData,
            ISavedGameMetadata unmerged,
            byte[] unmergedData);
}
