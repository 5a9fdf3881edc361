/*
 * Pulls the camera toward bots on the AI layer while the mouse moves. Each Update keeps
 * GlobalVals.aimAssist_potentialTargets fresh: an AI met by a thin sphere cast from the camera is
 * listed or refreshed for 0.2 s, and at most one stale or destroyed entry is dropped per frame.
 * With any entry listed, UpdateAutoAim asks FindMostInLineTarget for the one most in line with the
 * view and turns the camera toward it when it lies within _angleAssist degrees. Start disables the
 * component, so nothing runs until it is enabled again.
 */
using UnityEngine;

public class AimController : MonoBehaviour
{
    public float _angleAssist = 15.0f;
    public LayerMask AimAssistCollisionMask;
    public RaycastHit playerToWorldCheck;
    float angle;
    public Transform horizontalHanldler;

    // Use this for initialization
    void Start () {
        enabled = false;
    }
    
    // Update is called once per frame
    void Update () {


        // Check Targets
        foreach (aimAssist_target target in GlobalVals.aimAssist_potentialTargets)
        {
            if (target.timeStamp < Time.time || target.trans == null)
            {
                // The break is needed because removing from the list inside foreach would make the
                // next step of the enumeration throw.
                GlobalVals.aimAssist_potentialTargets.Remove(target);
                break;
            }
        }
        if (GlobalVals.aimAssist_potentialTargets.Count > 0)
        {
            UpdateAutoAim();
        }

        // Probe for More Targets
        Physics.SphereCast(GlobalVals.CamTrans.position, 0.1f, GlobalVals.CamTrans.forward, out playerToWorldCheck, 25, AimAssistCollisionMask);

        // Check for Players
        if (playerToWorldCheck.collider != null && playerToWorldCheck.distance>1.5f  && LayerMask.LayerToName(playerToWorldCheck.transform.gameObject.layer) == "AI")
        {
            // Hits closer than 1.5 units are ignored; an entry already listed gets its expiry
            // moved to 0.2 s from now instead of being added twice.
            aimAssist_target hit = GlobalVals.aimAssist_potentialTargets.Find(obj => obj.trans == playerToWorldCheck.transform);
            if (hit != null)
            {
                hit.timeStamp = Time.time + 0.2f;
            }
            else
            {
                GlobalVals.aimAssist_potentialTargets.Add(new aimAssist_target(playerToWorldCheck.transform, Time.time + 0.2f));
            }
        }



	}
    
    public void UpdateAutoAim()
    {
        // Get Best Target
        Transform target = FindMostInLineTarget();

        // FindMostInLineTarget returns the camera itself when nothing qualifies, which counts as
        // no target here.
        if (!target || target == GlobalVals.CamTrans)
            return;

        angle = Vector3.Angle(GlobalVals.CamTrans.forward, target.position - GlobalVals.CamTrans.position);


        // Easier Assist
        if (angle < _angleAssist)
        {
            // slerp
            float speed = Input.GetAxis("Mouse X") + Input.GetAxis("Mouse Y");
            // speed is the absolute sum of both mouse axes, so the pull happens only while the
            // mouse moves and grows with it. Example: a sum of 1 at deltaTime 0.02 gives a Slerp
            // factor of 0.6.
            if (speed < 0) speed *= -1;

            Quaternion targetRotation = Quaternion.LookRotation(target.position - GlobalVals.CamTrans.position);
            GlobalVals.CamTrans.rotation = Quaternion.Slerp(GlobalVals.CamTrans.rotation, targetRotation, Time.deltaTime * speed* 30 );
        }

    }


    Transform FindMostInLineTarget()
    {
        // Get this Transform Header
        Vector3 cameraForward = GlobalVals.CamTrans.TransformDirection(Vector3.forward);
        Quaternion cameraForwardQuat = Quaternion.Euler(cameraForward);

        float MostForwardAngle = 180;
        Transform MostForwardTarget = GlobalVals.CamTrans;
        // Walks the list from its end; a target replaces the pick only when its angle is strictly
        // smaller than the best so far, starting from 180.
        for (int i = GlobalVals.aimAssist_potentialTargets.Count; i > 0; i--)
        {
            // Check Targets
            Transform target = GlobalVals.aimAssist_potentialTargets[i - 1].trans;
            // A destroyed target still listed (only one is dropped a frame) is passed over.
            if (target == null) continue;
            Vector3 TargetPos = target.position - GlobalVals.CamTrans.position;
            Quaternion vecQuaternion = Quaternion.FromToRotation(TargetPos, cameraForward);

            // Euler Angle from actual angle
            float ForwardAngle = Quaternion.Angle(cameraForwardQuat, vecQuaternion);

            if(ForwardAngle < MostForwardAngle) {
                MostForwardAngle = ForwardAngle;
                MostForwardTarget = target;
            }
        }

        return MostForwardTarget;
    }
}
