/*
 * Drives a non-player character that patrols Points on the NavMesh or chases followObject, and
 * dies into the Dead prefab when HP drops to zero. Each physics step it looks for the player or a
 * replay copy that is hitting near a corpse within SeeDist. "agressive" and "police" bots chase
 * and attack that hitter, and any other BotType calls the police and then flees. Aggressive bots
 * time the IsHit flag, and the weapon's two colliders are enabled only while that flag is set and
 * the bot is grounded.
 */
using UnityEngine;
using UnityEngine.AI;

public class Citizen : MonoBehaviour {
	public float HP;
	public string BotType;
	public float SeeDist;
	public Vector2[] Points;
	Vector2 MovePoint;
	public GameObject followObject;

	Rigidbody rb;
	Animator anim;
	NavMeshAgent agent;

	public GameObject Dead;
	float attack_timer, attack;
	bool old_is_walk;

	public float RunTimer;

	public GameObject WeaponObject;

	// Start is called before the first frame update
	void Start() {
		rb = GetComponent<Rigidbody>();
		anim = GetComponent<Animator>();
		agent = GetComponent<NavMeshAgent>();

		CanNotAttack();

		// Stay bots stand still: the NavMeshAgent is removed, so the patrol branch in Update skips
		// them.
		if (BotType == "stay") Destroy(agent);
	}

	// Update is called once per frame
	void Update() {
		if (followObject == null) {
			if (BotType == "agressive") attack = 0;

			if (BotType != "stay") {
				// Arrival is tested by 10-unit cells using integer truncation: at x=23 with the
				// point at x=27 both give 2, so the next point is chosen.
				if ((int)(transform.position.x / 10) == (int)(MovePoint.x / 10) && 
					(int)(transform.position.z / 10) == (int)(MovePoint.y / 10)) NextPoint();
				agent.SetDestination(new Vector3(MovePoint.x, transform.position.y, MovePoint.y));
				anim.SetBool("IsWalk", true);
			}
		} else {
			MovePoint = new Vector2(followObject.transform.position.x, followObject.transform.position.z);
			agent.SetDestination(new Vector3(MovePoint.x, transform.position.y, MovePoint.y));
			anim.SetBool("IsWalk", true);
		}

		if (BotType == "agressive") {
			Attack();
			old_is_walk = anim.GetBool("IsWalk");
		}

		if (HP <= 0) {
			Destroy(gameObject);
			Instantiate(Dead, transform.position, transform.rotation);
		}
	}

	private void FixedUpdate() {
		GameObject[] Corpses = GameObject.FindGameObjectsWithTag("Dead");
		GameObject[] Copies = GameObject.FindGameObjectsWithTag("PlayerCopy");
		GameObject Player = GameObject.FindGameObjectWithTag("Player");

		// A copy counts as a hitter only when it and some corpse are both within SeeDist and its
		// IsHit flag is set. The break leaves only the corpse loop, so a later copy can still
		// replace followObject.
		for (int i = 0; i < Copies.Length; i++) 
			for (int k = 0; k < Corpses.Length; k++)
				if (Vector3.Distance(transform.position, Copies[i].transform.position) < SeeDist &&
					Vector3.Distance(transform.position, Corpses[k].transform.position) < SeeDist &&
					Copies[i].GetComponent<Animator>().GetBool("IsHit")) {
					if (BotType != "agressive" && BotType != "police") {
						CallPolice(Copies[i]);
						break;
					} else {
						attack = 1;
						followObject = Copies[i];
						break;
					}
				}

		// This test for the real player runs after the copies, so a player who is seen replaces
		// any copy as followObject.
		for (int i = 0; i < Corpses.Length; i++)
			if (Vector3.Distance(transform.position, Player.transform.position) < SeeDist &&
				Vector3.Distance(transform.position, Corpses[i].transform.position) < SeeDist &&
				Player.GetComponent<Animator>().GetBool("IsHit")) {
				if (BotType != "agressive" && BotType != "police") {
					CallPolice(Player);
					break;
				}else {
					attack = 1;
					followObject = Player;
					break;
				}
			}

		// The bot counts as grounded when the small sphere below its pivot overlaps more than one
		// collider; IsJump is the airborne flag.
		if (Physics.OverlapSphere(transform.position - new Vector3(0, 0.5f, 0), 0.1f).Length > 1) 
			anim.SetBool("IsJump", false);
		else anim.SetBool("IsJump", true);

		if (BotType == "agressive") {
			if (!anim.GetBool("IsJump")) {
				if (anim.GetBool("IsHit")) CanAttack();
				else CanNotAttack();
			} else CanNotAttack();
		}
	}

	private void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == "Door") {
			other.gameObject.GetComponent<Animator>().SetBool("IsOpen", true);
		}
	}

	private void OnTriggerExit(Collider other) {
		if (other.gameObject.tag == "Door") {
			other.gameObject.GetComponent<Animator>().SetBool("IsOpen", false);
		}
	}

	void NextPoint() {
		int current = 0;
		// If MovePoint is not in Points (start, after fleeing or following), current stays 0 and the
		// route resumes at Points[1].
		for (int i = 0; i < Points.Length; i++) if (Points[i] == MovePoint) { current = i; break; }
		if (current + 1 < Points.Length) MovePoint = Points[current + 1];
		else MovePoint = Points[0];
	}

	void Attack() {
		attack_timer -= Time.deltaTime;
		// While attack is nonzero, IsHit is raised at most once per AttackRate seconds; when
		// attack is zero the flag is cleared every frame.
		if (attack != 0 && attack_timer <= 0) {
			attack_timer = WeaponObject.GetComponent<Weapon>().AttackRate;

			anim.SetBool("IsHit", true);
		} else if (attack == 0) {
			anim.SetBool("IsHit", false);
		}

		if (old_is_walk != anim.GetBool("IsWalk")) EndAttack();
	}

	void CallPolice(GameObject new_follow) {
		// RunTimer drops by frame time on each call. While it is not negative, the bot targets its
		// own spot and points every police bot at the hitter. After that, it flees to a random
		// diagonal 25 units from the hitter on each axis.
		if (RunTimer >= 0) {
			MovePoint = new Vector2(transform.position.x, transform.position.z);
			Citizen[] Citizens = FindObjectsOfType<Citizen>();
			for (int i = 0; i < Citizens.Length; i++) 
				if (Citizens[i].BotType == "police") {
					Citizens[i].followObject = new_follow;
				}
		} else {
			bool plus_z = false, plus_x = false;
			if (Random.Range(0, 2) == 1) plus_z = true;
			if (Random.Range(0, 2) == 1) plus_x = true;
			MovePoint = new Vector2(new_follow.transform.position.x, new_follow.transform.position.z);
			if (plus_z) MovePoint += new Vector2(0, 25);
			else MovePoint += new Vector2(0, -25);
			if (plus_x) MovePoint += new Vector2(25, 0);
			else MovePoint += new Vector2(-25, 0);
		}
		RunTimer -= Time.deltaTime;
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
}
