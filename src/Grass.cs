/*
 * Scatters Count randomly chosen grass prefabs at random x/z points inside the Min–Max rectangle
 * at height Y, parented to this object.
 */
using UnityEngine;

public class Grass : MonoBehaviour {
	public GameObject[] GrassPrefabs;
	public short Count;
	public float Y;
	public Vector2 Min, Max;

	// Start is called before the first frame update
	void Start() {
		for (int i = 0; i < Count; i++)
			Instantiate(GrassPrefabs[Random.Range(0, GrassPrefabs.Length)], 
				new Vector3(Random.Range(Min.x, Max.x), Y, Random.Range(Min.y, Max.y)), 
				Quaternion.identity).transform.parent = transform;
	}
}
