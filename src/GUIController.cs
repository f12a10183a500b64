/*
 * Drives the game's menu and in-game panels as one persistent object: each transition hides the
 * panels, shows one, slides its content in, and records what the Escape key should do next.
 * GameManager events (game start, game end, continue offer, resume) reach OnGameStart, GameOver,
 * ShowContinue and ResumeFromContinue, while UI buttons call the public Enter, Leave and Select
 * methods. The shared state is currentMenu, the panel to return to after the shop or settings, and
 * backAction, the delegate that Update runs on Escape; most transitions replace or clear it. Level
 * buttons are gathered from levelGrid once in Start and refreshed from GameManager's per-car
 * arrays whenever the level list opens.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class GUIController : SingletonBehaviour<GUIController> 
{
	/// <summary>
	/// Read in Awake from the same object; its pixelSizeAdjustment converts screen pixels into UI
	/// units for the off-screen start positions in AnimatePanel.
	/// </summary>
	UIRoot uiRoot;
    public GameObject panelChooseRide;
    public GameObject panelChooseMode;
    public GameObject panelLevels;
    public GameObject panelSettings;
    public GameObject panelPause;
    public GameObject panelSummary;
    public GameObject panelSummaryFailed;
    public GameObject panelGame;
    public GameObject panelShop;
    public GameObject panelUnlockLevel;
    public GameObject panelAdNotAvailable;
    public GameObject panelContinue;
    public GameObject panelBuyContinue;
    public GameObject[] panelsHelp;
    public GameObject panelMoreGames;
    public GameObject panelTutorial;
    public GameObject panelFirstSteering;

    /// <summary>
    /// Panel that LeaveShop and LeaveSettings show again; Start ends in EnterChooseRide, which
    /// assigns it.
    /// </summary>
    GameObject currentMenu;
    /// <summary>
    /// Index into panelsHelp of the help page on screen; it wraps around in both directions.
    /// </summary>
    int helpIdx;

    [HideInInspector]
    public bool multiplayerGame;

    /// <summary>
    /// One entry per child of levelGrid; for the button named "Button - Level Select 00" only
    /// parent is filled, and the other fields stay null or empty.
    /// </summary>
    internal class Level
    {
        public GameObject parent;
        public GameObject lockSprite;
        public UILabel score;
        public List<UISprite> stars = new List<UISprite>();
    }
    /// <summary>
    /// Sorted by button name in Start, so a button's index follows its name order ("... 00" before
    /// "... 01"); SelectLevel and PrepareLevelSelection use that index as the level number.
    /// </summary>
    List<Level> levels = new List<Level>();
    public UILabel smallLevel;
    public UILabel bigLevel;
    public UILabel summaryBestTime;
    public UILabel summaryTime;
    public UILabel summaryTargetTime;
    public UILabel summaryScore;
    public UILabel summaryLevel;
    public UISprite[] summaryStars;
    public UILabel summaryFailedBestTime;
    public UILabel summaryFailedTargetTime;
    public UILabel summaryFailedLevel;
    public UILabel protectionsFromGameModeLabel;

    public UILabel[] worldRanks;

    public Transform levelGrid;

    [HideInInspector]
    public  Timer timer;
    [HideInInspector]
    public CheckpointCountdownTimer checkpointCountdownTimer;

    delegate void VoidDelegate();
    /// <summary>
    /// Run by Back when Escape is pressed; null makes Escape do nothing, and on the ride menu it is
    /// Application.Quit.
    /// </summary>
    VoidDelegate backAction;
    /// <summary>
    /// Copy of backAction saved by EnterSettings and restored by LeaveSettings, so Escape behaves
    /// after settings as it did before them.
    /// </summary>
    VoidDelegate backActionBeforeSettings;
    /// <summary>
    /// Set from VideoNotAvailable's argument; CloseVideoNotAvailable uses it to choose between the
    /// buy-continue and unlock-level panels, then clears it.
    /// </summary>
    bool adForContinue;
    #region GUI PARKING
    public GameObject progressBar;
    public UISprite progressBarValue;
    public UILabel parkingSpeedLabel;
    public UILabel parkingEngineWarning;
    public UILabel parkingAcc;
    #endregion

    /// <summary>
    /// Static, so it survives scene loads: the first GUIController to wake keeps itself across
    /// loads and any later copy destroys itself.
    /// </summary>
    static bool menuCreated = false;
	
    void Awake()
	{
		if(!menuCreated)
		{
			menuCreated = true;
			DontDestroyOnLoad(gameObject);
			_instance = this;
			uiRoot = GetComponent<UIRoot>();
			// Only the surviving instance subscribes, so the handlers are not added again when a
			// scene with another copy loads.
			GameManager.OnGameStart += OnGameStart;
            GameManager.OnGameEnd += GameOver;
            GameManager.OnShowContinue += ShowContinue;
            GameManager.OnResumeFromContinue += ResumeFromContinue;
        }
		else
		{
			// The duplicate is removed at once, so its Start never runs to rebuild the level list
			// or change panels.
			DestroyImmediate(gameObject);
		}
	}

    void Start()
    {
		// Hides the panels first so that only the one chosen by EnterChooseRide ends up visible.
		DisableAll();

		#region GUI PARKING
		if (GameManager.instance.inGame)
				DisableProgressBar();
		#endregion

        // Children are read by position and name: GetChild(1) of each level button must contain
        // "Label - score", "Lock" and "Stars".
        foreach (Transform t in levelGrid)
        {
            Level l = new Level();
            l.parent = t.gameObject;
            // The level 00 button has no score, lock or stars; PrepareLevelSelection starts at
            // index 1, so these null fields are not read.
            if (t.name != "Button - Level Select 00")
            { 
                l.score = t.GetChild(1).FindChild("Label - score").GetComponent<UILabel>();
                l.lockSprite = t.GetChild(1).FindChild("Lock").gameObject;
                foreach (Transform star in t.GetChild(1).FindChild("Stars"))
                {
                    l.stars.Add(star.GetComponent<UISprite>());
                }
                // Sorted by name so that stars[j] is the j-th star that PrepareLevelSelection
                // lights.
                l.stars.Sort((x, y) => { return string.Compare(x.name, y.name); });
            }
            levels.Add(l);
        }
        levels.Sort((x, y) => { return string.Compare(x.parent.name, y.parent.name); });
		EnterChooseRide();
    }

    /// <summary>
    /// Puts the panel's "Content" child one full screen width or height away on the side opposite
    /// its slide direction, then starts the coroutine that slides it back to the local origin.
    /// Example: direction right on a 1280-pixel-wide screen with pixelSizeAdjustment 1 starts the
    /// content at x = -1280 and slides it to 0. Each panel passed here needs a PanelAnimation
    /// component and a "Content" child.
    /// </summary>
    void AnimatePanel(GameObject panel)
    {
        PanelAnimation.AnimationDirections animationDirection = panel.GetComponent<PanelAnimation>().animationDirection;
        Transform panelContent = panel.transform.FindChild("Content");
        switch(animationDirection)
        {
            case PanelAnimation.AnimationDirections.right:
                panelContent.localPosition = new Vector3(-Screen.width * uiRoot.pixelSizeAdjustment, 0, 0);
                break;
            case PanelAnimation.AnimationDirections.left:
                panelContent.localPosition = new Vector3(Screen.width * uiRoot.pixelSizeAdjustment, 0, 0);
                break;
            case PanelAnimation.AnimationDirections.top:
                panelContent.localPosition = new Vector3(0, Screen.height * uiRoot.pixelSizeAdjustment, 0);
                break;
            case PanelAnimation.AnimationDirections.down:
                panelContent.localPosition = new Vector3(0, -Screen.height * uiRoot.pixelSizeAdjustment, 0);
                break;
        }
        StartCoroutine(ShowPanelAnimation(panelContent));
    }

    /// <summary>
    /// Runs for about one second of real time; SmoothDamp with a 0.15 s smooth time brings the
    /// content close to zero well before then, and the final assignment snaps it exactly.
    /// RealTime.deltaTime keeps the slide moving even when Time.timeScale is 0.
    /// </summary>
    IEnumerator ShowPanelAnimation(Transform panel)
    {
        float time = 0;
        Vector3 refVel = Vector3.zero;

        while (time <= 1f)
        {
            panel.localPosition = Vector3.SmoothDamp(panel.localPosition, Vector3.zero, ref refVel, 0.15f, float.PositiveInfinity, RealTime.deltaTime);
            time += RealTime.deltaTime;
            yield return 0;
        }
        panel.localPosition = Vector3.zero;
    }

	void Update()
	{
		// On Android the back button is reported as Escape, so both go through Back.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Back();
		}
        
    }

    void Back()
    {
        if(backAction != null)
            backAction();
    }

    /// <summary>
    /// Only the listed panels are hidden; the help pages, more-games panel and parking progress bar
    /// are left as they are.
    /// </summary>
    void DisableAll()
    {
        panelChooseMode.SetActive(false);
        panelChooseRide.SetActive(false);
        panelLevels.SetActive(false);
        panelSettings.SetActive(false);
        panelPause.SetActive(false);
        panelSummary.SetActive(false);
        panelSummaryFailed.SetActive(false);
        panelGame.SetActive(false);
        panelShop.SetActive(false);
        panelUnlockLevel.SetActive(false);
        panelAdNotAvailable.SetActive(false);
        panelContinue.SetActive(false);
        panelBuyContinue.SetActive(false);
        panelTutorial.SetActive(false);
        panelFirstSteering.SetActive(false);
    }

    /// <summary>
    /// The first time ever, tracked by the "FirstSteering" flag in PlayerPrefs, the steering intro
    /// is shown instead and neither currentMenu nor backAction changes; later calls show the mode
    /// menu, with Escape leading back to ride selection.
    /// </summary>
    public void EnterChooseMode()
    {
        if(!PlayerPrefsX.GetBool ("FirstSteering"))
        {
            DisableAll();
            PlayerPrefsX.SetBool("FirstSteering", true);
            panelFirstSteering.SetActive(true);
        }
        else
        {
            DisableAll();
            panelChooseMode.SetActive(true);
            AnimatePanel(panelChooseMode);
            currentMenu = panelChooseMode;
            backAction = EnterChooseRide;
        }
    }

    /// <summary>
    /// Root menu: shows ride selection, requests the main-menu ad from AdsManager and makes Escape
    /// quit the application.
    /// </summary>
    public void EnterChooseRide()
    {
        DisableAll();
        panelChooseRide.SetActive(true);
        AnimatePanel(panelChooseRide);
        currentMenu = panelChooseRide;
        AdsManager.instance.showAds(AdsManager.AdsPos.MainMenu);
		backAction = Application.Quit;
    }

    /// <summary>
    /// currentMenu is left unchanged, so LeaveShop returns to the menu that was shown before the
    /// shop.
    /// </summary>
    public void EnterShop()
	{
        DisableAll();
        panelShop.SetActive(true);
        AnimatePanel(panelShop);
        backAction = LeaveShop;
	}

    public void LeaveShop()
    {
        // Only the shop is hidden here because EnterShop already hid the other panels.
        panelShop.SetActive(false);
        currentMenu.SetActive(true);
        AnimatePanel(currentMenu);
    }

    public void EnterSettings()
    {
        DisableAll();
        panelSettings.SetActive(true);
        AnimatePanel(panelSettings);
        backActionBeforeSettings = backAction;
        backAction = LeaveSettings;
    }

    public void LeaveSettings()
    {
        DisableAll();
        currentMenu.SetActive(true);
        AnimatePanel(currentMenu);
        backAction = backActionBeforeSettings;
    }

    /// <summary>
    /// Locks, scores and stars are refreshed before the panel becomes visible.
    /// </summary>
    public void EnterLevels()
    {
        DisableAll();
        PrepareLevelSelection();
        panelLevels.SetActive(true);
        AnimatePanel(panelLevels);
        currentMenu = panelLevels;
        backAction = BackFromLevels;
    }

    /// <summary>
    /// Chooses where to return by game state: during a running game the pause menu, after a
    /// finished game the win or failure summary, outside a game ride selection for multiplayer
    /// (clearing that flag) or mode selection otherwise.
    /// </summary>
    public void BackFromLevels()
    {
        DisableAll();
        if (GameManager.instance.inGame)
        {
            if (!GameManager.instance.gameEnded)
            {
                currentMenu = panelPause;     
                panelPause.SetActive(true);
                AnimatePanel(panelPause);
                backAction = Resume;
            }
            else if (GameManager.instance.win)
            {
                currentMenu = panelSummary;
                panelSummary.SetActive(true);
                AnimatePanel(panelSummary);
            }
            else
            {
                currentMenu = panelSummaryFailed;
                panelSummaryFailed.SetActive(true);
                AnimatePanel(panelSummaryFailed);
            }
        }
        else if(multiplayerGame)
        {
			EnterChooseRide();
			multiplayerGame = false;
        }
        else
        {
            EnterChooseMode();
        }
    }

    /// <summary>
    /// Finds the pressed button in levels by its GameObject; the list index is the level number. A
    /// level with value 1 in levelsUnlocked for the selected car becomes currentLevel and, outside
    /// multiplayer, starts the game; any other goes to ShowUnlockLevel. Escape stays inactive until
    /// OnGameStart sets it.
    /// </summary>
    public void SelectLevel()
    {
        backAction = null;
        GameObject selected = UICamera.selectedObject;
        int level = levels.IndexOf(levels.FirstOrDefault(i => i.parent == selected));
        if(GameManager.instance.levelsUnlocked[GameManager.instance.selectedCar][level] == 1)
        {
            GameManager.instance.currentLevel = level;

            if(multiplayerGame)
            {
                if(GameManager.instance.inGame)
                {
                    
                }
            }
            else
            {
                panelLevels.SetActive(false);
                GameManager.instance.StartGame();
            }
        }
        else
        {
            ShowUnlockLevel(level);
        }
    }

    /// <summary>
    /// Moves to currentLevel + 1 unless already at the last level, in which case the same level is
    /// replayed. Example: with 20 levels and currentLevel 19, nextLevel stays 19.
    /// </summary>
    public void NextLevel()
    {
        int nextLevel = 0;

        if(GameManager.instance.currentLevel < GameManager.instance.levels - 1)
        {
            nextLevel = GameManager.instance.currentLevel + 1;
        }
        else
        {
            nextLevel = GameManager.instance.currentLevel;
        }

        if(GameManager.instance.levelsUnlocked[GameManager.instance.selectedCar][nextLevel] == 1)
        {
            GameManager.instance.currentLevel = nextLevel;
            DisableAll();
            GameManager.instance.StartGame();
        }
        else
        {
            ShowUnlockLevel(nextLevel);
        }
    }

    /// <summary>
    /// Outside the failure summary the unlock purchase starts straight away; from the failure
    /// summary a native dialog asks first. After a successful purchase
    /// ShopController.ConsumeProduct is given the unlock item.
    /// </summary>
    void ShowUnlockLevel(int level)
    {
        if(!panelSummaryFailed.activeSelf)
        {
            IAP.purchaseNonconsumableProduct(PluginsConfiguration.shopProductsIOS[PluginsConfiguration.ShopItems.unlockLevel], delegate(bool succes, string s){ if(succes) { ShopController.instance.ConsumeProduct(PluginsConfiguration.ShopItems.unlockLevel);} });
        }
        else
        {
            MobileNativeDialog dialog = new MobileNativeDialog(PluginsConfiguration.shopProductsTitle[PluginsConfiguration.ShopItems.unlockLevel], "STOP! You have not completed this level! Would you like to buy one Unlock All Levels in-app purchase? This will immediately unlock all levels for you!");
            dialog.addEventListener("complete", e => {
                // Removes this dialog's listeners on its first answer so the handler runs once.
                e.dispatcher.clearEvents();
                switch((MNDialogResult)e.data)
                {
                    case MNDialogResult.YES:
                        
						IAP.purchaseNonconsumableProduct(PluginsConfiguration.shopProductsIOS[PluginsConfiguration.ShopItems.unlockLevel], delegate(bool succes, string s){ if(succes) { ShopController.instance.ConsumeProduct(PluginsConfiguration.ShopItems.unlockLevel);} });
                        break;
                    case MNDialogResult.NO:
                        Debug.Log("Nobuttonpressed");
                        break;
                }
            }
            );
        }
        
    }

    /// <summary>
    /// Reopening the level list refreshes the locks, so a level unlocked in the meantime shows as
    /// open.
    /// </summary>
    public void CloseUnlockLevel()
    {
        panelUnlockLevel.SetActive(false);
        EnterLevels();
    }

    /// <summary>
    /// For each unlocked level it hides the lock, shows the stored score and enables as many stars
    /// as levelStars holds. Example: 2 stored stars with 3 sprites enables stars 0 and 1 and
    /// disables star 2. A locked level only shows its lock; its label and stars keep their earlier
    /// state.
    /// </summary>
    void PrepareLevelSelection()
    {
        for(int i = 1; i < levels.Count ; i++)
        {
            if(GameManager.instance.levelsUnlocked[GameManager.instance.selectedCar][i] == 1)
            {
                levels[i].lockSprite.SetActive(false);
                levels[i].score.text = GameManager.instance.levelScores[GameManager.instance.selectedCar][i].ToString();
                for(int j = 0; j < levels[i].stars.Count ; j++)
                {
                    if(GameManager.instance.levelStars[GameManager.instance.selectedCar][i] > j)
                    {
                        levels[i].stars[j].enabled = true;
                    }
                    else
                    {
                        levels[i].stars[j].enabled = false;
                    }
                }
            }
            else
            {
                levels[i].lockSprite.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Escape then calls Resume, which sets it back to Pause, so the key toggles between the two.
    /// </summary>
    public void Pause()
    {
        GameManager.instance.Pause();
        currentMenu = panelPause;
        panelGame.SetActive(false);
        panelPause.SetActive(true);
        AnimatePanel(panelPause);
        backAction = Resume;
    }

    public void Resume()
    {
        GameManager.instance.Resume();
        panelPause.SetActive(false);
        panelGame.SetActive(true);
        backAction = Pause;
    }

    public void EndMultiplayerGame()
    {
        multiplayerGame = false;
        backAction = null;
    }

    /// <summary>
    /// inGame is cleared before the menu appears so that BackFromLevels treats the player as out of
    /// a game.
    /// </summary>
    public void LoadMainMenu()
    {
        backAction = null;
		
        if(multiplayerGame)
        {
            
        }
        GameManager.instance.inGame = false;
        DisableAll();
        EnterChooseRide();
    }

    /// <summary>
    /// In a running multiplayer game nothing happens; otherwise the current level restarts, with
    /// Escape inactive until OnGameStart sets it.
    /// </summary>
    public void Retry()
    {
        backAction = null;
        if(GameManager.instance.inGame && multiplayerGame)
        {
            return;
        }
        DisableAll();
        GameManager.instance.StartGame();
    }

    /// <summary>
    /// Reached through GameManager.OnGameEnd. A win fills the summary with the stored score and
    /// best time for the selected car and level, this run's timer time and the level's target time,
    /// and shows stars up to timer.score; a loss shows best and target times on the failure panel.
    /// Escape is inactive afterwards.
    /// </summary>
    public void GameOver(bool win)
    {
		DisableAll();
        backAction = null;

        if(multiplayerGame)
        {
            
        }
        else
        {
            if(win)
            {
                currentMenu = panelSummary;
                summaryScore.text = GameManager.instance.levelScores[GameManager.instance.selectedCar][GameManager.instance.currentLevel].ToString();
                // Only the Minutes and Seconds parts of the TimeSpan are printed, each padded to
                // two digits, so 75.4 seconds reads "01:15" and whole hours are dropped.
                summaryBestTime.text = TimeSpan.FromSeconds(GameManager.instance.levelTimes[GameManager.instance.selectedCar][GameManager.instance.currentLevel]).Minutes.ToString("00") +	":" + TimeSpan.FromSeconds(GameManager.instance.levelTimes[GameManager.instance.selectedCar][GameManager.instance.currentLevel]).Seconds.ToString("00");
                summaryTime.text = TimeSpan.FromSeconds(timer.guiTime).Minutes.ToString("00") +	":" + TimeSpan.FromSeconds(timer.guiTime).Seconds.ToString("00");
                summaryTargetTime.text = TimeSpan.FromSeconds(GameManager.instance.targetTimes[GameManager.instance.currentLevel]).Minutes.ToString("00") +	":" + TimeSpan.FromSeconds(GameManager.instance.targetTimes[GameManager.instance.currentLevel]).Seconds.ToString("00");
                summaryLevel.text = "MISSION " + GameManager.instance.currentLevel;

                // All stars are enabled, then those from index timer.score on are disabled: a
                // score of 2 with 3 sprites shows the first two, and a score at or above the array
                // length hides none.
                foreach(UISprite sprite in summaryStars)
                {
                    sprite.enabled = true;
                }
                for(int i = timer.score; i < summaryStars.Length; i++)
                {
                    summaryStars[i].enabled = false;
                }

                panelSummary.SetActive(true);
                AnimatePanel(panelSummary);
            }
            else
            {
                currentMenu = panelSummaryFailed;
                summaryFailedBestTime.text = TimeSpan.FromSeconds(GameManager.instance.levelTimes[GameManager.instance.selectedCar][GameManager.instance.currentLevel]).Minutes.ToString("00") +	":" + TimeSpan.FromSeconds(GameManager.instance.levelTimes[GameManager.instance.selectedCar][GameManager.instance.currentLevel]).Seconds.ToString("00");
                summaryFailedTargetTime.text = TimeSpan.FromSeconds(GameManager.instance.targetTimes[GameManager.instance.currentLevel]).Minutes.ToString("00") +	":" + TimeSpan.FromSeconds(GameManager.instance.targetTimes[GameManager.instance.currentLevel]).Seconds.ToString("00");
                summaryFailedLevel.text = "MISSION " + GameManager.instance.currentLevel;
                panelSummaryFailed.SetActive(true);
                AnimatePanel(panelSummaryFailed);
            }
        }
    }

    /// <summary>
    /// The level number is padded to two digits, so level 3 reads "LEVEL 03". Invoke counts scaled
    /// time, so the 2.5 s delay stretches while Time.timeScale is 0.
    /// </summary>
    void ShowLevel()
    {
        bigLevel.transform.parent.gameObject.SetActive(true);
        smallLevel.text = "LEVEL " + GameManager.instance.currentLevel.ToString("00");
        bigLevel.text = "LEVEL " + GameManager.instance.currentLevel.ToString("00");
        Invoke("DelayedLevelHide", 2.5f);
    }

    void DelayedLevelHide()
    {
        bigLevel.transform.parent.gameObject.SetActive(false);
        // Touch steering is enabled only once the banner is gone.
        TouchSteering.instance.Enable();
    }

    void OnGameStart()
    {
        // Cancels a hide pending from an earlier start, so a quick restart does not hide the new
        // banner early.
        CancelInvoke("DelayedLevelHide");
        DisableAll();
		ShowLevel();
        backAction = Pause;
        panelGame.SetActive(true);
        // Level 0 also shows the tutorial panel.
        if(GameManager.instance.currentLevel == 0)
            panelTutorial.SetActive(true);

		#region GUI PARKING
		DisableProgressBar();
		#endregion
    }


	public void RestorePruchases()
	{
		ShopController.instance.RestorePurchases();
	}

    /// <summary>
    /// Swaps the buy-continue or unlock-level panel for the not-available notice; the flag records
    /// which one to bring back.
    /// </summary>
    public void VideoNotAvailable(bool continueAd = false)
    {
        adForContinue = continueAd;
        panelAdNotAvailable.SetActive(true);
        panelBuyContinue.SetActive(false);
        panelUnlockLevel.SetActive(false);
        backAction = CloseVideoNotAvailable;
    }

    public void CloseVideoNotAvailable()
    {
        panelAdNotAvailable.SetActive(false);
        if(adForContinue)
        {
            backAction = CloseBuyProtections;
            panelBuyContinue.SetActive(true);
        }
        else
        {
            backAction = CloseUnlockLevel;
            panelUnlockLevel.SetActive(true);
        }
        adForContinue = false;
    }

    public void ShowMoreGames()
    {
        AdsManager.instance.showAds(AdsManager.AdsPos.FreeGames);
    }

    public void CloseMoreGames()
    {

    }

    public void SharingReplay()
    {
    }

    public void ShowReplay()
    {
    }

    public void ShowContinue()
    {
        // The continue offer is answered at once by cancelling, which ends the game as a loss
        // through GameManager.GameOver(false).
        CancelContinue();
    }

    public void CancelContinue()
    {
        GameManager.instance.GameOver(false);
    }


    /// <summary>
    /// Checks in order: baby and kids modes continue for free, then a protection granted by the
    /// game mode is spent, then a bought protection allows continuing and is not cleared here; only
    /// otherwise does the purchase dialog appear.
    /// </summary>
    public void UseContinue()
    {
        if(GameManager.instance.selectedMode == GameManager.GameModes.baby || GameManager.instance.selectedMode == GameManager.GameModes.kids)
        {
            GameManager.instance.ResumeFromContinue();
        }
        else if(GameManager.instance.crashProtectionsFromMode > 0)
        {
            GameManager.instance.crashProtectionsFromMode--;
            GameManager.instance.ResumeFromContinue();
        }
        else if(GameManager.instance.crashProtectionBought == true)
        {
            GameManager.instance.ResumeFromContinue();
        }
        else
        {
            ShowBuyProtections();
        }
    }

    /// <summary>
    /// On YES it buys the protection product; on success it hides the panels, calls ShowContinue
    /// and passes the product to ShopController.ConsumeProduct.
    /// </summary>
    void ShowBuyProtections()
    {
        MobileNativeDialog dialog = new MobileNativeDialog(PluginsConfiguration.shopProductsTitle[PluginsConfiguration.ShopItems.protection], PluginsConfiguration.shopProductsDescription[PluginsConfiguration.ShopItems.protection]);
        dialog.addEventListener("complete", e => {
            e.dispatcher.clearEvents();
            switch((MNDialogResult)e.data)
            {
                case MNDialogResult.YES:
                    IAP.purchaseNonconsumableProduct(PluginsConfiguration.shopProductsIOS[PluginsConfiguration.ShopItems.protection], delegate(bool succes, string s){ if(succes) { DisableAll(); ShowContinue(); ShopController.instance.ConsumeProduct(PluginsConfiguration.ShopItems.protection);} });
                    break;
                case MNDialogResult.NO:
                    Debug.Log("Nobuttonpressed");
                    break;
            }
        }
        );

    }

    public void CloseBuyProtections()
    {
        backAction = null;
        panelBuyContinue.SetActive(false);
        panelContinue.SetActive(true);
        AnimatePanel(panelContinue);
    }

    public void ShowAdForContinue()
    {
    }

    /// <summary>
    /// Stops the current vehicle before calling its ResumeFromContinue, sets Time.timeScale back to
    /// 1, swaps the continue panels for the game HUD and makes Escape pause again.
    /// </summary>
    public void ResumeFromContinue()
    {
        VehicleManager.instance.currentVehicle.Stop();
        VehicleManager.instance.currentVehicle.ResumeFromContinue();
        Time.timeScale = 1;
        panelContinue.SetActive(false);
        panelBuyContinue.SetActive(false);
        panelGame.SetActive(true);
        VehicleManager.instance.currentVehicle.SoundOn();
        backAction = Pause;
    }

    /// <summary>
    /// Always starts at the first page in place of the pause menu; CloseHelp brings the pause menu
    /// back, with Escape resuming.
    /// </summary>
    public void OpenHelp()
    {
        backAction = CloseHelp;
        panelPause.SetActive(false);
        helpIdx = 0;
        panelsHelp[helpIdx].SetActive(true);
        AnimatePanel(panelsHelp[helpIdx]);
    }

    public void HelpNextPage()
    {
        panelsHelp[helpIdx].SetActive(false);
        // From the last page the next one is page 0; with 3 pages the order is 0, 1, 2, 0.
        helpIdx = helpIdx == panelsHelp.Length - 1? 0 : helpIdx + 1;
        panelsHelp[helpIdx].SetActive(true);
        AnimatePanel(panelsHelp[helpIdx]);
    }

    public void HelpPreviousPage()
    {
        panelsHelp[helpIdx].SetActive(false);
        // From page 0 the previous page is the last one.
        helpIdx = helpIdx == 0? panelsHelp.Length - 1 : helpIdx - 1;
        panelsHelp[helpIdx].SetActive(true);
        AnimatePanel(panelsHelp[helpIdx]);
    }

    public void CloseHelp()
	{
        panelsHelp[helpIdx].SetActive(false);
        panelPause.SetActive(true);
        AnimatePanel(panelPause);
        backAction = Resume;
	}

    public void SensitivityUp()
    {
        // Keeps sensitivity within 0 to 10; at a limit the value stays unchanged.
        if(GameManager.instance.settings.sensitivity < 10)
        {
            GameManager.instance.settings.sensitivity++;
            UpdateSensitivityGrid();
        }
    }

    public void SensitivityDown()
    {
        if(GameManager.instance.settings.sensitivity > 0)
        {
            GameManager.instance.settings.sensitivity--;
            UpdateSensitivityGrid();
        }
    }

    void UpdateSensitivityGrid()
    {
        
    }

	#region GUI PARKING
	
	/// <summary>
	/// level is a fraction from 0 to 1 used as the fill amount and shown as a truncated percentage,
	/// so 0.456 reads "45%". The engine warning is visible exactly when engineOn is true.
	/// </summary>
	public void UpdateProgressBar(float level, float currentSpeed, bool engineOn)
	{
		  progressBar.SetActive(true);
		  progressBarValue.fillAmount = level;
		  parkingAcc.text =  (int)(level * 100) + "%";

		  if(engineOn)
			  parkingEngineWarning.enabled = true;
		  else
			  parkingEngineWarning.enabled = false;
	}

	public void DisableProgressBar()
	{
		progressBar.SetActive(false);
	}

	#endregion

    public void UpdateRank(int rank)
    {
        // Every label in worldRanks gets the same rank.
        foreach(UILabel rankLabel in worldRanks)
            rankLabel.text = rank.ToString();
    }

    public void OpenLeaderboards()
    {
    }

    public void SelectMultiplayerGame()
    {

    }
}
