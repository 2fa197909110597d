using UnityEngine;
using System.Collections;

/// <summary>
/// Explosive that, after its first collision, flashes red, then pushes away every rigidbody within
/// radius and damages planks.
/// </summary>
public class HT_Explode : MonoBehaviour {
	
	public GameObject explosion;
	public GameObject[] childList;
	[Space(20)]
	public float radius = 15.0f;
	public float power = 600.0f;
	public float explosiveLift = 10;
	bool impactGuard = true;

	void OnMouseUp () {
		StartCoroutine(WaitForParticles());
	}

	IEnumerator WaitForParticles () {
		yield return new WaitForSeconds(0.05f);
		// Kinematic bodies have not been launched, so releasing the mouse over them shows no
		// particles; nor does it once the explosion has destroyed them.
		if (!GetComponent<Rigidbody2D>().isKinematic && childList[0] != null)
		{
			childList[0].gameObject.SetActive(true);
			childList[1].gameObject.SetActive(true);
		}
	}

	// bambay bir kere çalýþsýn diye chek for boolean
	void OnCollisionEnter2D(Collision2D collision) {
		// Only the first collision arms the fuse; later hits are ignored.
		if (impactGuard) {
			StartCoroutine(WaitForExplode());
			impactGuard = false;
		}
	}

	IEnumerator WaitForExplode () {
		// patlama gecikmesi
		yield return new WaitForSeconds(1);

		int i = 0;

		// kýrmýzý 5
		while (i < 5) 
		{
			GetComponent<SpriteRenderer>().color = new Color32(255,0,0,255);
			yield return new WaitForSeconds(0.1f);
			GetComponent<SpriteRenderer>().color = new Color32(255,255,255,255);
			yield return new WaitForSeconds(0.1f);
			i++;
		}

		// bir kez daha kýrmýzý
		GetComponent<SpriteRenderer>().color = new Color32(255,0,0,255);
		yield return new WaitForSeconds(0.2f);

		// oluþumlarý sil
		Destroy(childList[0]);
		Destroy(childList[1]);

		// explosion halo
		childList[2].SetActive(true);

		// explosion logic
		Vector2 grenadeOrigin = transform.position;
		Collider2D[] colliders2D = Physics2D.OverlapCircleAll (grenadeOrigin, radius);

		// Force has a fixed magnitude regardless of distance; only the direction depends on
		// position.
		foreach (Collider2D hit in colliders2D) {

			if (hit.GetComponent<Rigidbody2D>())
			{
				Vector2 otherPos = hit.transform.position;
				hit.GetComponent<Rigidbody2D>().AddForce((otherPos - grenadeOrigin).normalized * power);


				if (hit.tag == "Planks")
				{
					hit.gameObject.GetComponent<PlankManager>().ReduceHealth();
				}
			}

		}
	}  

}
