/*
 * Places a tutorial arrow on the edge of a target widget and bobs it each frame. pointAt decides
 * from the target's height whether the arrow points up or down, flips it to match, and stores its
 * resting position; Update then offsets that position on a one-second cosine cycle. stopPointing
 * simply deactivates the object, which stops Update.
 */
using UnityEngine;

public class TutorialArrow : MonoBehaviour {
    public UIWidget _arrowWidget;
    public UIWidget _flipArrowWidget;


    private const float BOUNCE_TIME = 1;
    private Vector3 _startPos;
    private bool    _isPointingUp;
    private float   _bounceTimer;
    
	// Update is called once per frame
	private void Update() {
        _bounceTimer += RealTime.deltaTime;
        Vector3 pos = _startPos;
        // The offset is (cos(2π·t) − 1)·height/4, which runs from 0 to −height/2 and back each
        // second. For a height of 40 at t = 0.5 s it is −20. The sign flips this: a pointing-up
        // arrow moves down, and any other moves up.
        pos.y += (_isPointingUp ? 1f : -1f) * (Mathf.Cos(_bounceTimer / BOUNCE_TIME * 360f * (Mathf.PI / 180f)) - 1f) * (_arrowWidget.height * 0.25f);
        this.transform.localPosition = pos;
    }

    public void pointAt(UIWidget widgetToPointAt) {
        this.gameObject.SetActive(true);
        _bounceTimer = 0f;

        // getCenterPointOfWidget also sets _isPointingUp, so it must run before the rotation below
        // reads it.
        _startPos = getCenterPointOfWidget(widgetToPointAt);
        _startPos.z = 0;
        _arrowWidget.transform.eulerAngles = _isPointingUp ? new Vector3(180f, 0f, 0f) : Vector3.zero;
        _arrowWidget.transform.position = _startPos;
        // The world position is turned into local coordinates, the space Update adds the bounce
        // to.
        _startPos = _arrowWidget.transform.localPosition;
    }

    public void stopPointing() {
        this.gameObject.SetActive(false);
    }

    private Vector3 getCenterPointOfWidget(UIWidget widget) {
        Vector3[] corners = widget.worldCorners;
        // The arrow points up when the target's bottom edge lies above the reference widget. It
        // then sits on the target's bottom edge, and otherwise on its top edge.
        _isPointingUp = (corners[0].y > _flipArrowWidget.transform.position.y);
        float edgeY = _isPointingUp ? corners[0].y : corners[1].y;
        // NGUI orders corners bottom-left, top-left, top-right, bottom-right, so this is the left
        // edge plus half the width.
        float centerX = corners[0].x + ((corners[3].x - corners[1].x) / 2f);
        return new Vector3(centerX, edgeY, widget.transform.position.z);
    }
}
