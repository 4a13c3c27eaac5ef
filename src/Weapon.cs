/*
 * Deals damage through a weapon's trigger colliders. Each object that enters, other than the one
 * four parents up, loses Damage HP from the component that matches its tag, and destructible
 * objects also spawn their particles.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public float Damage;
    public float AttackRate;

    private void OnTriggerEnter(Collider other) {

        if (other.gameObject != transform.parent.parent.parent.parent.gameObject) {
			if (other.gameObject.tag == "CanDestroy") {
				other.gameObject.GetComponent<DestroyObject>().HP -= Damage;
				Instantiate(other.gameObject.GetComponent<DestroyObject>().Particles, other.gameObject.transform.position, transform.parent.parent.rotation);
			}
			if (other.gameObject.tag == "PlayerCopy") {
				other.gameObject.GetComponent<PlayerCopy>().HP -= Damage;
			}
			if (other.gameObject.tag == "Citizen") {
				other.gameObject.GetComponent<Citizen>().HP -= Damage;
			}
			if (other.gameObject.tag == "Player") {
				other.gameObject.GetComponent<Player>().HP -= Damage;
			}
		}
    }
}
