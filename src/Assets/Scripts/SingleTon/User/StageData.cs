/*
 * Holds one stage's info and the player's progress. SetStageInfo fixes identity, resets star to 0
 * and state to -1 (Lock) and creates the challenge table. SetMyStageInfo overwrites progress, and
 * SetChallengeFriend appends entries.
 */
using UnityEngine;
using System.Collections;

public class StageData<Template> where Template : MonoBehaviour
{
	// Normal Turn Mode에 필요한 정보
	private int star;
	private string reward;
	private int rewardCnt;
	private int index;
    private int totalStar;
	private string code;
    private string mapName;
    private string rewardCode;
	private int state;	// -1 : Lock, 0 : Unlock, 1 : Complete
	private int rewardState;	// -1 : Lock, 0 : Unlock, 1 : Receive
	private int score;
	private Hashtable ChallengeFriend;
	
	public StageData()
	{

	}

	public void SetStageInfo(int i, string c, string m, string r)
	{
		index = i;
		code = c;
		mapName = m;
		rewardCode = r;
		star = 0;
		state = -1;
		// The table exists only after this call, so SetChallengeFriend and the challenge getters
		// throw NullReferenceException before it. A second call discards earlier entries.
		ChallengeFriend = new Hashtable();

	}

	public void SetMyStageInfo(int s, int rs, int sc, int st)
	{
		state = s;
		rewardState = rs;
		score = sc;
		star = st;
	}

	public void SetChallengeFriend(string k, string n, string c)
	{
		FriendData<Template> newF = new FriendData<Template>();
		newF.SetChallengeData(k, n, c);		
		// Each key is the count before insertion (0, 1, 2 and so on), so entries stay in the order
		// they were added.
		ChallengeFriend[(ChallengeFriend.Count)] = newF;
	}

	public string GetReward()
	{
		return reward;
	}

	public int GetStar()
	{
		return star;
	}

	public int GetRewardCnt()
	{
		return rewardCnt;
	}
	
	public int GetIndex()
	{
		return index;
	}

	public string GetCode()
	{
		return code;
	}

	public string GetMapName()
	{
		return mapName;
	}

	public string GetRewardCode()
	{
		return rewardCode;
	}

	public int GetState()
	{
		return state;
	}

	public int GetRewardState()
	{
		return rewardState;
	}
	
	public int GetScore()
	{
		return score;
	}

	public Hashtable GetChallengeFriendTbl()
	{
		return ChallengeFriend;
	}

	public int GetChallFriendCount()
	{
		return ChallengeFriend.Count;
	}
};
