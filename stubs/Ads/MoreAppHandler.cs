// Stand-in for the ads / cross-promotion SDK wrapper (MoreAppHandler): the "more apps" wall and
// interstitials; there is nothing to fetch, so the cache is ready at once, and nothing is shown.
using UnityEngine;

public class MoreAppHandler : MonoBehaviour
{
	public static bool cacheOK;

	void Awake()
	{
		cacheOK = true;
	}

	public void ShowMoreApps()
	{
		Debug.Log("[ads] more apps: nothing shown");
	}

	public void ShowInterstitial()
	{
		Debug.Log("[ads] interstitial: nothing shown");
	}
}
