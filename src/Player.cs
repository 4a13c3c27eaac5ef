/*
 * Controls the player and records its run. Input moves, turns and jumps the body and drives the
 * walk, jump and hit animator flags, while FixedUpdate appends one text line per physics step to a
 * newly numbered file. At start it opens the first unused file name and spawns a PlayerCopy for
 * each lower-numbered file, so earlier runs replay alongside this one. Loot that is picked up is
 * appended to Inventory and logged as "Pick". Falling, losing HP or touching a police bot that
 * chases it closes the file and reloads the level.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour {
    public string Inventory;

    public float HP;

    Rigidbody rb;
	Animator anim;

	float pick;

    public float MovementSpeed;
    public float RotateSpeed;

    float hor, vert;

	public float JumpHeight;
	float jump;

	float attack_timer, attack;
	bool old_is_walk;

	public GameObject WeaponObject;

	public GameObject CopyPrefab;
	public string CopyPath;
	public string CopyType;
	int copy_count;

	System.IO.FileStream write_file, read_file;
	System.IO.StreamWriter writer;

	// Start is called before the first frame update
	void Start() {
        rb = GetComponent<Rigidbody>();
		anim = GetComponent<Animator>();

		StartCopy();
		// copy_count now equals the number of the file just created, so every lower number is an
		// earlier recording.
		for (int i = 0; i < copy_count; i++) Paste(i);

		CanNotAttack();
    }

    // Update is called once per frame
    void Update() {
		Rotate();
		Animate();
		Attack();
		// Stored after Attack so that the next frame's Attack clears IsHit when walking starts or
		// stops.
		old_is_walk = anim.GetBool("IsWalk"); 

		if (HP <= 0) {
			EndCopy();
			Application.LoadLevel(Application.loadedLevel);
		}
	}

    private void FixedUpdate() {
		Move();
		Jump();
		Copy();

		pick = Input.GetAxis("Pick");

		
		// The weapon's two colliders deal damage only while the hit flag is set and the player is
		// grounded.
		if (!anim.GetBool("IsJump")) {
			if (anim.GetBool("IsHit")) CanAttack();
			else CanNotAttack();
		} else CanNotAttack();
	}

    private void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == "Loot") {
			other.gameObject.GetComponent<Loot>().Marker.SetActive(true);
			other.gameObject.GetComponent<Loot>().quat = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		}
		if (other.gameObject.tag == "Door") {
			other.gameObject.GetComponent<Animator>().SetBool("IsOpen", true);
		}
	}

	private void OnCollisionEnter(Collision other) {
		if (other.gameObject.GetComponent<Citizen>() != null &&
			other.gameObject.GetComponent<Citizen>().BotType == "police" && 
			other.gameObject.GetComponent<Citizen>().followObject == gameObject) 
			HP = 0;
	}

    private void OnTriggerStay(Collider other) {
		if (other.gameObject.tag == "Loot" && pick != 0) {
			Inventory += other.gameObject.GetComponent<Loot>().Name;
			other.gameObject.GetComponent<Loot>().Destroy();
			Copy("Pick");
		}
	}

    private void OnTriggerExit(Collider other) {
		if (other.gameObject.tag == "Loot") {
			other.gameObject.GetComponent<Loot>().Marker.SetActive(false);
		}
		if (other.gameObject.tag == "Door") {
			other.gameObject.GetComponent<Animator>().SetBool("IsOpen", false);
		}
	}

	void Move() {
		hor = Input.GetAxis("Horizontal");
		vert = Input.GetAxis("Vertical");

		rb.transform.Translate(new Vector3(hor, 0, vert) * Time.fixedDeltaTime * MovementSpeed, Space.World);
	}

    void Rotate() {
        if (hor != 0 || vert != 0) {
			Quaternion target_rotation = Quaternion.Euler(new Vector3(
                transform.rotation.eulerAngles.x, 
                360 * Mathf.Atan2(hor, vert) / (2 * Mathf.PI), 
                transform.rotation.eulerAngles.z
				));
            transform.rotation = Quaternion.RotateTowards(transform.rotation, target_rotation, Time.deltaTime * 100 * RotateSpeed);
        }
    }

    void Jump() {
        jump = Input.GetAxis("Jump");
        // A jump starts only when vertical velocity is exactly zero and the sphere under the feet
        // touches more than one collider.
        if (jump != 0 && rb.velocity.y == 0 && Physics.OverlapSphere(transform.position - new Vector3(0, 0.5f, 0), 0.25f).Length > 1)
            rb.velocity += new Vector3(0, JumpHeight, 0);

		if (transform.position.y < -10) HP = 0;
	}

	void Attack() {
		attack = Input.GetAxis("Attack");
		attack_timer -= Time.deltaTime;
		if (attack != 0 && attack_timer <= 0) {
			attack_timer = WeaponObject.GetComponent<Weapon>().AttackRate;

			anim.SetBool("IsHit", true);
		}

		if (old_is_walk != anim.GetBool("IsWalk")) EndAttack();
	}

	void EndAttack() {
		anim.SetBool("IsHit", false);
	}

	void CanAttack() {
		WeaponObject.GetComponents<BoxCollider>()[0].enabled = true;
		WeaponObject.GetComponents<BoxCollider>()[1].enabled = true;
	}

	void CanNotAttack() {
		WeaponObject.GetComponents<BoxCollider>()[0].enabled = false;
		WeaponObject.GetComponents<BoxCollider>()[1].enabled = false;
	}

	void Animate() {
		if (hor != 0 || vert != 0) anim.SetBool("IsWalk", true);
		else anim.SetBool("IsWalk", false);

		List<Collider> list = new List<Collider>(Physics.OverlapSphere(transform.position - new Vector3(0, 0.5f, 0), 0.25f));

		// Drops the player's own collider, so only other geometry counts as ground.
		for (int i = 0; i < list.Count; i++)
			if (list[i].gameObject == gameObject) list.RemoveAt(i);

		if (list.Count == 0)  anim.SetBool("IsJump", true);
		else anim.SetBool("IsJump", false);
	}

	void StartCopy() {
		try {
			// CreateNew throws if the file exists, and the filter then retries with the next
			// number: with files 0 and 1 present, recording goes to CopyPath + 2 + CopyType.
			write_file = new System.IO.FileStream(CopyPath + copy_count + CopyType, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write);
			writer = new System.IO.StreamWriter(write_file);
		}
		catch when (System.IO.File.Exists(CopyPath + copy_count + CopyType)) {
			copy_count++;
			StartCopy();
		}
	}

	void Copy() {
		// Line format is x|y|z|yaw|state, with positions rounded to 2 decimals and yaw to 1. State
		// is j, w or i, plus h while hitting, e.g. 1.5|0|3.25|90|wh; PlayerCopy parses this
		// format.
		string line = (float)System.Math.Round(transform.position.x, 2) + "|" +
			(float)System.Math.Round(transform.position.y, 2) + "|" +
			(float)System.Math.Round(transform.position.z, 2) + "|" +
			(float)System.Math.Round(transform.rotation.eulerAngles.y, 1) + "|";
		if (anim.GetBool("IsJump")) line += "j";
		else if (anim.GetBool("IsWalk")) line += "w";
		else line += "i";
		if (anim.GetBool("IsHit")) line += "h";
		writer.WriteLine(line);
	}

	void Copy(string action) {
		writer.WriteLine(action);
	}

	void EndCopy() {
		writer.Close();
		write_file.Close();
	}

	void Paste(int copy_num) {
		try {
			read_file = new System.IO.FileStream(CopyPath + copy_num + CopyType, System.IO.FileMode.Open, System.IO.FileAccess.Read);

			// The copy reads from this stream from here on; read_file keeps only the most recent
			// one, for closing at quit.
			Instantiate(CopyPrefab, Vector3.zero, Quaternion.identity).GetComponent<PlayerCopy>().way = read_file;
		}
		catch {
			print("Can't paste!!!");
		}
	}

	void EndPaste() {
		read_file?.Close();
	}

	private void OnApplicationQuit() {
		EndCopy();
		EndPaste();
	}
}
