/*
 * Moves this object from StartTrans's local position toward EndTrans's each time it is enabled,
 * over Duration seconds of Time.time. CurveZ gives the lerp fraction while CurveX and CurveY add
 * offsets to the end point's x and y, bending the path, and the component disables itself when
 * done.
 */
using UnityEngine;
using System.Collections;

public class CurveTo : MonoBehaviour {

	public Transform StartTrans;
    public Transform EndTrans;

    public float Duration = 1;
    public AnimationCurve CurveX;
    public AnimationCurve CurveY;
    public AnimationCurve CurveZ;


    float _lerpStartTime;
    Vector3 StartPos;
    Vector3 EndPos;
	
	void OnEnable () {
        StartPos = StartTrans.localPosition;
        transform.localPosition = StartPos;
        EndPos = EndTrans.localPosition;

        _lerpStartTime = Time.time;

        StartCoroutine(Move());
    }
    public void ResetToBeginning()
    {
        transform.localPosition = StartPos;
    }
    IEnumerator Move()
    {
        float Perc = 0;
        Vector3 endPos = Vector3.zero;

        while (Perc < 1)
        {
            float timeSinceStarted = Time.time - _lerpStartTime;
            // Perc comes from time since enable, so on the last frame it may pass 1 and the curves
            // are sampled there.
            Perc = timeSinceStarted / Duration;

            endPos = EndPos;
            endPos.x += CurveX.Evaluate(Perc);
            endPos.y += CurveY.Evaluate(Perc);

            transform.localPosition = Vector3.Lerp(StartPos, endPos, CurveZ.Evaluate(Perc));
            yield return null;
        }
        enabled = false;
    }
}
