/*
 * Every chkIntervel seconds, shows token only while the scene's MissionManager reports a finished
 * mission; if no manager exists at start, the loop never runs.
 */
using UnityEngine;
using System.Collections;

public class FinishedMissionToken : MonoBehaviour 
{
	public GameObject token;
	public float chkIntervel = 1f;

	MissionManager mMgr;

	IEnumerator Start()
	{
		mMgr = FindObjectOfType<MissionManager>();
		
		if (mMgr != null)
		{
			while (true)
			{
				yield return new WaitForSeconds(chkIntervel);
				token.SetActive(mMgr.HasFinishedMission());
			}
		}
	}
}
