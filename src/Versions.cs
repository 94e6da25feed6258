/// <summary>
/// The edition this source builds. It is the free edition: DownloadMenu sends the player to the
/// paid edition's store page and MoreAppHandler shows ads, while the one-time gift belongs to the
/// paid edition. A constant, so nothing at run time can switch editions.
/// </summary>
public static class Versions
{
	public const bool isFree = true;
}
