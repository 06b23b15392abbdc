/*
 * Pools floating health bars: each LateUpdate while tracking is on, it gives every active, living,
 * non-dying Roman and tribesman one bar, reusing a hidden one or cloning the prefab. Each bar's
 * fill is set from the unit's health, and the bar is placed by mapping the unit's viewport point
 * onto the UI camera. Bars unused that frame are hidden, not destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Floating health bars over the living units while tracking is on: one clone of _barPrefab (an
/// inactive sprite whose fill shows the health) per unit, placed over it on the UI camera.
/// </summary>
public class HealthBarManager : MonoBehaviour
{
	public UISprite _barPrefab;
	public float _barHeight = 2.5f;

	private bool _tracking = false;
	private List<UISprite> _bars = new List<UISprite>();
	/// <summary>
	/// Bars below this index are handed out this frame; the rest get hidden.
	/// </summary>
	private int _barsUsed;

	public void startTrackingHealth()
	{
		_tracking = true;
	}

	public void stopTrackingHealth()
	{
		_tracking = false;
		// LateUpdate returns early once tracking is off, so these bars stay hidden until tracking
		// restarts.
		hideBarsFrom(0);
	}

	void LateUpdate()
	{
		if (!_tracking)
		{
			return;
		}
		_barsUsed = 0;
		List<RomanActorBase> romans = RomanActorBase._pRomans;
		for (int i = 0; i < romans.Count; i++)
		{
			showBar(romans[i]);
		}
		List<TribeActorBase> tribesmen = TribeActorBase._pTribesmen;
		for (int i = 0; i < tribesmen.Count; i++)
		{
			showBar(tribesmen[i]);
		}
		hideBarsFrom(_barsUsed);
	}

	private void showBar(ActorBaseProject actor)
	{
		if (actor == null || !actor.gameObject.activeInHierarchy || !actor._pIsAlive || actor._pIsDying)
		{
			return;
		}
		// Every pooled bar is already in use, so the pool grows by one.
		if (_barsUsed == _bars.Count)
		{
			GameObject barObj = (GameObject)Instantiate(_barPrefab.gameObject);
			barObj.transform.parent = transform;
			_bars.Add(barObj.GetComponent<UISprite>());
		}
		UISprite bar = _bars[_barsUsed++];
		bar.gameObject.SetActive(true);
		// For example, 30 of 120 health gives a fill of 0.25.
		bar.fillAmount = actor._pHealth / actor._pHealthMax;
		Vector3 viewport = CameraManager.Instance.camera.WorldToViewportPoint(actor.transform.position + Vector3.up * _barHeight);
		Vector3 pos = BattleModeHUD._pInstance.uiCameraRef.cachedCamera.ViewportToWorldPoint(viewport);
		// The viewport z is the distance from the game camera, so z is reset to 0.
		pos.z = 0f;
		bar.transform.position = pos;
	}

	private void hideBarsFrom(int first)
	{
		for (int i = first; i < _bars.Count; i++)
		{
			_bars[i].gameObject.SetActive(false);
		}
	}
}
