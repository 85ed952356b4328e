/*
 * Sets up each networked player object. The owner tags itself Player, becomes GameController's
 * local player, and broadcasts a name from PlayerPrefs or a generated one, while remote copies are
 * tagged Bot and show a different model. It hosts the RPC endpoints that PhotonPController calls,
 * forwarding shots, hits and damage to GameController and restoring health on respawn.
 */
using UnityEngine;
using UnityEngine.UI;

public class Player : Photon.MonoBehaviour
{
	private bool isPlayer = false;

	public PhotonPController pcontroller;
	public TextMesh textName;
	public Text canvasName;

	public Text ui_Score;
	public Text ui_Health;

	float _tupd = 0;
	public void Awake()
	{
		if (photonView.isMine)
		{
			gameObject.tag = "Player";
			transform.FindChild("charactergg").FindChild("hands").gameObject.SetActive(true);
			isPlayer = true;
			GameController.Instance.player = transform.gameObject;

			string n = PlayerPrefs.GetString("playerName", "");
			Debug.LogWarning(n);
			if (n == string.Empty)
			{
				// A generated name such as USER42_English joins a number 0..98 with the system
				// language.
				n = "USER"+Random.Range(0, 99).ToString()+"_"+Application.systemLanguage.ToString();
			}
			PhotonNetwork.player.name = n;

			GameController.Instance.panelInfo.text = n;


			photonView.RPC("SetName", PhotonTargets.All, n);

			// The owner hides its own floating name tag.
			if (isPlayer)
				canvasName.enabled = false;
			ui_Score = GameController.Instance.playerScore;
			ui_Health = GameController.Instance.playerHealth;

			UpdateGUI();
			GameController.Instance.UpdateAmmoText(pcontroller.AMMO_GUN, pcontroller.AMMO_PISTOL, pcontroller.AMMO_AUTO);
		}
		else
		{
			gameObject.tag = "Bot";
			transform.FindChild("charactergg").FindChild("MH").gameObject.SetActive(true);
		}
		GameController.Instance.Add(photonView);
		GameController.Instance.LoadPlayerNames();
	}

	public void Update()
	{
		_tupd += Time.deltaTime;
		if (_tupd > 5)
		{
			// After the first 5 s the timer restarts at 1.1, so later score reads come about every
			// 3.9 s.
			_tupd = 1.1f;
			pcontroller.score = photonView.owner.GetScore();
		}

		if (Time.frameCount % 3 == 0)
		{
			// Turns visible name tags toward the local player every third frame.
			if (canvasName.enabled == true)
			{
				canvasName.transform.parent.LookAt(GameController.Instance.player.transform.position);
			}
		}
	}

	// The player's own camera, off in the prefab.
	void Activate()
	{
		transform.FindChild("camera").gameObject.SetActive(true);
	}

	public void UpdateGUI()
	{
		if (photonView.isMine)
		{
			GameController.Instance.UpdGUI(pcontroller.health, pcontroller.score);
		}
	}
	[PunRPC]
	void ScoreUpdate(int t)
	{
		// Only the owner adds one point, whatever t is.
		if (photonView.isMine)
		{
			photonView.owner.AddScore(1);
			pcontroller.score = photonView.owner.GetScore();
			UpdateGUI();
		}
	}
	[PunRPC]
	void SetName(string name)
	{
		canvasName.text = name;
	}
	[PunRPC]
	void DamageBot(float force, int toID, int fromID)
	{
		GameController.Instance.Damage(force, toID, fromID);
	}
	[PunRPC]
	void Shoot(int weaponID, int fromID)
	{
		// The sender already played its shot locally, so its own copy skips the RPC and only
		// remote copies forward it.
		if (isPlayer == false)
		{
			GameController.Instance.Shoot(weaponID, fromID);
		}
	}
	[PunRPC]
	void ChangeWeapon(int weaponID, int fromID)
	{
		if (isPlayer == false)
		{
			GameController.Instance.ChangeWeapon(weaponID, fromID);
		}
	}
	[PunRPC]
	void BulletHit(Vector3 pos, Vector3 normal)
	{
		GameController.Instance.BulletHit(pos, normal);
	}

	bool canDeath = true;
	[PunRPC]
	void Death(int t)
	{
	}
	[PunRPC]
	void SetHealth(int t)
	{
		pcontroller.canDeath = true;
		pcontroller.canMove = true;
		pcontroller.health = 1;
	}
}
