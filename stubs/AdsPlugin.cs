// Stand-in for the AdsPlugin plug-in (interstitial ads): no ad service, it prints what it is asked.
using UnityEngine;

public class AdsPlugin
{
	public static readonly AdsPlugin Instance = new AdsPlugin();

	public void ShowInterstitial()
	{
		Debug.Log("AdsPlugin: show interstitial");
	}
}
