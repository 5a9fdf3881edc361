/*
 * Tweens the colour of the Image on this GameObject from From to To over Duration seconds after
 * Delay, with Curve shaping progress. OnEnable starts the forward pass when playOnEnable is set,
 * and Play starts it on demand. RewindToBeginning runs the same curve backwards. Loop restarts the
 * same direction; otherwise disableAfter turns the component off.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FadeTo : MonoBehaviour {
    public bool playOnEnable = true;
    public bool loop;
    public bool disableAfter = true;
    public float Duration = 1.0f;
    public AnimationCurve Curve;
    public Color From;
    public Color To;
    public float Delay;
    float _lerpStartTime;
    Image image;

    void OnEnable() {
        image = GetComponent<Image>();
        if (playOnEnable) {
            ResetToBeginning();
            _lerpStartTime = Time.time;
            StartCoroutine(Fade());
        }
    }

    public void Play() {
        enabled = true;
        gameObject.SetActive(true);
        ResetToBeginning();
        _lerpStartTime = Time.time;
        gameObject.SetActive(true);
        StartCoroutine(Fade());
    }

    public void Kill() {
        // Snaps straight to the end colour and stops every coroutine on this component, including
        // a running rewind.
        image.color = To;
        StopAllCoroutines();
    }

    public void ResetToBeginning() {
        if (image != null) //Since scenes are awake loaded or some shit, fuck unity
            image.color = From;
    }

    public void RewindToBeginning() {
        StartCoroutine(RewindFade());
    }

    IEnumerator Fade() {
        yield return new WaitForSeconds(Delay);
        var Perc = 0.0f;
        // Perc counts elapsed seconds, not a fraction; with Duration 2 and 0.5 s elapsed the curve
        // is sampled at 0.25, and the last frame can sample slightly past 1.
        while (Perc < Duration) {
            Perc += Time.deltaTime;
            image.color = Color.Lerp(From, To, Curve.Evaluate(Perc / Duration));
            yield return null;
        }

        if (loop) {
            // A loop starts a fresh coroutine, so Delay is waited again before every pass.
            StartCoroutine(Fade());
        } else if (disableAfter) {
            enabled = false;
        }
    }

    IEnumerator RewindFade() {
        yield return new WaitForSeconds(Delay);
        // Counting down from Duration samples the curve from 1 back toward 0.
        var Perc = this.Duration;
        while (Perc > 0.0f) {
            Perc -= Time.deltaTime;
            image.color = Color.Lerp(From, To, Curve.Evaluate(Perc / Duration));
            yield return null;
        }

        if (loop) {
            StartCoroutine(RewindFade());
        } else if (disableAfter) {
            enabled = false;
        }
    }
}
