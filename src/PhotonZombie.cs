/*
 * Runs an enemy whose AI executes only on its Photon owner; other clients disable its NavMeshAgent
 * and only show it. Each second there is a one-in-five chance it rerolls between standing still
 * and walking to a random point in a 180 by 180 square, and it chases the local player when a ray
 * reaches them within 50 units. In reach it damages that player, and when local Damage drains its
 * health it is replaced by a ragdoll posed to match and pushed away from the player.
 */
using UnityEngine;

public class PhotonZombie : Photon.MonoBehaviour
{
	bool isMine = false;

	Vector3 rndPoint;
	Animator anim;
	NavMeshAgent agent;
	public int state;
	float _t = 0;
	bool isFindPlayer = false;
	float _attack = 0;
	Transform player;
	public AudioClip[] snd;
	float _rndT = 0;

	public void Awake()
	{
		if (photonView.isMine)
		{
			isMine = true;
		}
		StartSettings();
	}
	public void Update()
	{
		if (isMine)
			UpdateZ();
	}

	void StartSettings()
	{
		player = GameController.Instance.player.transform;
		state = 0;
		anim = GetComponent<Animator>();
		agent = GetComponent<NavMeshAgent>();
		if (!isMine)
			agent.enabled = false;

		GetComponent<AudioSource>().clip = snd[Random.Range(0, snd.Length)];
		GetComponent<AudioSource>().Play();
		// Instances spawned higher than 4 units are removed immediately.
		if (transform.position.y > 4)
			Destroy(gameObject);
	}
	void CheckFar()
	{
		// Beyond 50 units the zombie is destroyed over the network and the player's zombie count
		// drops.
		if (Vector3.Distance(transform.position, player.position) > 50)
		{
			PhotonPController.Instance.zombieNum--;
			PhotonNetwork.Destroy(gameObject);
		}
	}
	void UpdateZ()
	{
		_t += Time.deltaTime;
		if (_t > 1)
		{
			_t = 0;
			if (UnityEngine.Random.Range(0, 5) == 0)
			{
				CheckFar();
				state = Random.Range(0, 2);
				switch (state)
				{
				case 0:
					isFindPlayer = false;
					agent.speed = 0;
					break;
				case 1:
					agent.speed = 3;
					break;
				default:
					agent.speed = 0;
					break;
				}
				rndPoint = new Vector3(Random.Range(-90f, 90f), 1, Random.Range(-90f, 90f));
				isFindPlayer = FindPlayer();
				if (isFindPlayer)
				{
					state = 2;
					agent.speed = 4.5f;
					// Half of the chases also get 0 to 3 seconds of heading to the random point
					// before turning on the player.
					if (Random.Range(0, 2) == 0)
					{
						_rndT = Random.Range(0, 4);
					}
				}
			}
		}
		if (_rndT > 0)
			_rndT -= Time.deltaTime;

		anim.SetInteger("AnimState", state);
		if (isFindPlayer)
		{
			_attack += Time.deltaTime;
			// Bites at most every 0.35 s, only within 1.75 units, and each bite removes 0.2
			// health.
			if ((_attack > 0.35f)&&(Vector3.Distance(transform.position, player.position) < 1.75f))
			{
				GameController.Instance.player.GetComponent<PhotonPController>().Damage(0.2f, 0);
				_attack = 0;
				Debug.Log("---");
			}
			if (_rndT > 0)
			{
				agent.SetDestination(rndPoint);
			}
			else
				agent.SetDestination(player.position);
		}
		else
		if (state > 0)
			agent.SetDestination(rndPoint);
	}
	bool FindPlayer()
	{
		bool b = false;
		RaycastHit hit;
		// Chasing needs line of sight: the first collider the ray hits must be tagged Player.
		if (Physics.Raycast(transform.position, player.position - transform.position, out hit))
		{
			if (hit.collider.tag == "Player")
			{
				if (hit.distance < 50)
					b = true;
			}
		}
		return b;
	}
	void Damage(float force)
	{
		health -= force;
		if (health <= 0)
		{
			Death(force);
		}
	}
	public GameObject doll;
	void Death(float force)
	{
		GameObject o = (GameObject)Instantiate(doll, transform.position, transform.rotation);
		FromTo(transform, o.transform, force);
		Destroy(gameObject);

	}
	/// <summary>
	/// Walks both hierarchies in parallel by child index, so the doll must mirror the zombie's bone
	/// layout. Each rigidbody gets an impulse of force times 20 along the direction from the player
	/// to the zombie.
	/// </summary>
	void FromTo(Transform t1, Transform t2, float force)
	{
		for (int i = 0; i < t1.childCount; i++)
		{
			t2.GetChild(i).position = t1.GetChild(i).position;
			t2.GetChild(i).rotation = t1.GetChild(i).rotation;
			Rigidbody body = t2.GetChild(i).GetComponent<Rigidbody>();
			if(body!=null)
			{
				body.tag = "ZDoll";
				body.AddForceAtPosition(force * (transform.position - player.position).normalized * 20, transform.position, ForceMode.Impulse);
			}
			if (t1.GetChild(i).childCount > 0)
			{
				FromTo(t1.GetChild(i), t2.GetChild(i), force);
			}
		}
	}
	float health = 1;
}
