/*
 * Once Destroy is called, the item disables its collider and shrinks by DestroySpeed per second
 * until its x scale reaches zero, then removes itself.
 */
using UnityEngine;

public class Loot : MonoBehaviour
{
	public string Name;
	public GameObject Marker;
	public Vector3 quat;

	public float DestroySpeed;

	bool destroying;

	// Update is called once per frame
	void Update() {
		if (destroying) {
			if (transform.localScale.x > 0) transform.localScale -= new Vector3(1, 1, 1) * Time.deltaTime * DestroySpeed;
			else Destroy(gameObject);
		}
	}

	public void Destroy() {
		destroying = true;
		GetComponent<Collider>().enabled = false;
	}
}
