/*
 * Drives one slingshot projectile from loading to flight. Start slides it to its rest spot in the
 * sling, and only then can a press grab it. Dragging then pins it to the pointer within maxStretch
 * of the catapult anchor while the band lines follow. Releasing hands control back to the spring
 * joint and the camera script, and tells Resetter which body and spring to watch. FixedUpdate cuts
 * the spring once launch speed starts to fall, and after that it feeds the camera each physics
 * step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProjectileDragging : MonoBehaviour {

    //INSPECTOR
    public LineRenderer catapultLineFront;
    public LineRenderer catapultLineBack;

    //PRIVATES
    SpringJoint2D spring;
    Transform catapult;
    Ray rayToMouse;
    Ray leftCatapultToProjectile;
    /// <summary>
    /// Start squares this once into maxStretchSqr for the distance test, while Dragging uses the
    /// raw value to place the clamped point.
    /// </summary>
    public float maxStretch = 3.0f;
    float maxStretchSqr;
    float circleRadius;
    bool clickedOn;
    Vector2 prevVelocity;
    Vector3 movePos;
    /// <summary>
    /// Stays true until the projectile hits a Planks-tagged object; FixedUpdate reads it to choose
    /// between following the projectile and moving to the right bound.
    /// </summary>
    bool followingProjectileGuard = true;
    Resetter resetter;
    ProjectileFollow projectileFollow;

    public short damage = 0;


    /// <summary>
    /// PrepareRock sets fingerGuard when loading ends, and a press sets fingerGuardSecond only if
    /// fingerGuard is already set. Drag and release therefore act only on a grab that starts after
    /// loading. Releasing clears both flags, so each projectile is launched once.
    /// </summary>
    bool fingerGuard = false;
    bool fingerGuardSecond = false;


    void Awake()
    {
        spring = GetComponent<SpringJoint2D>();
        // The anchor is the spring's connected body, so the SpringJoint2D must have one when Awake
        // runs.
        catapult = spring.connectedBody.transform;
    }

    void Start()
    {
        LineRendererSetup();
        rayToMouse = new Ray(catapult.position, Vector3.zero);
        leftCatapultToProjectile = new Ray(catapultLineFront.transform.position, Vector3.zero);

        maxStretchSqr = maxStretch * maxStretch;

        CircleCollider2D circle = GetComponent<Collider2D>() as CircleCollider2D;

        // Read before the radius is set to 2 below, so the band hold point uses the collider's
        // original radius.
        circleRadius = circle.radius;

        movePos = new Vector3(-0.5f, -0.14f, 0);

        StartCoroutine(PrepareRock());

        resetter = GameObject.Find("Boundary").GetComponent<Resetter>();

        projectileFollow = Camera.main.GetComponent<ProjectileFollow>();
        LineRendererSetup();

        // A radius of 2 widens the area that receives mouse presses; grabbing shrinks it to 0.55.
        GetComponent<CircleCollider2D>().radius = 2f;

        GetComponent<CircleCollider2D>().enabled = true;

        GetComponent<TrailRenderer>().sortingLayerName = "Foreground";
        GetComponent<TrailRenderer>().sortingOrder = 14;
    }


    void OnMouseDown()
    {
        if (fingerGuard == true)
        {
            // With the spring off, nothing pulls the body back while Dragging sets its position
            // every frame.
            spring.enabled = false;
            clickedOn = true;

            // Disabling the camera script stops its Update, so touch pans and pinches don't move
            // the view during the drag.
            projectileFollow.enabled = false;

            catapultLineFront.enabled = true;
            catapultLineBack.enabled = true;

            GetComponent<CircleCollider2D>().radius = 0.55f;

            fingerGuardSecond = true;
        }
    }

    void OnMouseUp()
    {
        if (fingerGuardSecond == true)
        {
            spring.enabled = true;
            // Non-kinematic again so the re-enabled spring can accelerate the body toward the
            // anchor.
            GetComponent<Rigidbody2D>().isKinematic = false;
            clickedOn = false;

            projectileFollow.BackMoveToFarLeftGuard = false;
            projectileFollow.enabled = true;

            // Resetter is pointed at this body right away, but it moves to the next queued
            // projectile only 0.5 s later.
            StartCoroutine(NextProjectile());

            resetter.ChangeToNextProjectile(transform.GetComponent<Rigidbody2D>(), spring);

            LineRendererSetup();

            fingerGuardSecond = false;
            fingerGuard = false;

            // The trail is removed 2.5 s after release.
            StartCoroutine(RemoveProjectileTrailRenderer());
        }
    }

    void OnMouseDrag()
    {
        if (fingerGuardSecond == true)
        {
            LineRendererUpdate();
        }
    }


    void Update()
    {
        if (clickedOn)
            Dragging();
    }

    void FixedUpdate()
    {
        if (spring != null)
        {
            //Eğer slingshot elinde tutulmuyorsa
            if (!GetComponent<Rigidbody2D>().isKinematic && prevVelocity.sqrMagnitude > GetComponent<Rigidbody2D>().velocity.sqrMagnitude)
            {
                // After release, the first step with lower speed than the step before means the
                // spring has begun to slow the body. Removing the joint and restoring prevVelocity
                // launches it at its peak. For example, with speeds 6, 7 and 6.5, the cut happens
                // at 6.5 and the velocity is reset to 7.
                Destroy(spring);
                GetComponent<Rigidbody2D>().velocity = prevVelocity;
            }

            // Sampled only while the projectile is not held, so the comparison above uses the
            // previous physics step of free motion.
            if (!clickedOn)
                prevVelocity = GetComponent<Rigidbody2D>().velocity;
        }
        else
        {
            // Once the spring is destroyed the reference reads as null, and from then on every
            // physics step moves the camera.
            if (followingProjectileGuard == true)
            {
                projectileFollow.FollowingProjectile(transform.position);
            }
            else
            {
                projectileFollow.FollowingPlanks();
            }
        }
    }

    void Dragging()
    {
        // ProjectileFollow keeps the camera at z = -10, where a depth of 10 reaches the z = 0
        // plane.
        Vector3 mouseWorldPoint = Input.mousePosition;
        mouseWorldPoint.z = 10.0f;

        mouseWorldPoint = Camera.main.ScreenToWorldPoint(mouseWorldPoint);

        Vector2 catapultToMouse = mouseWorldPoint - catapult.position;

        // Example: maxStretch 3 gives maxStretchSqr 9. A pointer 4 units away (16 > 9) is pulled
        // back along the same direction to 3 units from the anchor.
        if (catapultToMouse.sqrMagnitude > maxStretchSqr)
        {
            rayToMouse.direction = catapultToMouse;
            mouseWorldPoint = rayToMouse.GetPoint(maxStretch);
        }

        // Flattened so the body stays on the 2D plane.
        mouseWorldPoint.z = 0f;

        transform.position = mouseWorldPoint;
    }

    void LineRendererSetup()
    {
        // The front band collapses to a point at its post and is hidden. The back band spans from
        // its own post to the front post until a drag updates both ends.
        catapultLineFront.SetPosition(0, catapultLineFront.transform.position);
        catapultLineFront.SetPosition(1, catapultLineFront.transform.position);
        catapultLineFront.enabled = false;

        catapultLineBack.SetPosition(0, catapultLineBack.transform.position);
        catapultLineBack.SetPosition(1, catapultLineFront.transform.position);

        catapultLineFront.sortingLayerName = "Foreground";
        catapultLineBack.sortingLayerName = "Foreground";

        catapultLineFront.sortingOrder = 16;
        // The front band draws above the back band, and the trail shares order 14 with the back
        // band.
        catapultLineBack.sortingOrder = 14;

    }

    void LineRendererUpdate()
    {
        Vector2 catapultToProjectile = transform.position - catapultLineFront.transform.position;
        leftCatapultToProjectile.direction = catapultToProjectile;

        // Extends past the rock's center by its radius so the band ends behind the rock. Example:
        // 2 units from the front post with a radius of 0.3 puts the hold point 2.3 along the line.
        Vector3 holdPoint = leftCatapultToProjectile.GetPoint(catapultToProjectile.magnitude + circleRadius);

        catapultLineFront.SetPosition(1, holdPoint);
        catapultLineBack.SetPosition(1, holdPoint);
    }

    void LineRendererEmpty()
    {
        catapultLineFront.sortingLayerName = "Foreground";
        catapultLineBack.sortingLayerName = "Foreground";

        catapultLineFront.sortingOrder = 3;
        catapultLineBack.sortingOrder = 1;
    }

    IEnumerator PrepareRock()
    {
        // Steps 0.1 local units per wait until within 0.01 units (squared 0.0001). Starting 1 unit
        // away takes about 10 steps.
        while(Vector3.SqrMagnitude(transform.localPosition - movePos) > 0.0001f)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, movePos, 0.1f);
            yield return new WaitForSeconds(0.01f);
        }

        LineRendererUpdate();
        // Grabbing is enabled here and nowhere else.
        fingerGuard = true;

        GetComponent<TrailRenderer>().enabled = true;

    }


    IEnumerator NextProjectile()
    {
        yield return new WaitForSeconds(0.5f);
        resetter.NextProjectile();
    }

    IEnumerator RemoveProjectileTrailRenderer()
    {
        yield return new WaitForSeconds(2.5f);
        Destroy(GetComponent<TrailRenderer>());
    }

    void OnCollisionEnter2D(Collision2D pCol)
    {
        // A plank hit switches the camera to FollowingPlanks and drops the trail. Any other hit
        // with squared relative speed of at least 10 (speed about 3.16) plays the rock sound.
        if(pCol.gameObject.tag == "Planks")
        {
            Debug.Log("selam");
            followingProjectileGuard = false;
            Destroy(GetComponent<TrailRenderer>());
        }
        else if (pCol.relativeVelocity.sqrMagnitude >= 10)
        {
            resetter.PlayRockSound();
        }
    }
}
