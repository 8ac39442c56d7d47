/*
 * When a PlayerBounds collider enters the barrier, the knight's input is stopped and the knight is
 * moved 1.5 units below its position over 0.3 seconds. A coop avatar is moved the same way but
 * keeps its input. Update counts down knightCounter and then resumes input and camera following.
 * The barrier's sounds follow its animation: an enter sound, a loop started when the enter
 * animation ends, and at the end the loop stops and an exit sound plays.
 */
using UnityEngine;

using MelteLor;
using GryphonKnight;

public class LightningBarrier : MonoBehaviour {

    private float knightCounter;
    GameObject root;

    void Start()
    {
        root = GameObject.Find("Root");
    }

    void Update()
    {
        if (knightCounter > 0)
        {
            knightCounter -= Time.deltaTime;
            if (knightCounter <= 0)
            {
                GryphonKnight.GryphonKnight.instance.SendMessage("resumeInput");
                GryphonKnight.GryphonKnight.instance.followCamera();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "PlayerBounds")
        {
            if(other.GetComponent<GryphonKnight.GryphonKnight>() != null)
            {
                GryphonKnight.GryphonKnight.instance.SendMessage("stopInput");
                // The same 0.3 seconds is passed as the move time, so input resumes just as the
                // knight reaches its new spot.
                knightCounter = 0.3f;
                other.GetComponent<KnightActor>().moveToPositionAndTurnColliderOn(GryphonKnight.GryphonKnight.instance.transform.position + new Vector3(0, -1.5f,0), knightCounter, GryphonKnight.GryphonKnight.instance.playerFacingRight);
            }

            if (other.GetComponent<CoopAvatar>() != null)
            {
                // The target is the coop avatar's own position from the knight instance, 1.5 units
                // lower.
                other.GetComponent<CoopAnimator>().moveToPosition(GryphonKnight.GryphonKnight.instance.CoopAvatar.transform.position + new Vector3(0, -1.5f, 0), 0.3f);
            }
        }

    }

    void OnLightningBarrierEnterSFX()
    {
        root.GetComponent<SFXManager>().playSound("Eugenia_BarrierEnter", gameObject);
    }

    void OnLingtningBarrierEnterAnimationEnd()
    {
        root.GetComponent<SFXManager>().playSound("Eugenia_BarrierLoop", gameObject, true);
    }

    void OnLightiningBarrierEnded()
    {
        root.GetComponent<SFXManager>().stopSFX("Eugenia_BarrierLoop", gameObject);
        root.GetComponent<SFXManager>().playSound("Eugenia_BarrierOut", gameObject);
    }
}
