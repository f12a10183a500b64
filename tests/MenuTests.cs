using System.Linq;
using UnityEngine;
using Xunit;
using static World;

public class MenuTests
{
	static AudioSource[] Engines() { return scene.cars.Select(c => c.engineSound).ToArray(); }

	[Fact]
	public void OpensOnChooseRideAndEscapeRunsEachScreensBack()
	{
		Assert.Contains("Ad: MainMenu", Output(MainMenu));
		Assert.True(gui.panelChooseRide.activeSelf);
		// With the FirstSteering key deleted, the first EnterChooseMode shows the steering intro,
		// and only the second call reaches the mode panel.
		PlayerPrefs.DeleteKey("FirstSteering");
		gui.EnterChooseMode();
		Assert.True(gui.panelFirstSteering.activeSelf);
		gui.EnterChooseMode();
		Assert.True(gui.panelChooseMode.activeSelf);
		Assert.False(gui.panelFirstSteering.activeSelf);
		Escape();
		Assert.True(gui.panelChooseRide.activeSelf);
		Escape();
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void LevelSelectionShowsTheSelectedCarsLocksScoresAndStars()
	{
		MainMenu();
		game.levelsUnlocked[0][1] = 1;
		game.levelScores[0][1] = 2;
		game.levelStars[0][1] = 2;
		gui.EnterLevels();
		Transform info = scene.levelButtons[1].transform.GetChild(1);
		Assert.False(info.FindChild("Lock").gameObject.activeSelf);
		Assert.Equal("2", info.FindChild("Label - score").GetComponent<UILabel>().text);
		// A stars value of 2 enables the first two of the three star sprites.
		Assert.Equal(new[] { true, true, false }, info.FindChild("Stars").GetComponentsInChildren<UISprite>().Select(s => s.enabled));
		Assert.True(scene.levelButtons[2].transform.GetChild(1).FindChild("Lock").gameObject.activeSelf);
		// Levels unlock per car. The same button now reads car 1's row, where level 1 is still
		// locked.
		game.selectedCar = 1;
		gui.EnterLevels();
		Assert.True(info.FindChild("Lock").gameObject.activeSelf);
	}

	[Fact]
	public void BackFromLevelsGoesWhereTheGameStateSays()
	{
		PlayerPrefsX.SetBool("FirstSteering", true);
		MainMenu();
		gui.EnterLevels();
		Escape();
		Assert.True(gui.panelChooseMode.activeSelf);
		Play(1);
		gui.EnterLevels();
		Escape();
		Assert.True(gui.panelPause.activeSelf);
		game.GameOver(true);
		gui.EnterLevels();
		Escape();
		Assert.True(gui.panelSummary.activeSelf);
		game.GameOver(false);
		gui.EnterLevels();
		Escape();
		Assert.True(gui.panelSummaryFailed.activeSelf);
	}

	[Fact]
	public void AnUnlockedLevelStartsWithItsBannerThenSteering()
	{
		Play(0);
		Assert.True(game.inGame);
		Assert.True(gui.panelGame.activeSelf);
		Assert.True(gui.panelTutorial.activeSelf);
		Assert.Equal("LEVEL 00", gui.smallLevel.text);
		Assert.Equal("LEVEL 00", gui.bigLevel.text);
		GameObject banner = gui.bigLevel.transform.parent.gameObject;
		Press("right", true);
		// Steering held while the banner shows has no effect at 2.3 s. By 2.7 s the banner is gone
		// and the held input turns.
		Wait(2.3f);
		Assert.True(banner.activeSelf);
		Assert.Equal(0, TouchSteering.instance.headingPointOffset.x);
		Wait(0.4f);
		Press("right", false);
		Assert.False(banner.activeSelf);
		Assert.True(TouchSteering.instance.headingPointOffset.x > 0);
		Play(1);
		// The tutorial panel appears only on level 0.
		Assert.False(gui.panelTutorial.activeSelf);
	}

	[Fact]
	public void ALockedLevelStartsTheUnlockPurchaseThatOnlyPaymentCompletes()
	{
		MainMenu();
		gui.EnterLevels();
		// Without payment, selecting a locked level only logs the refused purchase; it neither
		// unlocks the level nor starts play.
		Assert.Contains("non-consumable ios.unlocklevels: not paid", Output(() => SelectLevel(2)));
		Assert.Equal(0, game.levelsUnlocked[0][2]);
		Assert.False(game.inGame);
		IAP.answerPaid = true;
		SelectLevel(2);
		// A paid unlock opens every level of every car, not just the level that was picked.
		Assert.All(game.levelsUnlocked, car => Assert.All(car, level => Assert.Equal(1, level)));
	}

	[Fact]
	public void OnTheFailedSummaryTheUnlockIsConfirmedFirst()
	{
		Play(0);
		game.GameOver(false);
		IAP.answerPaid = true;
		gui.NextLevel();
		// On the failed summary, NextLevel asks for confirmation before buying. Even with payment
		// answered, a NO unlocks nothing.
		Assert.Equal(0, game.levelsUnlocked[0][1]);
		Answer(MNDialogResult.NO);
		Assert.Equal(0, game.levelsUnlocked[0][1]);
		gui.NextLevel();
		Answer(MNDialogResult.YES);
		Assert.Equal(1, game.levelsUnlocked[0][1]);
	}

	[Fact]
	public void PauseAndResumeStopAndRunTimeAndEngines()
	{
		Play(1);
		gui.Pause();
		Assert.Equal(0, Time.timeScale);
		Assert.True(gui.panelPause.activeSelf);
		Assert.False(gui.panelGame.activeSelf);
		Assert.All(Engines(), e => Assert.False(e.isPlaying));
		Vector3 at = scene.cars[0].transform.position;
		Wait(0.5f);
		Assert.Equal(at, scene.cars[0].transform.position);
		Escape();
		Assert.Equal(1, Time.timeScale);
		Assert.True(gui.panelGame.activeSelf);
		Assert.All(Engines(), e => Assert.True(e.isPlaying));
		// Escape during play pauses again, so Escape toggles between pause and play.
		Escape();
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void HelpPagesOpenFromPauseWrapAndCloseBack()
	{
		Play(1);
		gui.Pause();
		gui.OpenHelp();
		Assert.True(gui.panelsHelp[0].activeSelf);
		Assert.False(gui.panelPause.activeSelf);
		// Going back from page 0 wraps to the last of three help pages.
		gui.HelpPreviousPage();
		Assert.True(gui.panelsHelp[2].activeSelf);
		Assert.False(gui.panelsHelp[0].activeSelf);
		gui.HelpNextPage();
		Assert.True(gui.panelsHelp[0].activeSelf);
		Escape();
		Assert.False(gui.panelsHelp[0].activeSelf);
		Assert.True(gui.panelPause.activeSelf);
	}

	[Fact]
	public void SettingsChangeSensitivityAndLeaveToTheCurrentMenu()
	{
		MainMenu();
		gui.EnterSettings();
		Assert.True(gui.panelSettings.activeSelf);
		gui.SensitivityUp();
		// Sensitivity starts at 5 here: up gives 6, then down twice gives 4.
		Assert.Equal(6, game.settings.sensitivity);
		gui.SensitivityDown();
		gui.SensitivityDown();
		Assert.Equal(4, game.settings.sensitivity);
		Escape();
		Assert.False(gui.panelSettings.activeSelf);
		Assert.True(gui.panelChooseRide.activeSelf);
	}

	[Fact]
	public void SensitivityStaysWithinZeroToTen()
	{
		// Sensitivity is clamped to 0..10 at both ends.
		game.settings.sensitivity = 10;
		gui.SensitivityUp();
		Assert.Equal(10, game.settings.sensitivity);
		game.settings.sensitivity = 0;
		gui.SensitivityDown();
		Assert.Equal(0, game.settings.sensitivity);
	}

	[Fact]
	public void ShopButtonsAskBuyAndConsumeAndTheShopLeavesToWhereItOpened()
	{
		MainMenu();
		gui.EnterShop();
		Assert.True(gui.panelShop.activeSelf);
		Escape();
		Assert.False(gui.panelShop.activeSelf);
		Assert.True(gui.panelChooseRide.activeSelf);
		Press("protection", true);
		Answer(MNDialogResult.YES);
		Assert.False(game.crashProtectionBought);
		IAP.answerPaid = true;
		Press("protection", true);
		// Protection goes through as a non-consumable, while the level unlock further down is
		// bought as a consumable.
		Assert.Contains("non-consumable android.protection: paid", Output(() => Answer(MNDialogResult.YES)));
		Assert.True(game.crashProtectionBought);
		Press("unlock", true);
		Assert.Contains("buy consumable android.unlocklevels: paid", Output(() => Answer(MNDialogResult.YES)));
		Assert.Equal(1, game.levelsUnlocked[1][3]);
		game.crashProtectionBought = false;
		// Restoring brings back the non-consumable protection after its local flag was cleared.
		gui.RestorePruchases();
		Assert.True(game.crashProtectionBought);
	}

	[Fact]
	public void ShopProductsTakeEffectByItemOrEitherStoresIdOnly()
	{
		MainMenu();
		// An unknown id changes nothing. An iOS id and an Android id are each enough to grant
		// their item.
		ShopController.instance.ConsumeProduct("unknown.product");
		Assert.False(game.crashProtectionBought);
		Assert.Equal(0, game.levelsUnlocked[1][3]);
		ShopController.instance.ConsumeProduct(PluginsConfiguration.shopProductsIOS[PluginsConfiguration.ShopItems.protection]);
		Assert.True(game.crashProtectionBought);
		Assert.Equal(0, game.levelsUnlocked[1][3]);
		ShopController.instance.ConsumeProduct(PluginsConfiguration.shopProductsAndroid[PluginsConfiguration.ShopItems.unlockLevel]);
		Assert.All(game.levelsUnlocked, car => Assert.All(car, level => Assert.Equal(1, level)));
	}

	[Fact]
	public void GameOverShowsTheSummaryAndNextRetryAndMainMenuGoOn()
	{
		Play(1);
		Wait(1);
		game.GameOver(true);
		Assert.True(gui.panelSummary.activeSelf);
		Assert.Equal("MISSION 1", gui.summaryLevel.text);
		// After one second of play, both time and best time read 00:01; beating the 45 s target
		// gives score 3 and all stars.
		Assert.Equal("00:01", gui.summaryTime.text);
		Assert.Equal("00:01", gui.summaryBestTime.text);
		Assert.Equal("00:45", gui.summaryTargetTime.text);
		Assert.Equal("3", gui.summaryScore.text);
		Assert.All(gui.summaryStars, s => Assert.True(s.enabled));
		gui.NextLevel();
		Assert.Equal(2, game.currentLevel);
		Assert.True(gui.panelGame.activeSelf);
		game.GameOver(false);
		Assert.True(gui.panelSummaryFailed.activeSelf);
		Assert.Equal("MISSION 2", gui.summaryFailedLevel.text);
		Assert.Equal("00:50", gui.summaryFailedTargetTime.text);
		gui.Retry();
		Assert.True(game.inGame && !game.gameEnded);
		Assert.Equal(2, game.currentLevel);
		Play(3);
		game.GameOver(true);
		// After a win on level 3, NextLevel keeps currentLevel at 3 and starts a fresh round.
		gui.NextLevel();
		Assert.Equal(3, game.currentLevel);
		Assert.False(game.gameEnded);
		gui.LoadMainMenu();
		Assert.False(game.inGame);
		Assert.True(gui.panelChooseRide.activeSelf);
	}

	[Fact]
	public void AWinKeepsTheBestResultAndUnlocksTheNextLevelAndALossRecordsNothing()
	{
		Play(1);
		// Level 1 has a 45 s target. A 50 s win scores 2 with 2 stars, a slower 70 s run keeps the
		// stored best, and a 40 s run replaces it with 3 stars.
		gui.timer.guiTime = 50;
		game.GameOver(true);
		Assert.Equal(50, game.levelTimes[0][1]);
		Assert.Equal(2, game.levelScores[0][1]);
		Assert.Equal(2, game.levelStars[0][1]);
		Assert.Equal(1, game.levelsUnlocked[0][2]);
		gui.Retry();
		gui.timer.guiTime = 70;
		game.GameOver(true);
		Assert.Equal(50, game.levelTimes[0][1]);
		Assert.Equal(2, game.levelScores[0][1]);
		gui.Retry();
		gui.timer.guiTime = 40;
		game.GameOver(true);
		Assert.Equal(40, game.levelTimes[0][1]);
		Assert.Equal(3, game.levelStars[0][1]);
		Play(2);
		gui.timer.guiTime = 10;
		// A loss stores no time or score and unlocks nothing.
		game.GameOver(false);
		Assert.Equal(0, game.levelTimes[0][2]);
		Assert.Equal(0, game.levelScores[0][2]);
		Assert.Equal(0, game.levelsUnlocked[0][3]);
		// Escape on the failed summary leaves that panel open.
		Escape();
		Assert.True(gui.panelSummaryFailed.activeSelf);
	}

	[Fact]
	public void ACrashEndsTheRoundAndAFreeContinueResumesIt()
	{
		Play(1);
		game.ShowContinue();
		Assert.True(game.gameEnded);
		Assert.False(game.win);
		Assert.True(gui.panelSummaryFailed.activeSelf);
		Assert.All(Engines(), e => Assert.False(e.isPlaying));
		// In kids mode a continue costs nothing.
		game.selectedMode = GameManager.GameModes.kids;
		gui.UseContinue();
		Assert.False(game.gameEnded);
		Assert.True(gui.panelGame.activeSelf);
		Assert.All(Engines(), e => Assert.True(e.isPlaying));
		Assert.True(scene.vehicle.engineSound.isPlaying);
		gui.CloseBuyProtections();
		Assert.True(gui.panelContinue.activeSelf);
		Assert.False(gui.panelBuyContinue.activeSelf);
	}

	[Fact]
	public void ContinueUsesModeProtectionsThenABoughtOneThenOffersOne()
	{
		Play(1);
		// One protection from the mode is spent first. With none left and none bought, UseContinue
		// keeps the round ended and opens a "Crash Protection" purchase dialog.
		game.crashProtectionsFromMode = 1;
		game.ShowContinue();
		gui.UseContinue();
		Assert.Equal(0, game.crashProtectionsFromMode);
		Assert.False(game.gameEnded);
		game.ShowContinue();
		MobileNativeDialog before = MobileNativeDialog.open;
		gui.UseContinue();
		Assert.True(game.gameEnded);
		Assert.NotSame(before, MobileNativeDialog.open);
		Assert.Equal("Crash Protection", MobileNativeDialog.open.title);
		IAP.answerPaid = true;
		Answer(MNDialogResult.YES);
		Assert.True(game.crashProtectionBought);
		gui.UseContinue();
		Assert.False(game.gameEnded);
	}

	[Fact]
	public void VideoNotAvailableClosesBackToThePurchaseItCameFrom()
	{
		MainMenu();
		// Passing true makes closing return to the buy-continue panel. Without it, closing lands
		// on the unlock-level panel.
		gui.VideoNotAvailable(true);
		Assert.True(gui.panelAdNotAvailable.activeSelf);
		Escape();
		Assert.False(gui.panelAdNotAvailable.activeSelf);
		Assert.True(gui.panelBuyContinue.activeSelf);
		gui.VideoNotAvailable();
		Assert.False(gui.panelBuyContinue.activeSelf);
		gui.CloseVideoNotAvailable();
		Assert.True(gui.panelUnlockLevel.activeSelf);
	}

	[Fact]
	public void MoreGamesShowsItsAd()
	{
		Assert.Contains("Ad: FreeGames", Output(gui.ShowMoreGames));
	}

	[Fact]
	public void TheParkingBarShowsFillPercentAndWarningAndHidesAtStart()
	{
		Play(1);
		// The percent label truncates rather than rounds: a fill of 0.456 shows "45%", not "46%".
		gui.UpdateProgressBar(0.456f, 3, true);
		Assert.True(gui.progressBar.activeSelf);
		Assert.Equal(0.456f, gui.progressBarValue.fillAmount);
		Assert.Equal("45%", gui.parkingAcc.text);
		Assert.True(gui.parkingEngineWarning.enabled);
		gui.UpdateProgressBar(1, 0, false);
		Assert.Equal("100%", gui.parkingAcc.text);
		Assert.False(gui.parkingEngineWarning.enabled);
		// Starting a level hides the parking bar again.
		Play(1);
		Assert.False(gui.progressBar.activeSelf);
	}

	[Fact]
	public void EveryRankLabelShowsTheRank()
	{
		gui.UpdateRank(7);
		Assert.All(gui.worldRanks, label => Assert.Equal("7", label.text));
	}
}
