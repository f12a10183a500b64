// Stand-in for the project's ad facade over an ad service: it says on the console what it would show.
using UnityEngine;

public class AdsManager : SingletonBehaviour<AdsManager>
{
	public enum AdsPos { MainMenu, FreeGames }

	public void showAds(AdsPos pos)
	{
		Debug.Log("Ad: " + pos);
	}
}
