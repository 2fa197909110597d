/*
 * When hit hard enough, pushes every Rigidbody2D within radius straight away from the bomb with
 * the same force, damages objects tagged as planks, activates the explosion object, then hides and
 * disables itself and destroys its GameObject half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bomb : MonoBehaviour {

    public GameObject explosion;

    public float radius = 15f;
    public float power = 600f;
    public float explosiveLift = 10f;

    /// <summary>
    /// Hits must be hard enough: the test below compares squared speed, so relative speed must
    /// exceed about 2.24 (square root of 5).
    /// </summary>
    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.relativeVelocity.sqrMagnitude > 5)
        {
            Vector2 bombPoint = transform.position;
            Collider2D[] hitColliders = Physics2D.OverlapCircleAll(bombPoint, radius);
        
            foreach (Collider2D objectbody in hitColliders) {
                if(objectbody.GetComponent<Rigidbody2D>())
                {
                    Vector2 objectPosition = objectbody.transform.position;
                    // Force size is always power, whatever the distance: an object 3 right and 4
                    // up gets (0.6, 0.8) * 600 = (360, 480); one exactly at the bomb's position
                    // gets zero.
                    objectbody.GetComponent<Rigidbody2D>().AddForce((objectPosition - bombPoint).normalized * power);

                    if(objectbody.tag =="Planks")
                    {
                        objectbody.gameObject.GetComponent<PlankManager>().ReduceHealth();
                        
                    }

                }
            }

            explosion.SetActive(true);

            // Hiding the sprite and collider and removing the body stops further hits while the
            // coroutine delays destruction.
            GetComponent<SpriteRenderer>().enabled = false;
            GetComponent<BoxCollider2D>().enabled = false;
            Destroy(GetComponent<Rigidbody2D>());
            StartCoroutine(WaitForDestroy());
        }                    
        
    }
    IEnumerator WaitForDestroy()
    {
        yield return new WaitForSeconds(0.5f);
        Destroy(gameObject);
    }
}
