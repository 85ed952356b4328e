// Stand-in for the Unity Ads service (UnityEngine.Advertisements): no ad network. A placement is
// ready unless a test says otherwise; Show prints the ad it would play.
using System;

namespace UnityEngine.Advertisements;

public static class Advertisement
{
    public static bool ready = true;
    public static bool IsReady(string placementId) => ready;
    public static void Show(string placementId) => Console.WriteLine("Ad shown: " + placementId);
}
