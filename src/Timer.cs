using UnityEngine;

/// <summary>
/// Counts the round's time while a game runs; the score is the stars earned against the level's
/// target time.
/// </summary>
public class Timer : MonoBehaviour
{
	[HideInInspector]
	public float guiTime;

	/// <summary>
	/// 3 stars within the target time, 2 within one and a half times it, else 1.
	/// </summary>
	public int score
	{
		get
		{
			float target = GameManager.instance.targetTimes[GameManager.instance.currentLevel];
			if (guiTime <= target)
				return 3;
			return guiTime <= target * 1.5f ? 2 : 1;
		}
	}

	void Awake()
	{
		GameManager.OnGameStart += OnGameStart;
	}

	void OnDestroy()
	{
		GameManager.OnGameStart -= OnGameStart;
	}

	void Start()
	{
		GUIController.instance.timer = this;
	}

	void OnGameStart()
	{
		guiTime = 0;
	}

	void Update()
	{
		if (GameManager.instance.inGame && !GameManager.instance.gameEnded)
			guiTime += Time.deltaTime;
	}
}
