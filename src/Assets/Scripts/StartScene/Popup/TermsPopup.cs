/*
 * Shows the terms text from UserPreference and sizes its box to fit. SetTerms must be called
 * before Raise, since Raise reads user.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

	public class TermsPopup : DefaultPopup
	{
		PopupListener listener;
		private UserPreference user;

		public Text Terms;

		public void SetTerms(PopupListener l)
		{
			listener = l;
			user = Singleton<UserPreference>.Instance;
		}

		public override void Raise ()
		{
			listener.Notify(-1);

			SetPopup();
		}

		private void SetPopup()
		{
			Terms.text = user.GetProvision();
			// The rect is set to width 508 and the text's preferred height, then moved down by
			// half that height plus 3. For example, a height of 400 gives y = -203.
			float height = Terms.preferredHeight;
			float height_2 = height / 2;

			Terms.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(508, height);
			Terms.gameObject.transform.localPosition = new Vector3(0,-height_2-3, 0);
		}
		
		public void CloseTermsPopup ()
		{
			soundMgr.PlayEffectSound("UI_Click01");
			listener.Notify(Constants.POPUP_CLOSE);
		}
	}
