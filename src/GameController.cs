/*
 * Scene singleton tying the local player, UI texts and canvases to a pview list of player and bot
 * PhotonViews. Calls carrying view IDs, such as damage, shots and weapon changes, act on every
 * list entry whose viewID matches, so the list must be filled first by LoadPlayerNames or Add.
 * Damage credits a kill to the shooter's owner when the target's health reaches zero or less, and
 * the scoreboard is filled from the same list. On PC it locks the cursor and maps the left mouse
 * button to the player's shooting.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameController : MonoBehaviour {

    static GameController _instance;
    /// <summary>
    /// Set in Awake, so it is null for callers that run before any GameController has woken; a
    /// second instance replaces the first.
    /// </summary>
    public static GameController Instance { get { return _instance; } }

    public Canvas canvasLive,canvasDeath;
    public GameObject canvasPause;
   


    public Text[] p_namses;
    public Text[] p_kills;

    public bool isPC = false;
    

	public void SetLive(bool isLive)
    {
        canvasLive.enabled = isLive;
        canvasDeath.enabled = !isLive;

    }

    public void UpdateScores()
    {
        // Blanks all eight rows first so entries that left disappear; both text arrays need at
        // least eight elements and pview at most eight entries.
        for (int i = 0; i < 8; i++)
        {
            p_namses[i].text = string.Empty;
            p_kills[i].text = string.Empty;
        }

        for (int i = 0; i < pview.Count; i++)
        {
            // Row order follows pview order, which LoadPlayerNames sets to bots first and the
            // local player last.
            p_namses[i].text = pview[i].owner.name;
            p_kills[i].text = pview[i].owner.GetScore().ToString();


        }
    }

    public GameObject decal;
    public GameObject[] respawns;

    [SerializeField]
    public List<PhotonView> pview;

    void Awake()
    {
        _instance = this;
        if (isPC)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

    }

    public void SetPlayerShoot(bool isShoot)
    {
        this.player.GetComponent<PhotonPController>().SetShoot(isShoot);
    }

    public GameObject hitSmoke;

	// Use this for initialization
	void Start () {
        // GetNewPosition draws from this list, so the scene needs at least one Respawn-tagged
        // object.
        respawns = GameObject.FindGameObjectsWithTag("Respawn");

	}
	
	// Update is called once per frame
	void Update () {




        if (isPC)
        {
            if (Input.GetMouseButtonDown(0))
            {
                SetPlayerShoot(true);
            }
            if (Input.GetMouseButtonUp(0))
            {
                SetPlayerShoot(false);
            }
        }
	}

    public void Add(PhotonView pv)
    {

        pview.Add(pv);
    }
    public void LoadPlayerNames()
    {
        // The list is rebuilt from scratch each call; bots without a PhotonView are left out.
        pview.Clear();
        GameObject[] bots = GameObject.FindGameObjectsWithTag("Bot");
        foreach (var b in bots)
        {
            PhotonView PV = b.GetComponent<PhotonView>();
            if (PV != null)
            {
               
                pview.Add(PV);
            }
           
        }

        PhotonView PVpl = PhotonView.Get(player);
        pview.Add(PVpl);
       

        foreach (var pv in pview)
        {
            // The local player gets no overhead label; every other entry needs a child named pName
            // with a TextMesh.
            if (pv != PVpl)
            {
                TextMesh pName = pv.transform.FindChild("pName").GetComponent<TextMesh>();
                pName.text = pv.owner.name;
            }
        }
  


    }


    public GameObject player;
    public Text[] weaponAmmo;
    public Image damageImage;

    public Text panelInfo;
    public Text playerHealth;
    public Text playerScore;

    public void BulletHit(Vector3 pos, Vector3 normal)
    {
        // Effects are skipped beyond 100 units from the camera.
        if (Vector3.Distance(pos, Camera.main.transform.position) < 100)
        {
            Quaternion rot = Quaternion.LookRotation(normal);
            Instantiate(hitSmoke, pos, rot);
            // The decal is pushed 0.05 units along the normal so it sits just above the hit
            // surface.
            Instantiate(decal, pos + normal.normalized * 0.05f, rot);
        }
    }

    public void Damage(float force, int toId,int fromId)
    {
        foreach (var pv in pview)
        {
            if (pv.viewID == toId)
            {
                var pc = pv.gameObject.GetComponent<PhotonPController>();
                
                if (pc.canDeath)
                {
                    
                    pc.Damage(force, fromId);

                    // Checked after applying damage, so only a hit that leaves health at or below
                    // zero on a target whose canDeath was true awards the kill; each view with ID
                    // fromId gets one point.
                    if (pc.health <= 0)
                    {
                        foreach (var pv2 in pview)
                        {
                            if (pv2.viewID == fromId)
                            {
                                
                                pv2.owner.AddScore(1);
                            }
                        }
                    }
                }
            }
        }
    }

    public void AddScoreToPlayer(int pID)
    {
        foreach (var pv in pview)
        {
            if (pv.viewID == pID)
            {
                 pv.RPC("ScoreUpdate", PhotonTargets.All, 0);
            }
        }
    }

    public void Shoot(int typeId, int fromID)
    {
        foreach (var pv in pview)
        {
            if (pv.viewID == fromID)
            {
                // SendMessage reaches any component on that object with a Shoot3rd method.
                pv.transform.gameObject.SendMessage("Shoot3rd", typeId);
            }
        }

    }

    public void ChangeWeapon(int weaponId, int fromID)
    {
        foreach (var pv in pview)
        {
            if (pv.viewID == fromID)
            {
                pv.transform.gameObject.SendMessage("SetWeaponId", weaponId);
            }
        }

    }


    public void SetWeaponId(int id)
    {
        player.SendMessage("SetWeaponId", id);
    }

    public Vector3 GetNewPosition()
    {
        return respawns[Random.Range(0, respawns.Length)].transform.position;
    }

    public void UpdateAmmoText(int AMMO_GUN, int AMMO_PISTOL, int AMMO_AUTO)
    {
        // Slot 0 is pistol, 1 gun, 2 automatic, with magazines of 10, 8 and 30.
        weaponAmmo[1].text = AMMO(AMMO_GUN,8);
        weaponAmmo[0].text = AMMO(AMMO_PISTOL,10);
        weaponAmmo[2].text = AMMO(AMMO_AUTO,30);
    }

    string AMMO(int total, int mag)
    {
        // Shows the partial magazine over rounds in full magazines: 23 with a magazine of 10 gives
        // t = 20 and "3/20".
        int t = (total / mag) * mag;
        return (total%mag).ToString() + "/" + t.ToString();
    }

    public void UpdGUI(float health, int score)
    {

        // Health from 0 to 1 is shown as a truncated percentage, e.g. 0.857 gives 85.
        playerHealth.text = "HEALTH : "+((int)(health*100)).ToString();
        playerScore.text = "KILLS : "+score.ToString();
    }

    public void ButtonPause()
    {
        canvasPause.SetActive(true);
        ads.ShowAd();
    }

    public Ads ads;

    public void Exit()
    {
        Application.Quit();
    }

    public GameObject panelWait;

    public void ShowWaitMenu()
    {
        panelWait.SetActive(true);
    }
    public void HideWaitMenu()
    {
        panelWait.SetActive(false);
    }

}
