/*
 * Reports at most one swipe direction per drag to TouchManager, using this object's name as the
 * cell code, and forwards taps as clicks.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchSpot : Context, IBeginDragHandler, IDragHandler, IPointerClickHandler {
	
	public TouchManager mgr;
	private float locX;
	private float locY;
	private bool ignoreDrag;
	
	public void OnBeginDrag(PointerEventData data) {
		locX = data.position.x;
		locY = data.position.y;
		ignoreDrag = false;
	}
	
	public void OnDrag(PointerEventData data) {
		if(ignoreDrag)
		{
			return;
		}
		
		float x = data.position.x;
		float y = data.position.y;
		
		// The squared distance is compared directly with reactRange, so a value of 50 triggers
		// after a movement of about 7 units.
		if((locX - x) * (locX - x) + (locY - y) * (locY - y) > mgr.reactRange)
		{
			ignoreDrag = true;
			int angle = getAngle(locX, locY, x, y);
			mgr.TouchMove(name, angle);
		}
	}
	
	private int getAngle(float x1, float y1, float x2, float y2)
	{
		float dx = x2 - x1;
		float dy = y2 - y1;
		float rad = Mathf.Atan2(dx, dy);
		// Atan2(dx, dy) measures the angle clockwise from up. Adding 360 and taking modulo 360
		// wraps negative results, so -90 becomes 270 (left).
		return (((int)(rad * 180 / Mathf.PI)) + 360) % 360;
	}
	
	public void OnPointerClick(PointerEventData data) {
		mgr.Click(name);
	}
}
