using UnityEngine;

// 프리팹에 넣지 않고 스크립트로 작성한 이유는 프리팹이
// 계속 수정되는 경우 무결성이 깨지는 경우가 발생함
public class Selecter: MonoBehaviour
{
    public GameObject[] Monsters;

    // 몬스터를 셋팅합니다.
    public Monster SetMonster(int type, int hp, int turn, GameObject effect, int locX, int locY, int idx, SpotManager mgr)
    {
    	Monster ret = null;
		for(int i = 0; i < Monsters.Length; i++)
		{
        	// type is 1-based. A type of 0 or past the array leaves every monster off and returns
        	// null.
        	if(i == type - 1)
        	{
        		Monsters[i].SetActive(true);
        	    ret = Monsters[i].GetComponent<Monster>();
        	    ret.SetMonster(hp, turn, effect, locX, locY, idx, mgr);
        	}
        	else
        	{
        		Monsters[i].SetActive(false);
        	}
        }
        return ret;
    }
}
