/*
 * Tweens localScale from StartScale to EndScale over Duration seconds after Delay, with Curve
 * shaping progress, and restarts on every enable. Disabling the component stops its coroutines
 * and, with autoReset, restores StartScale. With ignoreTimescale the delay and the progress run on
 * customTime.deltaTime. After each forward pass disableObject, if set, is deactivated, even when
 * looping.
 */
using UnityEngine;
using System.Collections;
public class ScaleTo : MonoBehaviour {
    public bool loop;
    public bool ignoreTimescale;
    public float Duration = 1.0f;
    public AnimationCurve Curve;
    public float Delay;
    public Vector3 StartScale;
    public Vector3 EndScale;
    public GameObject disableObject;
    public bool disableAfter = true;
    public bool autoReset = true;
    private float _lerpStartTime;

    void OnEnable() {
        ResetToBeginning();
        StartCoroutine(Scale());
    }

    /// <summary>
    /// This also runs when disableAfter turns the component off at the end of a pass, so with
    /// autoReset the scale snaps back to StartScale right after reaching EndScale.
    /// </summary>
    void OnDisable() {
        ResetToBeginning();
        StopAllCoroutines();
    }

    public void ResetToBeginning() {
        // With autoReset off, neither enabling nor disabling writes StartScale, and the first
        // frame of a pass sets the scale from the curve.
        if (!autoReset)
            return;

        transform.localScale = StartScale;
    }

    public void RewindToBeginning() {
        StartCoroutine(RewindScale());
    }

    IEnumerator Scale() {
        // With ignoreTimescale the delay also runs on customTime, so it ends while Time.timeScale is zero.
        if (ignoreTimescale) for (float waited = 0; waited < Delay; waited += customTime.deltaTime) yield return null;
        else yield return new WaitForSeconds(Delay);
        _lerpStartTime = Time.time;
        var Perc = 0.0f;
        while (Perc < Duration) {
            if (ignoreTimescale)
                Perc += customTime.deltaTime;
            else
                Perc += Time.deltaTime;

            transform.localScale = Vector3.Lerp(StartScale, EndScale, Curve.Evaluate(Perc / Duration));
            yield return null;
        }

        if (loop)
            StartCoroutine(Scale());
        else if (disableAfter)
            enabled = false;

        // This step sits outside the loop check, so it runs on looping passes too.
        if (disableObject) {
            disableObject.SetActive(false);
        }
    }

    IEnumerator RewindScale() {
        if (ignoreTimescale) for (float waited = 0; waited < Delay; waited += customTime.deltaTime) yield return null;
        else yield return new WaitForSeconds(Delay);
        _lerpStartTime = Time.time;
        // Counting down from Duration samples the curve from 1 back toward 0.
        var Perc = this.Duration;
        while (Perc > 0.0f) {
            if (ignoreTimescale)
                Perc -= customTime.deltaTime;
            else
                Perc -= Time.deltaTime;

            transform.localScale = Vector3.Lerp(StartScale, EndScale, Curve.Evaluate(Perc / Duration));
            yield return null;
        }
        if (loop)
            StartCoroutine(RewindScale());
        else if (disableAfter)
            enabled = false;
    }
}
