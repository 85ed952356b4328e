/*
 * In game scenes it shows a video ad at start and again 120 seconds later, and from 160 seconds on
 * it quits the app whenever focus is lost; in the lobby it only shows one ad after a second.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class Ads : MonoBehaviour {



    void Start ()
    {
        if (!isLobby)
        {
        Invoke("ShowAd", 120);
        ShowAd();
        Invoke("SetExitOnFocusOff", 160);
        }
        else
        {
          Invoke("ShowAd", 1);
        }  
	}

    bool exitOnFocusOff=false;
    void SetExitOnFocusOff()
    {
      exitOnFocusOff=true;
    }

    public void ShowAd()
    {
        
        // The ad is skipped when the video placement isn't ready.
        if (Advertisement.IsReady("video"))
        {
            Advertisement.Show("video");
            Debug.LogWarning("ShowADS");
        }

    }
    
    public bool isLobby=false;
  
    public void OnApplicationFocus(bool focusStatus)
    {

    if (!focusStatus)
    {
     if(exitOnFocusOff){
     Application.Quit();
     }


        
    }
    }
}
