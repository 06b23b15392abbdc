/*
 * One unit row on a results screen: DisplayWithDelay resets the icon, splat and label widgets to
 * their tween-in start values and plays them staggered, then counts up the score.
 */
using UnityEngine;

public class ResultsScreenUnitInfo : MonoBehaviour {
    public ScreenObjectTransitionWidget splatWidget;
    public ScreenObjectTransitionWidget iconWidget;
    public ScreenObjectTransitionWidget labelWidget;
    public UILabel label;
    public ScoreCounter scoreCounter;

    public void DisplayWithDelay(float delay, int score)
    {
        iconWidget.SetToTweenInStartColor();
        iconWidget.SetToTweenInStartScale();
        iconWidget._pCurrentPropertySet.scaleInDelay = delay;
        iconWidget._pCurrentPropertySet.colorInDelay = delay;
        iconWidget.TweenIn(false);

        // Offsets from delay: the icon starts at delay, the splat and label 0.2 later, and the
        // counter 0.4 later, so delay 1.3 gives 1.3, 1.5 and 1.7.
        splatWidget.SetToTweenInStartScale();
        splatWidget._pCurrentPropertySet.scaleInDelay = delay + 0.2f;
        splatWidget.TweenIn(false);

        labelWidget.SetToTweenInStartColor();
        labelWidget._pCurrentPropertySet.colorInDelay = delay + 0.2f;
        labelWidget.TweenIn(false);

        scoreCounter.SetScore(score, delay + 0.4f);
    }
}
