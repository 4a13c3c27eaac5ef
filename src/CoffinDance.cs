using UnityEngine;

/// <summary>
/// Moves straight ahead at Speed and can pick a random dance animation.
/// </summary>
public class CoffinDance : MonoBehaviour {
	public float Speed;
	public int Dances;

	Animator anim;

	// Start is called before the first frame update
	void Start() {
		anim = GetComponent<Animator>();
	}

	// Update is called once per frame
	void Update() {
		transform.Translate(Vector3.forward * Time.deltaTime * Speed);
	}

	void NewAnim() {
		// The upper bound is exclusive, so values run from 0 to Dances - 1.
		anim.SetInteger("Dance", Random.Range(0, Dances));
	}
}
