/*
 * Builds the board's obstacle squares from JSON and answers movement and obstacle queries.
 * SetSquare fills four pools sized to the entry count. For each entry it places a floor tile only
 * when the entry is live, always places an obstacle Square, and keeps the Squares in entry order.
 * CanMove reads a Square's direction to decide whether a diagonal step is open. The other methods
 * break obstacles, show burst copies over a popup, and start turns through CheckSquare. Locations
 * are two-digit numbers, tens for the row and units for the column, both counted from 1.
 */
using UnityEngine;
using TORLATIA;
using TORLATIA.Lang;
using TORLATIA.Net.JsonBase;
using TORLATIA.Util;

public class SquareManager : Context {
	public GameObject spotBase;

    private XObjectPool squarePool;
    private XObjectPool burstSquarePool;
    private XObjectPool squareEffectPool;
    private XObjectPool squareObstaclePool;
    
    private GameObject[] squareImgs;
    private Square[] squares;

	private int standardLocY = 231;
	
	public void SetSquare(JsonArray squareArr){
        int cnt = squareArr.Size();

		AssetBundle asset = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_GAME_SQUARE);
        
		squarePool = new XObjectPool(asset.LoadAsset("Square") as GameObject, cnt, "square");
		burstSquarePool = new XObjectPool(asset.LoadAsset("BurstSquare") as GameObject, cnt, "burstSquare");
		squareEffectPool = new XObjectPool(asset.LoadAsset("SquareEffect") as GameObject, cnt, "squareEffect");
		squareObstaclePool = new XObjectPool(asset.LoadAsset("SquareObstacle") as GameObject, cnt, "squareObstacle");

        squares = new Square[cnt];
		
		for (int i = 0; i < cnt; i++){
			JsonObject sw = (JsonObject)squareArr.Get(i);
			int loc = sw.GetInt("location");
			bool isLive = sw.GetInt("isLive") > 0;
			
			// Location 23 gives column index 2 and row index 1. The tile sits at (-88, 145) and
			// the obstacle at (-88, 143), since columns are 88 apart starting at -264 and rows are
			// 88 apart going down from 231.
			int locX = loc % 10 - 1;
			int locY = loc / 10 - 1;
			
			int type = sw.GetInt("obstructLevel");
			
			GameObject spotObj = null;
			// Entries with isLive of zero get no tile but still get an obstacle Square, so squares
			// has one entry for each JSON item.
			if (isLive){
				spotObj = squarePool.ActivateObj();
				spotObj.transform.SetParent(spotBase.transform);
				spotObj.transform.localPosition = new Vector3(locX * 88 - 264, standardLocY + 2 - locY * 88 , 0);
				spotObj.transform.localScale = new Vector3(1, 1, 1);
                 spotObj.name = "Square_" + loc;
			}
            
            spotObj = squareObstaclePool.ActivateObj();
            spotObj.transform.SetParent(this.transform);
            spotObj.transform.localPosition = new Vector3(locX * 88 - 264, standardLocY - locY * 88 , 0);
            spotObj.transform.localScale = new Vector3(1, 1, 1);
             spotObj.name = "Square_" + loc;
            
            Square square = spotObj.GetComponent<Square>();
            square.SetSquare(type);
            
            squares[i] = square;
		}
	}

	public bool CanMove(int loc1, int loc2){
        int cX1 = loc1 % 10;
        int cY1  = loc1 / 10;
        
        int cX2 = loc2 % 10;
        int cY2 = loc2 / 10;
        
        // A step within the same row or column is always allowed; only diagonal steps consult a
        // square.
        if (cX1 == cX2 || cY1 == cY2) return true;
        
        // Picks the square at the smaller row and the smaller column, which is the top-left corner
        // of the pair. isSlope is true when the row and column change with the same sign. Example:
        // from 12 to 23, square 12 is checked with isSlope true, so direction 1 allows the step
        // and 2 blocks it. Direction 0 allows every step and 3 allows none.
        int midY = (cY1 < cY2) ? cY1 : cY2;
        int midX = (cX1 < cX2) ? cX1 : cX2;
        
        int midLoc = (midY) * 10 + midX;
        int type = squares[TransferLocToIdx(midLoc, 7)].GetSquareDirection();
        
        bool isSlope = (cX1 - cX2) * (cY1 - cY2) > 0;
        
        switch( type ){
			case 0:
				return true;
			case 1:
				return isSlope;
			case 2 :
				return !isSlope;
			case 3 :
				return false;
			default:
				return false;
		}
	}
	
	public bool HasObstacle(){
	    bool isObstacle = false;
	    for (int i = 0; i < squares.Length; i++)
	        if (squares[i].GetSquareType() > 0) isObstacle = true;
	    return isObstacle;
	}
	
	public bool IsObstacle(int idx){
        return squares[idx].GetSquareType() > 0;
	}

    public void StartSelectSquare(GameObject popupBase, SpotManager mgr){
        for (int i = 0; i < squares.Length; i++){
            if (IsObstacle(i)){
                int loc = TransferIdxToLoc(i, 7);
                
                int locX = loc % 10 - 1;
                // The row is not reduced by one here, so standardLocY + 88 - locY * 88 lands on
                // the same y as the obstacle built in SetSquare.
                int locY = loc / 10;
                
                GameObject burstObj = burstSquarePool.ActivateObj();
                burstObj.transform.SetParent(popupBase.transform);
                burstObj.transform.localPosition = new Vector3(locX * 88 - 264, standardLocY + 88 - locY * 88 , 0);
                burstObj.transform.localScale = new Vector3(1, 1, 1);
                
                burstObj.GetComponent<BurstSquare>().SetBurstSquare(squares[i].GetSquareType(), squares[i].GetSquareDirection(), i, mgr);
            }
        }
    }

    public void FinishSelectSquare(){
        // Deactivates every burst copy, whether StartSelectSquare or RaiseObstacle made it.
        burstSquarePool.DeactivateAll();
    }

    public bool BreakSquare(int idx, GameObject effect){
        // Returns false and does nothing when the square is already type 0.
        if (squares[idx].GetSquareType() == 0) return false;
        float locX = squares[idx].transform.localPosition.x;
        float locY = squares[idx].transform.localPosition.y;
        
        Singleton<SoundManager>.Instance.PlayEffectSound("SE_BreakBlock01");
        
        squares[idx].Break();
        GameObject effectObj = squareEffectPool.ActivateObj();
        effectObj.GetComponent<Effect>().SetPool(squareEffectPool, false);
        effectObj.transform.SetParent(effect.transform);
        effectObj.transform.localPosition = new Vector3(locX, locY , 0);
        effectObj.transform.localScale = new Vector3(1, 1, 1);
        return true;
    }
    
    public void RaiseObstacle(GameObject popupBase, int loc, SpotManager mgr){
        int locX = loc % 10 - 1;
        int locY = loc / 10;
        
        GameObject burstObj = burstSquarePool.ActivateObj();
        burstObj.transform.SetParent(popupBase.transform);
        burstObj.transform.localPosition = new Vector3(locX * 88 - 264, standardLocY + 88 - locY * 88 , 0);
        burstObj.transform.localScale = new Vector3(1, 1, 1);
        
        burstObj.GetComponent<BurstSquare>().SetBurstSquare( squares[TransferLocToIdx(loc, 7)].GetSquareType(), squares[TransferLocToIdx(loc, 7)].GetSquareDirection(), 0, mgr);
    }
	
	public void CheckSquare(GameScene mgr){
	    for (int i = 0; i < squares.Length; i++){
	        // Each square that starts a turn asks mgr to RotateSquare once, so one pass can start
	        // several turns.
	        if (squares[i].CheckSquare(mgr)){
    	        mgr.RotateSquare();
	        }
	    }
	}
    
    private int FindObstacle(){
	    int obstacleCnt = 0;
	    // Packs the obstacle indexes into the front of the array and picks one at random. -1 means
	    // no obstacles are left.
	    int[] obstacleIdxArr = new int[squares.Length];
	    for (int i = 0; i < obstacleIdxArr.Length; i++){
	        if (IsObstacle(i)){
				obstacleIdxArr[obstacleCnt] = i;
	            obstacleCnt++;
	        }
	    }
	    
		if (obstacleCnt == 0) return -1;
		int rIdx = Random.Range(0, obstacleCnt);
	    return obstacleIdxArr[rIdx];
    }
    
    public void BreakSquareRandomCount(int cnt, GameObject effect, GameObject effectBase){
		int targetIdx;
        // Each pass rescans, so a broken square, now type 0, is never picked twice. If the
        // obstacles run out before cnt does, the loop stops; for example, cnt 3 with two obstacles
        // breaks both and ends.
        while (cnt > 0){
            targetIdx = FindObstacle();
            if (targetIdx < 0){
                cnt = 0;
                continue;
            }
            float locX = squares[targetIdx].transform.localPosition.x;
            float locY = squares[targetIdx].transform.localPosition.y;
            
            Singleton<SoundManager>.Instance.PlayEffectSound("SE_BreakBlock01");
            squares[targetIdx].Break();
            
            // Unlike BreakSquare, this places a new copy of the given effect object rather than a
            // pooled one.
            GameObject effectObj = Object.Instantiate(effect);

            effectObj.SetActive(true);
            effectObj.transform.SetParent(effectBase.transform);
            effectObj.transform.localPosition = new Vector3(locX, locY , 0);
            effectObj.transform.localScale = new Vector3(1, 1, 1);
            cnt--;
        }
    }
}
