/*
 * Base for the popups: Init caches the network and sound managers in static fields shared by every
 * popup, then runs Setting, which by default opens the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DefaultPopup : Context {
	public enum OpenType {None, Bounce, SlideDown, Spin};

	public OpenType openType;
	public Animator popupOpener;

	[HideInInspector] public static NetManager netMgr;
	[HideInInspector] public static SoundManager soundMgr;

	public void Init() {
		netMgr = Singleton<NetManager>.Instance;
		soundMgr = Singleton<SoundManager>.Instance;

		Setting();
	}

	public virtual void Setting() {
		Open();
	}

	public void Open() {
		// Only None calls Raise directly; the other types just start the matching Animator state.
		switch (openType) {
			case OpenType.None:
				Raise();
				break;
			case OpenType.Bounce:
				popupOpener.Play("Open_Bounce");
				break;
			case OpenType.SlideDown:
				popupOpener.Play("Open_SlideDown");
				break;
			case OpenType.Spin:
				popupOpener.Play("Open_Spin");
				break;
		}
	}

	public virtual void Raise() {}

	public virtual void ClosePopup() {}
}
