/*
 * Drives a networked first-person character. On the locally owned instance it reads number keys to
 * pick one of four weapons, fires while a shoot flag is set, raycasts from the screen centre, and
 * broadcasts shots, hits and bot damage through PhotonView RPCs. Remote copies only replay shots
 * through Shoot3rd and clear the attack animation two frames later. Every copy turns the distance
 * moved since the last saved position into a forward speed for the Animator. Damage lowers health
 * within 0..1; at zero, a respawn moves the owner to a new point, grants two seconds of forced
 * full health, and resets health on all clients with the SetHealth RPC.
 */
using UnityEngine;
using System.Collections;

public class PhotonPController : MonoBehaviour
{
    /// <summary>
    /// Position at the end of the previous Update; UpdateAnimation and ApplySynchronizedValues
    /// divide the change by Time.deltaTime to get a velocity.
    /// </summary>
    Vector3 m_LastPosition;
	Vector3 m_LastRotation;
    PhotonView m_PhotonView;
    PhotonTransformView m_TransformView;
    float m_CurrentTurnSpeed;

	public int score;

	/// <summary>
	/// Seconds left of the red damage overlay; each accepted hit sets it to 1, and only the owner
	/// counts it down.
	/// </summary>
	float _damageTime = 0;
	Animator anim;

	int currentWeaponId = 1;


	public GameObject blood;
	/// <summary>
	/// Cooldown in seconds before the next shot; while it is above zero ShootUpdate fires nothing,
	/// and when it runs out the Attack animator value is cleared.
	/// </summary>
	float _attack = 0;
	/// <summary>
	/// Animator Attack value: 0 when idle, otherwise the weapon id 1..4 that fired last.
	/// </summary>
	int attackState = 0;
	/// <summary>
	/// Weapon models indexed by id minus one; SetWeaponId shows only the matching entry.
	/// </summary>
	public GameObject[] weapons;

	/// <summary>
	/// Set on the owner's first active Update so that Activate is sent a single time.
	/// </summary>
	bool isEnabled = false;

	/// <summary>
	/// Full health is 1 and death comes at 0; Damage subtracts the hit force directly, so a zombie
	/// bite of 0.2 removes a fifth of it.
	/// </summary>
	public float health = 1;

	/// <summary>
	/// The local player's controller.
	/// </summary>
	public static PhotonPController Instance { get { return GameController.Instance.player.GetComponent<PhotonPController>(); } }

	public AudioSource sndITEMS;
	public int zombieNum;

	/// <summary>
	/// Pushes the three counters to the HUD in the order gun, pistol, auto.
	/// </summary>
	public void UpdateAMMO()
	{
		GameController.Instance.UpdateAmmoText(AMMO_GUN, AMMO_PISTOL, AMMO_AUTO);
	}

	public void UpdGUI()
	{
		m_player.UpdateGUI();
	}

	/// <summary>
	/// The Animator sits on the child named charactergg. The character starts with weapon 3, which
	/// spends AMMO_PISTOL.
	/// </summary>
	void Start ()
	{ 
		m_PhotonView = GetComponent<PhotonView>();
		m_TransformView = GetComponent<PhotonTransformView>();
		anim = transform.FindChild("charactergg").GetComponent<Animator>();
        m_player = GetComponent<Player>();
        SetWeaponId(3);
	}

    /// <summary>
    /// Weapon ids are 1-based: id 3 activates weapons[2] and deactivates every other entry, and an
    /// id outside 1..weapons.Length hides all of them.
    /// </summary>
    public void SetWeaponId(int id)
	{
		currentWeaponId = id;
        for (int i = 0; i < weapons.Length; i++)
        {
            if (i == id-1)
            {
                weapons[i].SetActive(true);
            }
            else
            {
                weapons[i].SetActive(false);
            }
        }
	}
    Player m_player;

	/// <summary>
	/// Nothing runs while canMove is false, which DeathAnim sets during respawn. The owner branch
	/// handles HUD, input, firing and the damage overlay; the remote branch only times out replayed
	/// shot animations.
	/// </summary>
	void Update ()
	{
        if (canMove)
        {
            if (m_PhotonView.isMine == true)
            {
                // Refreshes the HUD every third frame rather than every frame.
                if ((Time.frameCount % 3) == 0)
                {
                    m_player.UpdateGUI();
                }
                // set this player playable in unity
                if (isEnabled == false)
                {
                    isEnabled = true;
                    SendMessage("Activate");
                }

                ResetSpeedValues();

                if (_attack > 0)
                {
                    _attack -= Time.deltaTime;
                    if (_attack <= 0)
                    {
                        if (attackState != 0)
                        {
                            attackState = 0;
                            anim.SetInteger("Attack", attackState);
                        }
                    }
                }
                // WeaponShot sets Attack after this check, so on the owner a nonzero value lasts
                // one Update before it is reset here.
                if (anim.GetInteger("Attack") > 0)
                {
                    anim.SetInteger("Attack", 0);
                }

                ShootUpdate();

                // The keys are polled while held, so a held key reselects its weapon every frame;
                // with several keys down, the highest number wins because it is checked last.
                if (Input.GetKey(KeyCode.Alpha1))
                {
                    SetWeaponId(1);
                }
                if (Input.GetKey(KeyCode.Alpha2))
                {
                    SetWeaponId(2);
                }
                if (Input.GetKey(KeyCode.Alpha3))
                {
                    SetWeaponId(3);
                }
                if (Input.GetKey(KeyCode.Alpha4))
                {
                    SetWeaponId(4);
                }

                if (_damageTime > 0)
                {
                    _damageTime -= Time.deltaTime;
                    if (!GameController.Instance.damageImage.enabled)
                        GameController.Instance.damageImage.enabled = true;

                    // The overlay alpha is the remaining time capped at 1 and then halved: with
                    // 0.4 s left the image is red at alpha 0.2, and it is hidden once the timer
                    // reaches zero.
                    float alpha = (_damageTime > 1) ? 1 : _damageTime;
                    GameController.Instance.damageImage.color = new Color(1, 0, 0, alpha / 2);
                    if (_damageTime <= 0)
                    {
                        GameController.Instance.damageImage.enabled = false;
                    }
                }
            }
            else
            {
                // This counts frames, not seconds: Shoot3rd sets 2, so a remote copy clears its
                // Attack state on the second Update after the shot.
                if (_shootTime3d > 0)
                {
                    _shootTime3d--;
                    if (_shootTime3d == 0)
                    {
                        attackState = 0;
                        anim.SetInteger("Attack", attackState);
                    }
                }
            }


            // Runs for owner and remote copies alike, before the saved position is overwritten, so
            // the delta covers the movement since the previous Update.
            UpdateAnimation();

            SaveLastPosition();
			SaveLastRotation();
		}
	}
    public void SaveLastPosition()
	{
		m_LastPosition = transform.position;
	}
    public void SaveLastRotation()
    {
        m_LastRotation = transform.rotation.eulerAngles;
    }

    /// <summary>
    /// While this is true, the owner fires again each time the cooldown expires.
    /// </summary>
    bool isShoot = false;
    public void SetShoot(bool isOn)
    {
        isShoot = isOn;
    }
	void ShootUpdate()
	{
        if ((isShoot)&&( _attack <= 0))
        {
            WeaponShot();
        }
	}

    public int AMMO_PISTOL = 9999;
    public int AMMO_GUN = 9999;
    public int AMMO_AUTO = 9999;

	/// <summary>
	/// Each case sets the cooldown, the Attack value and the ray profile (damage, range, spread);
	/// the pistol, for example, deals 0.15 over 200 units with 0.01 spread every 0.25 s. With an
	/// empty magazine no shot fires and no cooldown is set, so ShootUpdate retries every frame
	/// while isShoot holds.
	/// </summary>
	void WeaponShot()
	{
		switch (currentWeaponId)
		{
		case 1:
			shot_axe.Play();
			_attack = 0.35f;
			attackState = 1;
			anim.SetInteger("Attack", attackState);
			Attack(0.85f, 3f, 0f);
			break;
		case 2:
				if (AMMO_GUN > 0)
				{
					AMMO_GUN--;
					Fire();
					shot.Play();
					_attack = 0.35f;
					attackState = 2;
					anim.SetInteger("Attack", attackState);
					// Five separate rays, each with its own random spread and its own Shoot RPC.
					Attack(0.2f, 70f, 0.1f);
					Attack(0.2f, 70f, 0.1f);
					Attack(0.2f, 70f, 0.1f);
					Attack(0.2f, 70f, 0.1f);
					Attack(0.2f, 70f, 0.1f);
				}
			break;
		case 3:
				if (AMMO_PISTOL > 0)
				{
					AMMO_PISTOL--;
				Fire();
				shot_pist.Play();
				_attack = 0.25f;
				attackState = 3;
				anim.SetInteger("Attack", attackState);
				Attack(0.15f, 200f, 0.01f);
				}
			break;
			case 4:
				if (AMMO_AUTO > 0)
				{
					AMMO_AUTO--;
				Fire();
				shot_auto.Play();
				_attack = 0.12f;
				attackState = 4;
				anim.SetInteger("Attack", attackState);
				Attack(0.1f, 200f, 0.02f);
				}
			break;
		default:
			break;
		}
		GameController.Instance.UpdateAmmoText(AMMO_GUN, AMMO_PISTOL, AMMO_AUTO);
	}
	string	AMMO(int total, int mag)
	{
		int i = total / mag * mag;
		return (total % mag).ToString() + "/" + i.ToString();
	}
	bool isFire = false;
	/// <summary>
	/// isFire keeps to one muzzle-flash coroutine at a time; calls during the 0.05 s flash are
	/// ignored.
	/// </summary>
	void Fire()
	{
		if (isFire == false)
			StartCoroutine("FireC");
	}
	public GameObject[] FIRES;
	IEnumerator FireC()
	{
		isFire = true;
		FIRES[1].SetActive(true);
		yield return new WaitForSeconds(0.05f);
		FIRES[1].SetActive(false);
		isFire = false;
	}
    /// <summary>
    /// force is the health removed, dist the ray length and avr the spread. The spread adds a
    /// random unit vector scaled by 0..avr to the centre-of-screen ray direction, so avr 0.1 tilts
    /// the aim by at most a tenth of a unit.
    /// </summary>
    void Attack(float force, float dist, float avr)
	{
		Vector3 r = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		r.Normalize();
		// Sent once per call even when the ray hits nothing; non-owner copies pass it on to
		// GameController.Shoot.
		m_PhotonView.RPC("Shoot", PhotonTargets.All, currentWeaponId, m_PhotonView.viewID);
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
		ray.direction += r * Random.Range(0.0f, avr);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, dist))
		{
			// Player.Awake tags remote player copies Bot. They take damage through the DamageBot
			// RPC and get blood spawned locally; any other surface gets a BulletHit effect on all
			// clients.
			if (hit.collider.tag == "Bot")
			{
				PhotonView view = PhotonView.Get(hit.collider.gameObject);
                m_PhotonView.RPC("DamageBot", PhotonTargets.All, force, view.viewID, m_PhotonView.viewID);
				Instantiate(blood, hit.point, Quaternion.LookRotation(hit.normal));
			}
			else
				m_PhotonView.RPC("BulletHit", PhotonTargets.All, hit.point, hit.normal);
			// Also sends Damage straight to the hit object, so local receivers with a one-argument
			// Damage, such as PhotonZombie, lose health; objects without a receiver are skipped.
			hit.collider.gameObject.SendMessage("Damage", force, SendMessageOptions.DontRequireReceiver);
		}
	}

	int _shootTime3d = 0;
	/// <summary>
	/// Replays another player's shot on this copy: it plays the sound and flash, sets the Attack
	/// animation and shows the matching weapon, with no raycast and no ammo spent. A typeId outside
	/// 1..4 only arms the two-frame timer.
	/// </summary>
	public void Shoot3rd(int typeId)
	{
		_shootTime3d = 2;
		if (typeId == 1)
		{
			shot_axe.Play();
			attackState = 1;
			anim.SetInteger("Attack", attackState);
			SetWeaponId(1);
		}
		if (typeId == 2)
		{
			shot.Play();
			Fire();
			attackState = 2;
			anim.SetInteger("Attack", attackState);
			SetWeaponId(2);
		}
		if (typeId == 3)
		{
			shot_pist.Play();
			Fire();
			attackState = 3;
			anim.SetInteger("Attack", attackState);
			SetWeaponId(3);
		}
		if (typeId == 4)
		{
			shot_auto.Play();
			Fire();
			attackState = 4;
			anim.SetInteger("Attack", attackState);
			SetWeaponId(4);
		}
	}
	/// <summary>
	/// Damage is ignored during god mode (canDamaged false), once death has started (canDeath
	/// false) and at zero health. Health is clamped to 0 before Death runs, and the sound and
	/// overlay still play on the killing hit.
	/// </summary>
	public void Damage(float force, int fromId)
	{
		if ((canDamaged)&&(canDeath)&&(health > 0))
		{
			health -= force;
			if (health <= 0 && canDeath)
			{
				health = 0;
				Death();
			}

            if (m_PhotonView.isMine)
                m_player.UpdateGUI();

			sndDAMAGE.Play();
			_damageTime = 1.0f;
		}
	}
	public AudioSource shot_axe;
	public AudioSource shot;
	public AudioSource shot_pist;
	public AudioSource shot_auto;
	public AudioSource sndDAMAGE;
	public GameObject doll;
	/// <summary>
	/// Freezes the character and clears Attack. On the owner it also moves to a new spawn point
	/// with a random yaw and starts god mode; SetHealth then restores health, canMove and canDeath
	/// on every client.
	/// </summary>
	IEnumerator DeathAnim()
	{
        canDeath = false;
        canMove = false;


        anim.SetInteger("Attack", 0);
		if (m_PhotonView.isMine)
		{
			GameController.Instance.SetLive(false);
			GodMode();
			transform.position = GameController.Instance.GetNewPosition();
			transform.rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
			GameController.Instance.SetLive(true);
			m_PhotonView.RPC("SetHealth", PhotonTargets.All, 1);
		}
		yield return null;
	}

  
	/// <summary>
	/// canDeath stops the respawn coroutine from starting twice.
	/// </summary>
	void Death()
	{
		if (canDeath)
		{
			canDeath = false;
			StartCoroutine("DeathAnim");
		}
	}


   
    /// <summary>
    /// DeathAnim turns these off, and the SetHealth RPC in Player turns canMove and canDeath back
    /// on.
    /// </summary>
    public bool canMove = true;
    public bool canDamaged = true;
    public bool canDeath = true;

	/// <summary>
	/// Hands PhotonTransformView a velocity and a yaw rate in degrees per second, taken from the
	/// change since the last saved position and rotation.
	/// </summary>
	private void ApplySynchronizedValues()
	{
		Vector3 deltaPos = transform.position - m_LastPosition;
        deltaPos = deltaPos / Time.deltaTime;
        m_CurrentTurnSpeed = ((transform.rotation.eulerAngles - m_LastRotation) / Time.deltaTime).y;
        m_TransformView.SetSynchronizedValues(deltaPos, m_CurrentTurnSpeed);
	}
	private void ResetSpeedValues()
	{
		m_CurrentTurnSpeed = 0;
	}

	float speed = 0;

	/// <summary>
	/// Moves the frame's displacement into local space and takes its z as forward speed. Below 0.1
	/// units/s, Speed decays by 10% per frame; otherwise it climbs 5 per second in the direction of
	/// travel, capped at ±1. At 60 fps it rises by about 0.083 per frame and reaches 1 after 12
	/// frames.
	/// </summary>
	void UpdateAnimation()
	{
		Vector3 deltaPos = transform.position - m_LastPosition;
		deltaPos = deltaPos / Time.deltaTime;
		deltaPos = transform.InverseTransformVector(deltaPos);
		float forwardSpeed = deltaPos.z;

		if (Mathf.Abs(forwardSpeed) < 0.1f)
		{
			speed *= 0.9f;
		}
		else
		{
			speed += Time.deltaTime * 5.0f * Mathf.Sign(forwardSpeed);
			if (Mathf.Abs(speed) > 1f)
			{
				speed = Mathf.Sign(forwardSpeed) * 1.0f;
			}

		}
		anim.SetFloat("Speed", speed);
	}

	public void GodMode()
	{
		StartCoroutine("DelayDamage");
	}
	/// <summary>
	/// For about two seconds it keeps canDamaged false and sets health back to 1 every frame.
	/// </summary>
	IEnumerator DelayDamage()
	{
		canDamaged = false;
		float t = 2;
		while (t > 0)
		{
			health = 1;
			yield return null;
			t -= Time.deltaTime;
		}
		canDamaged = true;
	}
}
