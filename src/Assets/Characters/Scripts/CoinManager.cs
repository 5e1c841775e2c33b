using UnityEngine;
using System.Collections;

/// <summary>
/// The GameManager is cached in a static field shared by every coin.
/// </summary>
public class CoinManager : MonoBehaviour {
	
	public static GameManager gameManager;
	// Use this for initialization
	IEnumerator Start () {
		// wait for it!
		while(GameManager.instance == null) { yield return null; }
		// now everything is loaded
		if (gameManager == null)
		{
			gameManager = GameManager.instance;				
		}
	}
	
	private void RecycleCoin () {
		// Start may not have found the GameManager yet; while it is null the coin is neither
		// counted nor recycled.
		if (gameManager == null) {
			gameManager = GameManager.instance;
		}
		if (gameManager != null)
		{
			gameManager.AddInGameCoins(1);
			gameObject.Recycle();
		}
	}
}
