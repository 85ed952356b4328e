/*
 * Shows the stored player name and day record from PlayerPrefs, tracks edits through UpdateName,
 * and saves the name only when loading the "online" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
	public Text txtName;
	string playerName;
	public Text recordDAY;
	int day;
	void Start ()
	{


		day = PlayerPrefs.GetInt ("days", 0);

		// "null" is the literal text shown when no name is stored.
		playerName = PlayerPrefs.GetString ("playerName", "null");
		txtName.text = playerName;
		recordDAY.text = day.ToString();
	}


	public void LoadGameScene()
	{
		PlayerPrefs.SetString ("playerName", playerName);
		SceneManager.LoadScene("online");
	}


    public void UpdateName()
    {
        Debug.Log("Name is Changed");
        playerName = txtName.text;
    }
	
}
