/*
 * Holds an icon texture and an info string for one award entry; Release drops the texture and
 * empties the text.
 */
using UnityEngine;

public class AwardPartInfo {
	public AwardPartInfo(Texture texIcon, string info)
	{
		this.texIcon = texIcon;
		this.info = info;
	}

	public string info{get;private set;}
	public Texture texIcon{ get; private set; }

	public void Release()
	{
		this.texIcon = null;
		this.info = string.Empty;
	}
}
