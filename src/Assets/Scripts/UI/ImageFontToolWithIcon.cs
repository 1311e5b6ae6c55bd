/*
 * Loads the icon sprite from Resources by path, then shows the number as ImageFontTool does.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageFontToolWithIcon : ImageFontTool {
	public Image icon;

	public void SetNumber(int num, string sizeTag, string iconSprite) {
		icon.sprite = Resources.Load(iconSprite, typeof(Sprite)) as Sprite;
		SetNumber(num);
	}
}
