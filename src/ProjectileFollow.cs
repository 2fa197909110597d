/*
 * Moves the camera this component sits on. After a 1.5 s delay it glides to the left bound. While
 * enabled, one-finger swipes pan it between farLeft and farRight, and a two-finger pinch changes
 * its field of view, which also moves both bounds. ProjectileDragging calls FollowingProjectile or
 * FollowingPlanks each physics step after launch. Resetter starts BackMoveToFarLeft to bring the
 * view back and arm the next projectile, or FinishMoveToFarLeft when the level ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProjectileFollow : MonoBehaviour {

    public Transform farLeft;
    public Transform farRight;
    /// <summary>
    /// Assigned by Resetter.Start, which BackMoveToFarLeft relies on.
    /// </summary>
    public Resetter resetter;

    ushort counting = 0;
    /// <summary>
    /// Gates all touch handling in Update and can only be written from outside.
    /// </summary>
    bool touchGuard = true;
    public bool TouchGuard
    {
        set { touchGuard = value; }
    }

    /// <summary>
    /// Resetter sets this true just before starting BackMoveToFarLeft, and a release clears it. It
    /// decides whether the camera glides back before the next projectile is armed.
    /// </summary>
    bool backMoveToFarLeftGuard = false;
    public bool BackMoveToFarLeftGuard
    {
        set { backMoveToFarLeftGuard = value; }
    }


	void Start () {
        StartCoroutine(StartMoveToFarLeft());
	}
	
	void Update () {

        foreach (Touch t in Input.touches)
        {
            if(touchGuard == true)
            {
                if (t.phase == TouchPhase.Moved)
                {
                    Vector3 position = transform.position;

                    if (t.deltaPosition.x > 0.0f)
                    {
                        // Equals -0.2 times the swipe, so the camera pans against the finger.
                        // Example: a swipe of 10 gives (10 - 20) * 0.2 = -2.
                        float changed = (t.deltaPosition.x - (t.deltaPosition.x * 2)) * 0.2f;

                        position.x += changed;
                        position.x = Mathf.Clamp(position.x, farLeft.position.x, farRight.position.x);

                        transform.position = position;
                    }
                    else if(t.deltaPosition.x < 0.0f)
                    {
                        // Mirrors the branch above: a swipe of -10 moves the camera +2.
                        position.x += Mathf.Abs(t.deltaPosition.x * 0.2f);
                        position.x = Mathf.Clamp(position.x, farLeft.position.x, farRight.position.x);

                        transform.position = position;
                    }
                }
                // Zooms once a frame, on the second finger's turn.
                if( Input.touchCount == 2 && t.Equals(Input.GetTouch(1)))
                {
                    Touch touchZero = Input.GetTouch(0);
                    Touch touchOne = Input.GetTouch(1);

                    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                    float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                    float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                    float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                    // Fingers spreading make the previous distance smaller than the current one,
                    // which lowers the field of view. Example: 300 growing to 320 gives -20 * 0.1
                    // = -2 degrees.
                    GetComponent<Camera>().fieldOfView += deltaMagnitudeDiff * 0.1f;

                    GetComponent<Camera>().fieldOfView = Mathf.Clamp(GetComponent<Camera>().fieldOfView, 90.0f,119.0f);

                    // The bounds narrow as the view widens. At 90 degrees they are 0 and 25; at
                    // 119 both meet at 12.5, so a wider view can't pan.
                    farLeft.position = new Vector3(12.5f * (GetComponent<Camera>().fieldOfView - 90.0f)/ 29.0f, 0.0f, 0.0f);
                    farRight.position = new Vector3(25.0f - (12.5f * (GetComponent<Camera>().fieldOfView - 90.0f) / 29.0f ), 0.0f, 0.0f);
                }
            }
        }
    }

    /// <summary>
    /// Each call moves at most 0.25 units toward the projectile's x, clamped to the bounds, and
    /// leaves y and z unchanged. Because it runs from FixedUpdate, its speed follows the physics
    /// rate.
    /// </summary>
    public void FollowingProjectile(Vector3 pPosition)
    {
        Vector3 x = transform.position;
        x.x = Mathf.Clamp(pPosition.x, farLeft.position.x, farRight.position.x);

        transform.position = Vector3.MoveTowards(transform.position, x, 0.25f);

    }

    public IEnumerator StartMoveToFarLeft()
    {
        yield return new WaitForSeconds(1.5f);

        // Moves to the left bound and also snaps y to 0 and z to -10, the depth Dragging assumes.
        while (Vector3.SqrMagnitude(transform.position - new Vector3(farLeft.position.x, 0, -10)) > 0.0001f)
        {
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(farLeft.position.x, 0, -10), 0.25f);
            yield return new WaitForSeconds(0.01f);
        }

    }


    public IEnumerator BackMoveToFarLeft()
    {
        yield return new WaitForSeconds(2.0f);

        // NextProjectile has already removed the launched projectile 0.5 s after release, so a
        // remaining entry means another shot is available.
        if (resetter.projectiles.Count >= 1)
        {
            if (backMoveToFarLeftGuard == true)
            {
                while (Vector3.SqrMagnitude(transform.position - new Vector3(farLeft.position.x, 0, -10)) > 0.0001f)
                {
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(farLeft.position.x, 0, -10), 0.25f);
                    yield return new WaitForSeconds(0.01f);
                }
            }

            // Points Resetter at the next queued body and its spring, then re-arms Resetter's stop
            // check for that shot.
            resetter.projectile = resetter.projectiles[0];
            resetter.AddSpring();
            resetter.SqrMagnitudeGuard = true;
        }
        else
        {
            Debug.Log("Not back to farLeft");
        }
    }

    public void FollowingPlanks()
    {
        Vector3 x = transform.position;
        // Clamping farRight between the bounds leaves farRight's x, so each call steps 0.25 toward
        // the right bound.
        x.x = Mathf.Clamp(farRight.position.x, farLeft.position.x, farRight.position.x);

        transform.position = Vector3.MoveTowards(transform.position, x, 0.25f);
    }

    public IEnumerator FinishMoveToFarLeft()
    {

        // Runs with no delay and a step of 0.5, twice the speed of the other glides.
        while (Vector3.SqrMagnitude(transform.position - new Vector3(farLeft.position.x, 0, -10)) > 0.0001f)
        {
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(farLeft.position.x, 0, -10), 0.5f);
            yield return new WaitForSeconds(0.01f);
        }
    }
}
