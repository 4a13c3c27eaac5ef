/*
 * Keeps the camera at a fixed offset from the player each late frame, pushed further along x and z
 * by the movement input.
 */
using UnityEngine;

public class Camera : MonoBehaviour
{
	public GameObject PlayerObject;
	public Vector3 CameraPosition;
	public float MovePercent = 1f;
	Vector3 MovePosition = Vector3.zero;

	void LateUpdate() {
		MovePosition = new Vector3(Input.GetAxis("Horizontal") * MovePercent, 0, Input.GetAxis("Vertical") * MovePercent);
		transform.position = PlayerObject.transform.position + CameraPosition + MovePosition;
	}
}
