/*
 * Slides the object along direction each frame by easing a repeating 0–1 fraction of rate-scaled
 * real time; wantReverse makes alternate cycles run backward.
 */
using UnityEngine;

public class RepeatingFracAnim : MonoBehaviour
{
    public Easing.EaseType easeType;
    public Vector3 direction;
    public bool wantReverse;
    public float rate = 1.0f;

    void Update()
    {
        var time = RealTime.time * rate;
        var fraction = Frac(time);
        // Even cycles are reversed, e.g. time 2.3 gives 0.7.
        if (wantReverse && Mathf.FloorToInt(time % 2.0f) == 0)
        {
            fraction = 1f - fraction;
        }

        this.transform.localPosition = Easing.Ease(this.easeType, fraction, 1.0f, Vector3.zero, this.direction);
    }

    public float Frac(float v)
    {
        return v - Mathf.Floor(v);
    }
}
