/*
 * Tracks the shot in flight and the queue of projectiles still to fire in a level. Update waits
 * until the launched body has lost its spring and slowed below resetSpeed, then starts the
 * camera's BackMoveToFarLeft, which arms the next queued projectile. NextProjectile moves the
 * front projectile to the used list and enables the next one, or starts the game-over wait once
 * the queue is empty. When ReduceLevelMonkeyNumber counts down to zero, it awards 5000 points for
 * each unfired projectile and then opens the next-level panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Resetter : MonoBehaviour
{

    /// <summary>
    /// The body whose speed Update watches; ChangeToNextProjectile and BackMoveToFarLeft replace
    /// it.
    /// </summary>
    public Rigidbody2D projectile;

    public float resetSpeed = 0.025f;
    /// <summary>
    /// Squared so Update can compare it with sqrMagnitude directly. The default 0.025 becomes
    /// 0.000625.
    /// </summary>
    float resetSpeedSqr;

    /// <summary>
    /// Null once the watched projectile's joint has been destroyed in flight, which is the only
    /// time Update checks speed.
    /// </summary>
    SpringJoint2D spring;
    ProjectileFollow projectileFollow;

    [Space(20)]
    GameManager gameManager;
    public int taskScore;

    /// <summary>
    /// Index 0 is the projectile currently loaded or just fired.
    /// </summary>
    public List<Rigidbody2D> projectiles = new List<Rigidbody2D>();

    //Workcomplated
    List<Rigidbody2D> workComplatedProjectiles = new List<Rigidbody2D>();

    //Level Monkey
    public short levelMonkeyNumber;

    //SqrMAgnitude Guard
    bool sqrMagnitudeGuard = true;
    /// <summary>
    /// Write-only, so other scripts can re-arm or disarm the stop check in Update.
    /// </summary>
    public bool SqrMagnitudeGuard
    {
        set { sqrMagnitudeGuard = value; }
    }
    //Damaged Text
    public GameObject damagedText;


    public void AddSpring()
    {
        // Reads index 0 without a count check; BackMoveToFarLeft calls it only when the list is
        // not empty.
        spring = projectiles[0].GetComponent<SpringJoint2D>();
    }


    void Start()
    {
        resetSpeedSqr = resetSpeed * resetSpeed;

        // The spring starts non-null while the first projectile sits in the sling, which keeps
        // Update idle until launch.
        spring = projectile.GetComponent<SpringJoint2D>();

        gameManager = Camera.main.GetComponent<GameManager>();

        projectileFollow = Camera.main.GetComponent<ProjectileFollow>();
        // Registers itself with both camera scripts, which call back into it.
        projectileFollow.resetter = this;

        gameManager.resetter = this;

        gameManager.GetComponent<AudioSource>().clip = gameManager.soundList[1];
        gameManager.GetComponent<AudioSource>().Play();
    }

    void Update()
    {
        if(spring == null)
        {
            if (projectile.velocity.sqrMagnitude < resetSpeedSqr && sqrMagnitudeGuard == true)
            {
                // Clears the tag of the last used projectile and removes the watched projectile's
                // ProjectileDragging, which ends its camera-follow calls in FixedUpdate.
                workComplatedProjectiles[workComplatedProjectiles.Count - 1].gameObject.tag = "Untagged";
                Destroy(projectile.GetComponent<ProjectileDragging>());

                projectileFollow.BackMoveToFarLeftGuard = true;

                StartCoroutine(projectileFollow.BackMoveToFarLeft());

                // Handles the stop once per shot until ChangeToNextProjectile or BackMoveToFarLeft
                // re-arms it.
                sqrMagnitudeGuard = false;
            }
        }
    }

    public void NextProjectile()
    {

        if(projectiles.Count >= 1)
        {

            // Only the used projectile before this one loses its tag and dragging script here; the
            // one being added keeps them for now.
            if(workComplatedProjectiles.Count >= 1)
            {
                workComplatedProjectiles[workComplatedProjectiles.Count - 1].gameObject.tag = "Untagged";
                Destroy(workComplatedProjectiles[workComplatedProjectiles.Count - 1].GetComponent<ProjectileDragging>());
            }

            // Example: a queue of A, B, C and an empty used list become used A and queue B, C, and
            // B's dragging script is enabled.
            workComplatedProjectiles.Add(projectiles[0]);
            projectiles.Remove(projectiles[0]);

            if(projectiles.Count >= 1)
            {
                projectiles[0].GetComponent<ProjectileDragging>().enabled = true;
            }
            else
            {
                Debug.Log("Projectile bitti");

                // After 15 s, game over follows only if targets remain, since a cleared level has
                // already counted down to zero.
                StartCoroutine(WaitForSetActiveGameOverPanel());
            }
        }
    }

    public void ChangeToNextProjectile(Rigidbody2D pProjectile, SpringJoint2D pSpring)
    {
        projectile = pProjectile;
        spring = pSpring;

        // Re-arms the stop check for the body just released.
        SqrMagnitudeGuard = true;
    }

    public void ReduceLevelMonkeyNumber()
    {
        levelMonkeyNumber--;

        if(levelMonkeyNumber <= 0)
        {
            // Disarming stops Update from starting BackMoveToFarLeft while the scoring sequence
            // runs.
            sqrMagnitudeGuard = false;
            StartCoroutine(WaitedForProjectilesScore());
        }

    }

    IEnumerator WaitForSetActiveGameOverPanel()
    {
        yield return new WaitForSeconds(15.0f);

        if (levelMonkeyNumber > 0)
        {
            StartCoroutine(gameManager.WaitForGameOverPanel());
        }
    }

    public void PlayRockSound()
    {
        GetComponent<AudioSource>().Play();
    }

    IEnumerator WaitedForProjectilesScore()
    {
        yield return new WaitForSeconds(8.0f);

        if(workComplatedProjectiles.Count > 0)
        {
            Destroy(workComplatedProjectiles[workComplatedProjectiles.Count - 1].GetComponent<ProjectileDragging>());
        }

        // Turns on this object's BoxCollider2D before the camera glides left.
        GetComponent<BoxCollider2D>().enabled = true;

        StartCoroutine(projectileFollow.FinishMoveToFarLeft());

        yield return new WaitForSeconds(2.0f);

        // Labels appear one at a time, each waiting for the previous animation to end. Two unfired
        // projectiles add 10000 points.
        for (int i = 0; i < projectiles.Count; i++)
        {
            GameObject tempDamagedText = Instantiate(damagedText);

            // The label is parented to the Canvas, so its position is set in screen coordinates
            // converted from 2 units above the projectile.
            tempDamagedText.transform.parent = GameObject.Find("Canvas").transform;

            tempDamagedText.transform.position = Camera.main.WorldToScreenPoint(new Vector3(projectiles[i].transform.position.x, (projectiles[i].transform.position.y + 2.0f), 0));

            tempDamagedText.transform.localScale = new Vector3(1, 1, 1);

            tempDamagedText.GetComponent<Text>().text = "" + 5000;
            tempDamagedText.GetComponent<Text>().fontSize = 40;

            tempDamagedText.GetComponent<Text>().color = new Color32(0, 225, 0, 255);

            gameManager.ScoreSetupFunction(5000);

            // The label tracks its projectile on screen while the prefab's Animation plays. If the
            // animation is not playing, the label is destroyed at once.
            while (tempDamagedText.GetComponent<Animation>().isPlaying)
            {
                tempDamagedText.transform.position = Camera.main.WorldToScreenPoint(new Vector3(projectiles[i].transform.position.x, (projectiles[i].transform.position.y + 2.0f), 0));
                yield return new WaitForSeconds(0.01f);
            }

            Destroy(tempDamagedText);
        }

        gameManager.OpenNextLevelPanel();

    }

}
