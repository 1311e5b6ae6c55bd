/*
 * Shows a turn count by using it directly as an index into spriteNum, so the count must lie
 * between 0 and spriteNum.Length - 1.
 */
using UnityEngine;
using UnityEngine.UI;
public class Turn : Context
{
	public Sprite[] spriteNum;
    public Image count;

    public void SetTurn(int turn)
    {
        count.sprite = spriteNum[turn];
        count.SetNativeSize();
    }
}
