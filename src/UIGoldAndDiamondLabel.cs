using UnityEngine;

/// <summary>
/// The gold and diamond balance shown over the shops. Show(true, onGold, onDiamond) wires the "+"
/// buttons to jump to the other shop; a null callback hides its button (the shop already open).
/// While shown the labels follow the balance every frame.
/// </summary>
public class UIGoldAndDiamondLabel : MonoSingleton<UIGoldAndDiamondLabel>
{
	public GameObject rootGo;
	public UILabel labGold;
	public UILabel labDiamond;
	public GameObject btnGold;
	public GameObject btnDiamond;

	void Awake()
	{
		rootGo.SetActive(false);
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void Show(bool show, UIEventListener.VoidDelegate onGold = null, UIEventListener.VoidDelegate onDiamond = null)
	{
		rootGo.SetActive(show);
		btnGold.SetActive(onGold != null);
		btnDiamond.SetActive(onDiamond != null);
		UIEventListener.Get(btnGold).onClick = onGold;
		UIEventListener.Get(btnDiamond).onClick = onDiamond;
		Update();
	}

	void Update()
	{
		if (rootGo.activeSelf && UserManager.Instance != null)
		{
			labGold.text = UserManager.Instance.profile.glod.ToString();
			labDiamond.text = UserManager.Instance.profile.diamond.ToString();
		}
	}
}
