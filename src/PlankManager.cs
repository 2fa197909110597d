/*
 * Gives a plank health that falls on hard collisions and on explosion pushes, and breaks it once
 * health reaches zero. Breaking hides and freezes the plank rather than destroying it and adds its
 * prize through the GameManager on the main camera. It also shows the prize as text under the
 * object named Canvas, tracking the plank's screen position until the text's animation ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlankManager : MonoBehaviour {

	/// <summary>
	/// Compared against the squared relative speed, so 25 means contacts faster than 5 units per
	/// second deal damage.
	/// </summary>
	public float damageImpactSpeedSqr;
	public short health;
	short defaultHealth;
	public Sprite damagedSprite;
	public GameObject damagedText;
	GameManager gameManager;
	public short prize;	// prize for each plank you defeated
	public AudioClip[] soundList;

	void Start () {
		gameManager = Camera.main.GetComponent<GameManager>();
		defaultHealth = health;
		// Random.Range with ints excludes its upper bound, so each plank's prize gains 0 to 49
		// once per load.
		prize += (short)UnityEngine.Random.Range(0, 50);
	}

	void OnCollisionEnter2D (Collision2D col) {
		// Any contact with squared speed above 10 plays soundList[1]; a damaging Damager hit below
		// switches to soundList[0].
		if (col.relativeVelocity.sqrMagnitude > 10) {
			GetComponent<AudioSource>().clip = soundList[1];
			GetComponent<AudioSource>().Play();
		}

		if (col.relativeVelocity.sqrMagnitude > damageImpactSpeedSqr) {
			if (col.collider.tag == "Damager") {
				GetComponent<AudioSource>().clip = soundList[0];
				GetComponent<AudioSource>().Play();
				// A Damager hit costs the projectile's damage plus 0.55 of the squared speed, so
				// damage 20 at 40 costs 42; other hits cost five times the squared speed, 200 at
				// 40. The projectile keeps 80% of its velocity.
				health -= (short)(col.transform.GetComponent<ProjectileDragging>().damage + col.relativeVelocity.sqrMagnitude * 0.55f);

				col.rigidbody.velocity = new Vector2(col.rigidbody.velocity.x * 0.8f, col.rigidbody.velocity.y * 0.8f);
			}
			else 
				health -= (short)(col.relativeVelocity.sqrMagnitude * 5);

			// The damaged sprite appears at half the starting health, e.g. 50 of 100.
			if (health <= defaultHealth * 0.5f) {
				GetComponent<SpriteRenderer>().sprite = damagedSprite;
			}

			// The collider is disabled once the plank breaks, so it breaks and scores only once.
			if (health <= 0 && GetComponent<Collider2D>().enabled) {
				StartCoroutine(WaitedForDestroyPlank());
			}	
		}
	}

	public void ReduceHealth () {
		StartCoroutine(WaitForExplosionDamage());
	}

	IEnumerator WaitForExplosionDamage () {
		yield return new WaitForSeconds(0.2f);

		// Waits 0.2 s so the explosion force has moved the plank; a speed of 0.1 then costs 500
		// health.
		health -= (short)(GetComponent<Rigidbody2D>().velocity.magnitude * 5000);

		if (health <= defaultHealth * 0.5f) {
			GetComponent<SpriteRenderer>().sprite = damagedSprite;
		}
		
		if (health <= 0 && GetComponent<Collider2D>().enabled) {
			StartCoroutine(WaitedForDestroyPlank());
		}	
	}

	
	IEnumerator WaitedForDestroyPlank () {
		GetComponent<SpriteRenderer>().enabled = false;
		GetComponent<Collider2D>().enabled = false;
		GetComponent<Rigidbody2D>().isKinematic = true;

		GetComponent<AudioSource>().clip = soundList[2];
		GetComponent<AudioSource>().Play();

		GetComponent<ParticleSystem>().Play();

		gameManager.ScoreSetupFunction(prize);


		GameObject tempDamagedText = Instantiate(damagedText);
		tempDamagedText.transform.parent = GameObject.Find("Canvas").transform;
		// The position is refreshed every 0.01 s while the text's Animation plays, and the text is
		// destroyed after that.
		tempDamagedText.transform.position = Camera.main.WorldToScreenPoint(transform.position);
		tempDamagedText.transform.localScale = new Vector3(1,1,1);
		tempDamagedText.GetComponent<Text>().text = "" + prize;

		while (tempDamagedText.GetComponent<Animation>().isPlaying) {
			tempDamagedText.transform.position = Camera.main.WorldToScreenPoint(transform.position);
			yield return new WaitForSeconds(0.01f);
		}

		Destroy (tempDamagedText);
	}
}
