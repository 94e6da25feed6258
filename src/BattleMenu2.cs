/*
 * Awake takes GameController2 and BattleController2 from the same GameObject and wires the skip
 * button to BattleController2.SkipBattle. UpdatePanel fills the left column from a RoleProfile and
 * the right column from GameController2.data.
 */
using UnityEngine;

public class BattleMenu2 : MonoBehaviour
{
	public GameObject rootGo;
	public UILabel labHpL;
	public UILabel labAtkL;
	public UILabel labDefL;

	public UILabel labHpR;
	public UILabel labAtkR;
	public UILabel labDefR;

    public GameObject btnSkip;

	private GameController2 gameController2;
	private BattleController2 battleController2;

	void Awake()
	{
		gameController2 = GetComponent<GameController2>();
		battleController2 = GetComponent<BattleController2>();

        UIEventListener.Get(btnSkip).onClick = delegate(GameObject go){
            battleController2.SkipBattle();
        };
    }

	public void Open(bool active)
	{
		rootGo.SetActive(active);
    }

    public void UpdatePanel(RoleProfile left)
    {
		// A null profile leaves the left labels unchanged.
		if (left != null)
		{
			labHpL.text = left.health.ToString();
			labAtkL.text = left.damage.ToString();
			labDefL.text = left.defence.ToString();
		}

		if (gameController2 != null)
		{
			labHpR.text = gameController2.data.hp.ToString();
			labAtkR.text = gameController2.data.atk.ToString();
			labDefR.text = gameController2.data.def.ToString();
		}
		else
		{
			Debug.LogWarning("Miss G2 Component ?");
		}
    }
}
