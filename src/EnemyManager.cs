/*
 * Handles an enemy taking a hard enough hit: it strips its physics, hides its first child, plays
 * sound and particles, adds prize to the score through the main camera's GameManager and tells the
 * Resetter one fewer remains. It then shows a green score label on the Canvas that follows the
 * enemy on screen until the label's animation stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyManager : MonoBehaviour
{
    public Resetter resetter;
    GameManager  gameManager;
    public short prize;
    /// <summary>
    /// Compared with squared relative speed, so 25 means a speed of 5.
    /// </summary>
    public float damageImpactSpeedSqr;
    public GameObject damagedText;

    void Start()
    {
        gameManager = Camera.main.GetComponent<GameManager>();
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.relativeVelocity.sqrMagnitude >= damageImpactSpeedSqr)
        {
            StartCoroutine(WaitedForDamagedText());
        }
    }


    IEnumerator WaitedForDamagedText()
    {
        // Removing body and collider stops later collisions from rerunning this routine and
        // awarding prize again.
        Destroy(GetComponent<Rigidbody2D>());
        Destroy(GetComponent<BoxCollider2D>());

        transform.GetChild(0).gameObject.SetActive(false);

        GetComponent<AudioSource>().Play();
        GetComponent<ParticleSystem>().Play();
        
        gameManager.ScoreSetupFunction(prize);
        resetter.ReduceLevelMonkeyNumber();
        
        
        GameObject tempDamagedText = Instantiate(damagedText);
                // Parenting to the Canvas lets the UI text render; its position is in screen
                // space.
                tempDamagedText.transform.parent = GameObject.Find("Canvas").transform;
                tempDamagedText.transform.position = Camera.main.WorldToScreenPoint(transform.position);
                tempDamagedText.transform.localScale = new Vector3(1,1,1);
                tempDamagedText.GetComponent<Text>().text= "" + prize;
                tempDamagedText.GetComponent<Text>().fontSize=40;
                tempDamagedText.GetComponent<Text>().color = new Color32(0, 225, 0, 255);
                
        // Re-projects the enemy's world position every 0.01 seconds so the label stays over the
        // enemy if the camera moves.
        while(tempDamagedText.GetComponent<Animation>().isPlaying==true)
            {
                tempDamagedText.transform.position = Camera.main.WorldToScreenPoint(transform.position);
                yield return new WaitForSeconds(.01f);
            }
                Destroy(tempDamagedText);

    }            
}
