using UnityEngine;
using System;

/// <summary>
/// Game state and per-car progress. Results are stored as [car][level]; a level is unlocked when
/// its levelsUnlocked value is 1, and level 0, the tutorial, starts unlocked.
/// </summary>
public class GameManager : SingletonBehaviour<GameManager>
{
	public static event Action OnGameStart;
	public static event Action<bool> OnGameEnd;
	public static event Action OnPause;
	public static event Action OnResume;
	public static event Action OnShowContinue;
	public static event Action OnResumeFromContinue;

	// Baby and kids continue for free; normal pays for a continue.
	public enum GameModes
	{
		baby,
		kids,
		normal
	}

	[Serializable]
	public class Settings
	{
		public bool muteFX;
		public int sensitivity = 5;
	}

	public int levels = 4;
	public int cars = 1;
	public float[] targetTimes;
	public Settings settings = new Settings();
	public GameModes selectedMode = GameModes.normal;
	public int crashProtectionsFromMode;
	public CarLevelSetup.CarAIStart carAIStart;

	[HideInInspector]
	public int currentLevel;
	[HideInInspector]
	public int selectedCar;
	[HideInInspector]
	public bool crashProtectionBought;
	[HideInInspector]
	public bool inGame;
	[HideInInspector]
	public bool gameEnded;
	[HideInInspector]
	public bool win;

	[HideInInspector]
	public int[][] levelsUnlocked;
	[HideInInspector]
	public int[][] levelScores;
	[HideInInspector]
	public int[][] levelStars;
	[HideInInspector]
	public float[][] levelTimes;

	void Awake()
	{
		levelsUnlocked = new int[cars][];
		levelScores = new int[cars][];
		levelStars = new int[cars][];
		levelTimes = new float[cars][];
		for (int car = 0; car < cars; car++)
		{
			levelsUnlocked[car] = new int[levels];
			levelsUnlocked[car][0] = 1;
			levelScores[car] = new int[levels];
			levelStars[car] = new int[levels];
			levelTimes[car] = new float[levels];
		}
	}

	public void StartGame()
	{
		inGame = true;
		gameEnded = false;
		win = false;
		Time.timeScale = 1;
		if (OnGameStart != null)
			OnGameStart();
	}

	public void Pause()
	{
		Time.timeScale = 0;
		if (OnPause != null)
			OnPause();
	}

	public void Resume()
	{
		Time.timeScale = 1;
		if (OnResume != null)
			OnResume();
	}

	/// <summary>
	/// A win keeps the best (lowest) time and the higher score and stars from the GUI's timer, and
	/// unlocks the next level; a loss records nothing.
	/// </summary>
	public void GameOver(bool win)
	{
		gameEnded = true;
		this.win = win;
		if (win)
		{
			Timer timer = GUIController.instance.timer;
			int score = timer.score;
			if (levelTimes[selectedCar][currentLevel] == 0 || timer.guiTime < levelTimes[selectedCar][currentLevel])
				levelTimes[selectedCar][currentLevel] = timer.guiTime;
			levelScores[selectedCar][currentLevel] = Math.Max(levelScores[selectedCar][currentLevel], score);
			levelStars[selectedCar][currentLevel] = Math.Max(levelStars[selectedCar][currentLevel], score);
			if (currentLevel + 1 < levels)
				levelsUnlocked[selectedCar][currentLevel + 1] = 1;
		}
		if (OnGameEnd != null)
			OnGameEnd(win);
	}

	/// <summary>
	/// Called when the player's vehicle crashes.
	/// </summary>
	public void ShowContinue()
	{
		if (OnShowContinue != null)
			OnShowContinue();
	}

	public void ResumeFromContinue()
	{
		gameEnded = false;
		if (OnResumeFromContinue != null)
			OnResumeFromContinue();
	}
}
