using UnityEngine;

/// <summary>
/// A score label that counts up to its score after a delay, on real time so it also runs after a
/// paused game.
/// </summary>
public class ScoreCounter : MonoBehaviour
{
	public UILabel _label;
	public float _countDuration = 1f;

	private int _score;
	private float _startTime;
	private bool _counting = false;

	public void SetScore(int score, float delay = 0f)
	{
		_score = score;
		_startTime = RealTime.time + delay;
		_counting = true;
		_label.text = "0";
	}

	void Update()
	{
		if (!_counting)
		{
			return;
		}
		float fraction = (RealTime.time - _startTime) / _countDuration;
		if (fraction < 0f)
		{
			return;
		}
		if (fraction >= 1f)
		{
			fraction = 1f;
			_counting = false;
		}
		_label.text = ((int)(_score * fraction)).ToString();
	}
}
