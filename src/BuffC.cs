/*
 * Groups a buff's SkillData with its token and effect objects, so that Delete destroys all three
 * and skips any that are null.
 */
using UnityEngine;

public class BuffC
{
	public SkillData buff;
	public GameObject token;
	public GameObject fx;
	
	public BuffC(SkillData b, GameObject t, GameObject f)
	{
		buff = b;
		token = t;
		fx = f;
	}
	
	public void Delete()
	{
		if(buff != null)
		{
			// This destroys the whole GameObject that carries the SkillData, not just the
			// component.
			GameObject.Destroy(buff.gameObject);
		}
		
		if(token != null)
		{
			GameObject.Destroy(token);
		}
		
		if(fx != null)
		{
			GameObject.Destroy(fx);
		}
	}
}
