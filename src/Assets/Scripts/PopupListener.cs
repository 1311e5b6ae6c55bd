/*
 * Popups report back through Notify: a type code, optional data and object.
 */
using UnityEngine;
using TORLATIA.Net.JsonBase;

public interface PopupListener {
	void Notify(int type, Json data = null, GameObject obj = null);
}
