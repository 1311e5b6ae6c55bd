/*
 * Fills a layered cell display. The rock, ice, jelly, snare and monster images each take the
 * sprite at the given index, and the instrument image takes its sprite from the drum, flute or
 * harp array chosen by instType.
 */
using UnityEngine;
using UnityEngine.UI;

public class BurstSpot : MonoBehaviour
{
	public Image rockImg;
	public Image iceImg;
	public Image jellyImg;
	public Image snareImg;
	public Image instrumentImg;
	public Image monsterImg;

	public Sprite[] rock;
	public Sprite[] ice;
	public Sprite[] jelly;
	public Sprite[] snare;
	public Sprite[] drum;
	public Sprite[] flute;
	public Sprite[] harp;
	public Sprite[] monster;


	public void SetBurstSpot(int rockIdx, int iceIdx, int jellyIdx, int snareIdx, int instIdx, int instType, int monsterType)
	{
		rockImg.sprite = rock[rockIdx];
		iceImg.sprite = ice[iceIdx];
		jellyImg.sprite = jelly[jellyIdx];
		snareImg.sprite = snare[snareIdx];
		// NoInstrument shows drum[0] whatever instIdx is; any other instType keeps the previous
		// instrument sprite.
		switch (instType) {
		case (int)BlockType.NoInstrument:
			instrumentImg.sprite = drum[0];
			break;
		case (int)BlockType.Drum:
			instrumentImg.sprite = drum[instIdx];
			break;
		case (int)BlockType.Flute:
			instrumentImg.sprite = flute[instIdx];
			break;
		case (int)BlockType.String:
			instrumentImg.sprite = harp[instIdx];
			break;
		}
		monsterImg.sprite = monster [monsterType];
	}
}
