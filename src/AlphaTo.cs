/*
 * Fades a CanvasGroup's alpha from From to To along Curve over Duration seconds, after Delay.
 * Enabling the component plays it when playOnEnable is set, Play restarts it from From, and
 * RewindToBeginning runs the same curve backward from its end. With ignoreTimescale both delay and
 * fade count customTime.deltaTime instead of Time.deltaTime; afterwards the fade starts again when
 * loop is set, or disables the component when disableAfter is set.
 */
using UnityEngine;
using System.Collections;

public class AlphaTo : MonoBehaviour
{

    public bool playOnEnable = true;
    public float Duration = 1;
    public bool loop;
    public bool disableAfter = true;
    public bool playing;
    public bool ignoreTimescale;
    public AnimationCurve Curve;

    public float From;
    public float To;
    public float Delay;
    float _lerpStartTime;
    CanvasGroup cGroup;

    void OnEnable()
    {
        // The CanvasGroup is fetched only here, so Play and the fades rely on the component having
        // been enabled at least once.
        cGroup = GetComponent<CanvasGroup>();
        if (playOnEnable)
        {
            ResetToBeginning();
            _lerpStartTime = Time.time;
            StartCoroutine(Fade());
        }
    }
    public void Play()
    {
        ResetToBeginning();
        _lerpStartTime = Time.time;
        StartCoroutine(Fade());
    }
    public void ResetToBeginning()
    {
        if (cGroup != null)
        {
            cGroup.alpha = From;
        }
    }
    public void RewindToBeginning()
    {
        StartCoroutine(RewindFade());
    }
    IEnumerator Fade()
    {
        playing = true;
        // With ignoreTimescale the delay also runs on customTime, so it ends while Time.timeScale is zero.
        if (ignoreTimescale) for (float waited = 0; waited < Delay; waited += customTime.deltaTime) yield return null;
        else yield return new WaitForSeconds(Delay);
        // Perc counts elapsed seconds and the curve is sampled at Perc / Duration; the last frame
        // can overshoot, giving an input a little above 1.
        float Perc = 0;

        while (Perc < Duration)
        {
            if (ignoreTimescale)
            {
                Perc += customTime.deltaTime;
            }
            else
            {
                Perc += Time.deltaTime;
            }
            cGroup.alpha = Mathf.Lerp(From, To, Curve.Evaluate(Perc / Duration));
            yield return null;
        }
        if (loop)
        {
            // A loop starts a fresh coroutine and this one ends, so each pass waits its Delay
            // again.
            StartCoroutine(Fade());
        }
        else if (disableAfter)
        {
            this.enabled = false;
        }
        // A looping fade has already set playing for its next pass.
        if (!loop) playing = false;
    }
    IEnumerator RewindFade()
    {
        playing = true;
        if (ignoreTimescale) for (float waited = 0; waited < Delay; waited += customTime.deltaTime) yield return null;
        else yield return new WaitForSeconds(Delay);
        // The rewind walks Perc down from Duration to 0 or just below, ending at the curve's start
        // value.
        float Perc = Duration;

        while (Perc > 0)
        {
            if (ignoreTimescale)
            {
                Perc -= customTime.deltaTime;
            }
            else
            {
                Perc -= Time.deltaTime;
            }
            cGroup.alpha = Mathf.Lerp(From, To, Curve.Evaluate(Perc / Duration));
            yield return null;
        }
        if (loop)
        {
            StartCoroutine(RewindFade());
        }
        else if (disableAfter)
        {
            this.enabled = false;
        }
        if (!loop) playing = false;
    }
}
