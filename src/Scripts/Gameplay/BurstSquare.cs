/*
 * Shows one burst square's sprite and wires its button to ask the SpotManager whether the square
 * at idx can break, breaking it if so.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events; 

public class BurstSquare : Context
{
	public Image burstImg;
	public Sprite[] burstSprite;
	public Button btnBurst;

	private int curIdx;

	private SpotManager spotMgr;

	public void SetBurstSquare(int type, int direction, int idx, SpotManager mgr)
	{
		// Types above Vanishing use directional sprites: directions 1–3 map to Vanishing+1 to
		// Vanishing+3, and 0 maps to Vanishing+4. Other directions keep the old sprite.
		if((int)BurstType.Vanishing < type)
		{
			switch (direction) {
			case 1:
				burstImg.sprite = burstSprite [(int)BurstType.Vanishing+1];
				break;
			case 2:
				burstImg.sprite = burstSprite [(int)BurstType.Vanishing+2];
				break;
			case 3:
				burstImg.sprite = burstSprite [(int)BurstType.Vanishing+3];
				break;
			case 0:
				burstImg.sprite = burstSprite [(int)BurstType.Vanishing+4];
				break;
			}
		}else{
			burstImg.sprite = burstSprite [type];
		}
		curIdx = idx;
		spotMgr = mgr;
		btnBurst.onClick.AddListener(() => {
			BreakSquare(idx);
		});
	}

	public void BreakSquare(int idx)
	{
		// Listeners added by earlier calls keep their old idx, so they do nothing once curIdx
		// changes.
		if(idx == curIdx)
		{
			if(spotMgr.CheckBreakSquare(idx))
			{
				spotMgr.BreakSquare(idx);
			}
		}
	}
}
