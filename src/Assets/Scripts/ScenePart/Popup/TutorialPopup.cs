/*
 * Shows one tutorial message with an optional picture and touch hint, and reports button presses
 * to the popup listener. Skip sends code 17 with isSkip set to true, and Next sends code 18.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

public class TutorialPopup : DefaultPopup{
    PopupListener listener;

    public Button Skip;
    public Button Next;

    public Text Ment;
	public GameObject touchIcon;

	public Sprite[] icons;

	public Image image;

    public void SetTutorial(string m, string img, int touchType, PopupListener l)
    {
        listener = l;

        Ment.text = m;
        // A null image path moves the text down to y -25; otherwise the text moves up to y 25 and
        // the sprite is loaded from Resources by that path.
        if(img == null)
        	Ment.transform.localPosition = new Vector3 (0, -25, 0);
        else {
        	Ment.transform.localPosition = new Vector3 (0,  25, 0);
        	image.sprite = Resources.Load<Sprite>(img);
        }		

		// touchType indexes icons, so it must be below icons.Length. A negative value hides the
		// hint and leaves Next with no listener.
		if (touchType >= 0) {
			touchIcon.SetActive (true);
			touchIcon.GetComponent<Image> ().sprite = icons [touchType];
			touchIcon.GetComponent<Image> ().SetNativeSize ();
			Next.onClick.AddListener (() => NextTutorial());
		} else {
			touchIcon.SetActive (false);
		}

        Skip.onClick.AddListener(() => SkipTutorial());
    }

    public void SkipTutorial()
    {
        soundMgr.PlayEffectSound("UI_Click01");

        JsonObject param = new JsonObject();
        param.Put("isSkip", true); // 스킵이네
        listener.Notify(17, param);
    }

    public void NextTutorial()
    {
        listener.Notify(18);
    }
}
