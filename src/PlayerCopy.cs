/*
 * Replays one recorded player run. Each physics step it reads the next line from the stream that
 * Player hands over and sets position, yaw and the jump, walk and hit animator flags from it,
 * enabling the weapon colliders while IsHit is set. A "Pick" line sets pick, after which touching
 * loot destroys it. Any exception during replay, including the null line at end of file, sets HP
 * to 0, so the copy turns into a Dead prefab and closes its reader and stream.
 */
using UnityEngine;

public class PlayerCopy : MonoBehaviour
{
	Animator anim;

	public float HP;

	public GameObject Dead;

	public GameObject WeaponObject;
	float pick;

	public System.IO.FileStream way;
	System.IO.StreamReader reader;

	string way_point;

	bool isWayStarted;

	// Start is called before the first frame update
	void Start()
    {
		anim = GetComponent<Animator>();
    }

    private void FixedUpdate() {
		try {
			Move();
		}
		catch {
			HP = 0;
		}

		if (HP <= 0) {
			Destroy(gameObject);
			Instantiate(Dead, transform.position - new Vector3(0, 0.65f, 0), transform.rotation);
			EndWay();
		}
		if (anim.GetBool("IsHit")) CanAttack();
		else CanNotAttack();
	}

	private void OnCollisionEnter(Collision other) {
		if (other.gameObject.GetComponent<Citizen>() != null &&
			other.gameObject.GetComponent<Citizen>().BotType == "police" &&
			other.gameObject.GetComponent<Citizen>().followObject == gameObject) {
			HP = 0;
		}
	}

	private void OnTriggerStay(Collider other) {
		if (other.gameObject.tag == "Loot" && pick != 0) {
			other.gameObject.GetComponent<Loot>().Destroy();
		}
	}

	void Move() {
		// The reader wraps way on the first step, so way must be set before then, as Player.Paste
		// does right after Instantiate.
		if (!isWayStarted) StartWay();

		way_point = GetWayPoint();
		if (way_point == "Pick") Pick();
		else {
			int field = 0;
				string x = "", y = "", z = "", rot_y = "", state = "";

			// Splits on '|' by counting separators, so characters fill x, y, z, rot_y and then
			// state: "1.5|0|3.25|90|wh" gives state "wh".
			for (int i = 0; i < way_point.Length; i++) {
				if (way_point[i] != '|') {
					switch (field) {
						case 0:
						x += way_point[i];
						way_point.Replace(way_point[i].ToString(), "");
							break;
						case 1:
						y += way_point[i];
						way_point.Replace(way_point[i].ToString(), "");
							break;
						case 2:
						z += way_point[i];
						way_point.Replace(way_point[i].ToString(), "");
							break;
						case 3:
						rot_y += way_point[i];
						way_point.Replace(way_point[i].ToString(), "");
							break;
						case 4:
						state += way_point[i];
						way_point.Replace(way_point[i].ToString(), "");
							break;
					}
				} else {
					way_point.Replace(way_point[i].ToString(), "");
					field += 1;
				}
			}

			// float.Parse throws on an empty or malformed field, and FixedUpdate turns that into
			// death.
			float x_num = float.Parse(x), 
				y_num = float.Parse(y), 
				z_num = float.Parse(z), 
				rot_y_num = float.Parse(rot_y);

			transform.position = new Vector3(x_num, y_num, z_num);
			transform.rotation = Quaternion.Euler(new Vector3(0, rot_y_num, 0));

			if (state.Contains("j")) anim.SetBool("IsJump", true);
			else anim.SetBool("IsJump", false);
			if (state.Contains("w")) anim.SetBool("IsWalk", true);
			else anim.SetBool("IsWalk", false);
			if (state.Contains("h")) anim.SetBool("IsHit", true);
			else anim.SetBool("IsHit", false);
		}
	}

	void EndAttack() {
	}

	void CanAttack() {
		WeaponObject.GetComponents<BoxCollider>()[0].enabled = true;
		WeaponObject.GetComponents<BoxCollider>()[1].enabled = true;
	}

	void CanNotAttack() {
		WeaponObject.GetComponents<BoxCollider>()[0].enabled = false;
		WeaponObject.GetComponents<BoxCollider>()[1].enabled = false;
	}

	void Pick() {
		pick = 1;
	}

	void StartWay() {
		try {
			reader = new System.IO.StreamReader(way);
			isWayStarted = true;
		}
		catch {
			print("Can't follow the way!!!");
		}
	}

	string GetWayPoint() {
		try {
			// A read error comes back as an empty line, which then fails parsing.
			return reader.ReadLine();
		}
		catch {
			return "";
		}
	}

	void EndWay() {
		reader.Close();
		way.Close();
	}
}
