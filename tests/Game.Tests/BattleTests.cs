using CodeStage.AntiCheat.ObscuredTypes;
using GameDefines;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a battle, each test from the boot scene: a story battle's start, the fight, pause, results,
/// skirmish, and the tutorial battle.
/// </summary>
public class BattleTests : PlayTest
{
	/// <summary>
	/// Frames until the flow stands at the location, going on through any loading screen.
	/// </summary>
	private static void Reach(string location)
	{
		for (int i = 0; i < 60 && !Flow.CurrentLocation.EndsWith(location); i++)
		{
			foreach (LoadingWQuote loading in Engine.FindAll<LoadingWQuote>())
			{
				if (Flow.CurrentLocation.EndsWith("Loading") && loading._continueButton.gameObject.activeInHierarchy)
				{
					Click(loading._continueButton);
				}
			}
			Frames(10);
		}
		FramesUntil(location, 1);
	}

	/// <summary>
	/// A save past the tutorial, with gems and legionaries, at the fort and on into the level select.
	/// </summary>
	private static LevelSelect ToLevelSelect()
	{
		PlayerPrefs.SetInt("Currency_GEMS", 50);
		PlayerPrefs.SetInt("TroopStock_LEGIONARY", 8);
		ToFort(false);
		Shown<BaseBuilding>().OnBattlePressed();
		FramesUntil("LevelSelect");
		return Shown<LevelSelect>();
	}

	/// <summary>
	/// Next on each line of the dialogue while the flow stands at the location.
	/// </summary>
	private static void ReadDialogue(string location)
	{
		while (Flow.CurrentLocation.EndsWith(location))
		{
			Shown<DialogeOverlay>().OnNextPressed();
			Frames(15);
		}
	}

	/// <summary>
	/// Through the shown intro dialogue to the battle's HUD.
	/// </summary>
	private static BattleModeHUD DialogueToHud()
	{
		ReadDialogue("DialogueOverlay");
		FramesUntil("BattleModeHUD");
		return Shown<BattleModeHUD>();
	}

	/// <summary>
	/// Through the briefing and the intro dialogue to the battle's HUD.
	/// </summary>
	private static BattleModeHUD ToHud(BattleObjectives briefing)
	{
		briefing.OnContinuePressed();
		FramesUntil("DialogueOverlay");
		return DialogueToHud();
	}

	private static BattleModeHUD ToBattle(string levelID)
	{
		ToLevelSelect().OnLevelPressed(levelID);
		Reach("BattleObjectives");
		return ToHud(Shown<BattleObjectives>());
	}

	/// <summary>
	/// A finger's tap on the field where the point is seen.
	/// </summary>
	private static void TapField(Vector3 point)
	{
		Vector3 view = CameraManager.Instance.camera.WorldToViewportPoint(point);
		Tap(new Vector2(view.x * Screen.width, view.y * Screen.height));
	}

	private static void Deploy(string troopID, Vector3 point)
	{
		Shown<TroopStockOverlay>().FindTroopStockButton(troopID).OnTroopStockButtonPress();
		// The tutorial's camera takes a second to reach the deploy view.
		Frames(35);
		TapField(point);
	}

	/// <summary>
	/// Two legionaries onto the field, one tap each, in front of the Roman line.
	/// </summary>
	private static void DeployTwoLegionaries()
	{
		Deploy("LEGIONARY", new Vector3(4f, 0f, -8f));
		TapField(new Vector3(4f, 0f, -14f));
	}

	private static int Living(ActorBaseProject.EActorType type)
	{
		int count = 0;
		foreach (ActorBaseProject actor in Engine.FindAll<ActorBaseProject>())
		{
			if (actor.gameObject.activeInHierarchy && actor._pIsAlive && !actor._pIsDying && actor._pActorType == type)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Both commanders fall.
	/// </summary>
	private static void FellCommanders()
	{
		BattleGameplayController battle = BattleGameplayController._pInstance;
		battle._pCatoRef.TakeDamage(10000f, battle._pCatoRef.transform.position, Vector3.forward, 0, false, 0);
		battle._pMacroRef.TakeDamage(10000f, battle._pMacroRef.transform.position, Vector3.forward, 0, false, 0);
	}

	/// <summary>
	/// Frames until the tutorial's box says the text of the key.
	/// </summary>
	private static void UntilTutorialSays(BattleModeHUD hud, string key)
	{
		string text = LocalisationFacade.Instance.GetString(key);
		for (int i = 0; i < 4000 && hud._tutorialBoxLabel.text != text; i++)
		{
			Frames(1);
		}
		Assert.Equal(text, hud._tutorialBoxLabel.text);
	}

	[Fact]
	public void AStoryBattleOpensWithTheBriefingOfItsThreeObjectivesThenItsIntroDialogueThenTheHud()
	{
		ToLevelSelect().OnLevelPressed("Level_02");
		Reach("BattleObjectives");
		Assert.Equal("Level_02", Application.loadedLevelName);
		Assert.Equal("Level_02", GlobalDefines.LEVEL_SELECTED);
		Assert.Equal(2, ChallengeManager._pInstance._pCurrentChallengeSet);
		BattleObjectives briefing = Shown<BattleObjectives>();
		Assert.Equal(LocalisationFacade.Instance.GetString("Level_02.Title"), briefing.labelBattleName.text);
		for (int i = 0; i < 3; i++)
		{
			Assert.NotEqual("", briefing.labelObjectives[i].text);
			Assert.DoesNotContain("[PARAM", briefing.labelObjectives[i].text);
		}

		briefing.OnContinuePressed();
		FramesUntil("DialogueOverlay");
		DialogueEntry[] intro = DialogueManager.Instance.getDialogueChain("Level_02")._chain;
		Assert.Equal(LocalisationFacade.Instance.GetString(intro[0]._localisationId), Shown<DialogeOverlay>()._dialogueLabel.text);
		Assert.False(BattleGameplayController._pInstance._pGameplayStarted);

		BattleModeHUD hud = DialogueToHud();
		Shown<WaveHudIndicator>();
		Shown<TroopStockOverlay>();
		Assert.True(BattleGameplayController._pInstance._pGameplayStarted);
		Assert.True(hud.allGameplayButtons[0].isEnabled && hud.catoSwitchModebutton.isEnabled);
		Assert.Equal("BattleMusic", SoundManager._pCurrentConnection);
		Assert.Equal(1, Living(ActorBaseProject.EActorType.CATO));
		Assert.Equal(1, Living(ActorBaseProject.EActorType.MACRO));
	}

	[Fact]
	public void TroopsTappedOntoTheFieldFightTheWavesUntilTheKillTargetWinsOrBothCommandersFallAndLose()
	{
		ToBattle("Level_01");
		BattleGameplayController battle = BattleGameplayController._pInstance;
		TroopData legionary = TroopManager.Instance.getTroop("LEGIONARY");
		int stock = legionary._pNumStock;
		Assert.Equal(2, Living(ActorBaseProject.EActorType.BARBARIAN));
		Assert.Equal("2", Shown<WaveHudIndicator>()._currentWaveLabel.text);

		DeployTwoLegionaries();
		Assert.Equal(stock - 2, legionary._pNumStock);
		Assert.Equal(2, Living(ActorBaseProject.EActorType.SOLIDER));

		// The second wave comes on at the second kill.
		for (int i = 0; i < 1500 && battle._pNumEnemiesDefeated < 2; i++)
		{
			Frames(1);
		}
		Frames(1);
		Assert.Equal(2, Living(ActorBaseProject.EActorType.BARBARIAN));
		Assert.True(splatManager.Instance != null && BloodManager.Instance != null);

		FramesUntil("Victory", 3000);
		Assert.Equal(battle.numEnemiesToClearLevel, battle._pNumEnemiesDefeated);
		Assert.True(Shown<Victory_Defeat>()._titleLable.text == LocalisationFacade.Instance.GetString("MissionResults.Victory"));

		Shown<Victory_Defeat>().OnRetryPressed();
		Reach("BattleObjectives");
		Shown<BattleObjectives>().OnContinuePressed();
		FramesUntil("BattleModeHUD");
		FellCommanders();
		FramesUntil("Defeat", 200);
		Assert.Equal(LocalisationFacade.Instance.GetString("MissionResults.Defeat"), Shown<Victory_Defeat>()._titleLable.text);
	}

	[Fact]
	public void PauseHoldsTheBattleAndResumesRestartsOrReturnsToBaseAndTheHudSellsGems()
	{
		BattleModeHUD hud = ToBattle("Level_01");
		hud.PauseButton();
		FramesUntil("Pause");
		Pause pause = Shown<Pause>();
		Assert.Equal(0f, Time.timeScale);
		Assert.True(pause._restartButtonRef.isEnabled && pause._returnToBaseButton.isEnabled);
		Assert.Equal(LocalisationFacade.Instance.GetString("Level_01.Title"), pause.labelBattleName.text);
		pause.OnContinuePressed();
		FramesUntil("BattleModeHUD");
		Assert.Equal(1f, Time.timeScale);

		int gems = GlobalDefines.Gems._displayValue;
		Unibiller.AllowNextPurchaseForTest();
		hud.OnAddGemsPressed();
		FramesUntil("BattleShopFlow.BattleShopFlow");
		Assert.Equal(0f, Time.timeScale);
		Shown<PurchaseGemsOverlay>().OnPurchaseGems1Pressed();
		FramesUntil("BattleShopFlow.PurchaseSuccessful");
		Assert.True(GlobalDefines.Gems._displayValue > gems);
		Shown<Purchase_Success_Failure>().OnOKPressed();
		FramesUntil("BattleModeHUD");
		Assert.Equal(1f, Time.timeScale);

		hud.PauseButton();
		FramesUntil("Pause");
		Shown<Pause>().OnRestartPressed();
		Reach("BattleObjectives");
		Assert.Equal(0, BattleGameplayController._pInstance._pNumEnemiesDefeated);
		ToHud(Shown<BattleObjectives>()).PauseButton();
		FramesUntil("Pause");
		Shown<Pause>().OnReturnPressed();
		Reach("BaseBuilding");
		Assert.Equal(GameScenes.FORT, Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ResultsScoreTheWinPayGemsJudgeAndSaveTheObjectivesAndSellARetry()
	{
		ToBattle("Level_01");
		DeployTwoLegionaries();
		int gems = GlobalDefines.Gems._displayValue;
		FramesUntil("Victory", 4000);
		Victory_Defeat results = Shown<Victory_Defeat>();

		// A win with five kills, one lost troop at most, plus 100 a challenge met in this battle, twice.
		ChallengeManager.BattleInfo level = ChallengeManager._pInstance.GetBattleInfo("Level_01");
		Assert.True(level.challengeInfo[0]._pHasCompleted);
		Assert.True(level.challengeInfo[2]._pHasCompleted);
		int score = GlobalDefines.calculateScore(true) + level._pNumChallengesComplete * 200;
		Assert.Equal(score, level._pBestScore);
		Assert.Equal(score, ObscuredPrefs.GetInt("Best_Score_Level_01", 0));
		Assert.Equal(gems + score / 200, GlobalDefines.Gems._displayValue);
		Assert.Equal("x" + (score / 200), results._gemsLabel.text);
		Assert.Contains("\"name\":\"Level_01\",\"vals\":[true", ObscuredPrefs.GetString(ChallengeManager.CHALLENGE_SAVE_KEY));
		Assert.True(results._scrollUnlocked.enabled);
		Frames(60);
		Assert.Equal(score.ToString(), results._scoreCounter._label.text);

		results.OnSharePressed();
		Assert.Single(Facades<FacebookFacade>.Instance._pShares);

		gems = GlobalDefines.Gems._displayValue;
		results.OnRetryPressed();
		Assert.Equal(gems - 10, GlobalDefines.Gems._displayValue);
		// A retry briefs again, then skips the intro dialogue.
		Reach("BattleObjectives");
		Assert.Equal("Level_01", Application.loadedLevelName);
		Shown<BattleObjectives>().OnContinuePressed();
		FramesUntil("BattleModeHUD", 30);
		// Only the retry skips it: a later battle has its dialogue again.
		Assert.False(BattleObjectives.DO_SKIP_DIALOG);
	}

	[Fact]
	public void ASkirmishRunsGeneratedWavesAndLeavingWithTheLootKeepsTheBestWave()
	{
		ToLevelSelect().OnSkirmishPressed("Level_01");
		Reach("BattleObjectives");
		Assert.True(SkirmishManager.Instance._pIsSkirmishMode);
		ToHud(Shown<BattleObjectives>());
		BattleGameplayController battle = BattleGameplayController._pInstance;
		Assert.Equal(6, battle.numEnemiesToClearLevel);
		int legionaries = TroopManager.Instance.getTroop("LEGIONARY")._pNumStock;
		DeployTwoLegionaries();

		FramesUntil("WaveComplete", 4000);
		WaveComplete wave = Shown<WaveComplete>();
		Assert.Equal(LocalisationFacade.Instance.GetString("SkirmishResults.WaveLabel").Replace("[X]", "1"), wave._waveLabel.text);
		wave.OnNextWavePressed();
		FramesUntil("BattleModeHUD");
		Assert.Equal(2, SkirmishManager.Instance._pCurrentWave);
		Assert.Equal(0, battle._pNumEnemiesDefeated);
		Assert.True(Living(ActorBaseProject.EActorType.BARBARIAN) > 0);

		FramesUntil("WaveComplete", 4000);
		int denarii = GlobalDefines.Denarii._displayValue;
		int loot = SkirmishManager.Instance.getCurrencySumOf(Currencies.DENARII, 2);
		int fallen = battle._pUnitsLost["LEGIONARY"];
		Shown<WaveComplete>().OnLeavePressed();
		FramesUntil("SkirmishResults");
		Assert.True(SkirmishResults.DID_ABORT);
		Assert.Equal(loot.ToString(), Shown<SkirmishResults>()._collectedDenariiLabel.text);
		Assert.Equal(denarii + loot, GlobalDefines.Denarii._displayValue);
		Assert.Equal(2, SkirmishManager.Instance.getBestSkirmish("Level_01"));
		Assert.Equal(2, ObscuredPrefs.GetInt("Skirmish_Level_01", 0));

		Shown<SkirmishResults>().OnContinuePressed();
		Reach("BaseBuilding");
		// Leaving gives back the legionaries still standing, not the fallen.
		Assert.Equal(legionaries - fallen, TroopManager.Instance.getTroop("LEGIONARY")._pNumStock);
	}

	[Fact]
	public void TheTutorialBattleGuidesStepByStepThenTheFortGetsTheFreebieTroops()
	{
		Boot();
		Reach("DialogueOverlayTutorial");
		Assert.Equal(LevelScenes.TUTORIAL_LEVEL, Application.loadedLevelName);
		ReadDialogue("DialogueOverlayTutorial");
		FramesUntil("BattleModeHUD");
		BattleModeHUD hud = Shown<BattleModeHUD>();
		InGameTutorial tutorial = InGameTutorial._pInstance;
		Assert.True(TroopManager.IS_TUTORIAL_MODE);
		Assert.False(hud.catoSwitchModebutton.isEnabled);

		// The officers are shown, the objective and the pan; then the first wave fights.
		UntilTutorialSays(hud, InGameTutorial.TUTORIAL_OFFICER_INTRO_TEXT);
		Assert.False(tutorial._pEnemiesCanMove);
		hud.OnTutorialDismiss();
		hud.OnTutorialDismiss();
		hud.OnTutorialDismiss();
		Assert.True(tutorial._pEnemiesCanMove && tutorial._pPlayerCanMoveCamera);
		UntilTutorialSays(hud, InGameTutorial.TUTORIAL_OFFICER_TOGGLE_PRE);
		Assert.Equal(2, BattleGameplayController._pInstance._pNumEnemiesDefeated);
		hud.OnTutorialDismiss();
		Assert.True(hud.catoSwitchModebutton.isEnabled);
		hud.OnCatoSwitchMode();

		// The archer falls; reinforcements are called in, one troop at a time where the arrow points.
		UntilTutorialSays(hud, InGameTutorial.TUTORIAL_SEND_IN_REINFORCEMENTS);
		hud.OnTutorialDismiss();
		hud.OnTutorialDismiss();
		TroopStockButton velites = Shown<TroopStockOverlay>().FindTroopStockButton("VELITES");
		Assert.False(velites.GetComponent<UIButton>().isEnabled);
		Deploy("LEGIONARY", tutorial.legionaryDeployPos.position);
		Deploy("AUXILIARY", tutorial.auxiliaryDeployPos.position);
		Assert.True(velites.GetComponent<UIButton>().isEnabled);
		Deploy("VELITES", tutorial.veliteDeployPos.position);
		Assert.Equal(3, Living(ActorBaseProject.EActorType.SOLIDER) + Living(ActorBaseProject.EActorType.ARCHER));

		// The second wave; then the officers' abilities: hold the line, and the pigs.
		UntilTutorialSays(hud, InGameTutorial.TUTORIAL_OFFICER_ABILITY);
		hud.OnTutorialDismiss();
		Assert.True(hud.macroButtons[0]._button.isEnabled);
		hud.HoldTheLineButton();
		Frames(3);
		TapField(tutorial.holdTheLineDeployPos.position);
		UntilTutorialSays(hud, InGameTutorial.TUTORIAL_USE_PREMIUM_PIG);
		Deploy("BURNING_PIGS", tutorial.pigDeployPos.position);
		Assert.True(tutorial._pEnemiesCanMove);

		// The last wave falls: the tutorial's end, then the fort with the troops left as a gift.
		FramesUntil("TutorialComplete", 4000);
		Assert.True(TroopManager.HAS_GOTTEN_TUTORIAL_FREEBIE);
		Assert.Equal(19, PlayerPrefs.GetInt("TutorialIndex"));
		int legionaries = TroopManager.Instance.getTroop("LEGIONARY")._pNumStock;
		Assert.True(legionaries > 0);
		ReadDialogue("TutorialComplete");
		Reach("BaseBuilding");
		Assert.Equal(GameScenes.FORT, Application.loadedLevelName);
		Assert.False(TroopManager.IS_TUTORIAL_MODE);
		Assert.Equal(legionaries, TroopManager.Instance.getTroop("LEGIONARY")._pNumStock);
	}

	// In a story battle the commanders switch stance, and their six abilities, used through the
	// HUD's own handlers, are free until used and then cost their gem price while cooling down.
	[Fact]
	public void CommandersSwitchStanceAndTheirSixAbilitiesCostGemsOnlyWhileCoolingDown()
	{
		BattleModeHUD hud = ToBattle("Level_02");
		BattleGameplayController battle = BattleGameplayController._pInstance;
		hud.OnCatoSwitchMode();
		hud.OnMacroSwitchMode();
		Assert.Equal(eBehaviourProject.WELRALIA_ATTACK_MELEE, battle._pCatoRef.defaultAttackBehaviour);
		Assert.Equal(eBehaviourProject.WELRALIA_ATTACK_MELEE, battle._pMacroRef.defaultAttackBehaviour);
		hud.OnMacroSwitchMode();
		Assert.Equal(eBehaviourProject.WELRALIA_MOVE_BLOCKER, battle._pMacroRef.defaultMoveBehaviour);

		GameDefines.GlobalDefines.Gems.AddToCurrency(100);
		int gems = GameDefines.GlobalDefines.Gems._displayValue;
		UseAbilities(hud);
		Assert.Equal(gems, GameDefines.GlobalDefines.Gems._displayValue);
		string[] keys = { "CatoSpecial1", "CatoSpecial2", "CatoSpecial3", "MacroSpecial1", "MacroSpecial2", "MacroSpecial3" };
		for (int i = 0; i < keys.Length; i++)
		{
			Assert.True(TimeManager.Instance.HasTimeEvent(keys[i]), keys[i]);
		}
		// An aquilifer is out, the banner and barrage stand, the line forms, attack is up, Macro spins.
		Assert.Equal(1, Living(ActorBaseProject.EActorType.AQUILIFER));
		Assert.True(CombatSimulation.Instance._pCurrentRallyBanner != null && CombatSimulation.Instance._pCurrentArrowBarrage != null);
		Assert.True(battle._pCatoRef._pIsJoiningFormation);
		Assert.True(battle._pCurrentAttackBonus == 3f && battle._pMacroRef._pSwirlAttack);
		// The line again within its 5 s cooldown costs 2 gems.
		hud.HoldTheLineButton();
		Frames(3);
		TapField(new Vector3(0f, 0f, -11f));
		Assert.Equal(gems - 2, GameDefines.GlobalDefines.Gems._displayValue);
		// A heal paid for while the first aquilifer is still out sends the second.
		hud.HealFriendlyTroopsButton();
		Assert.Equal(2, Living(ActorBaseProject.EActorType.AQUILIFER));
		Assert.Equal(gems - 7, GameDefines.GlobalDefines.Gems._displayValue);

		// Once banner, barrage, boost and spin are over, the others again cost 5, 7, 20, 10 and 15 gems;
		// the line's cooldown is over, so it is free again.
		Frames(16 * 30);
		UseAbilities(hud);
		Assert.Equal(gems - 64, GameDefines.GlobalDefines.Gems._displayValue);

		// A fallen commander's abilities stay off when the battle resumes.
		battle._pMacroRef.TakeDamage(10000f, battle._pMacroRef.transform.position, Vector3.forward, 0, false, 0);
		Frames(90);
		hud.PauseButton();
		FramesUntil("Pause");
		Shown<Pause>().OnContinuePressed();
		FramesUntil("BattleModeHUD");
		Assert.True(battle._pMacroDefeated && hud.catoButtons[0]._button.isEnabled);
		Assert.False(hud.macroButtons[0]._button.isEnabled || hud.macroButtons[1]._button.isEnabled || hud.macroButtons[2]._button.isEnabled);
	}

	// Each ability's button, and for those placed on the field a tap behind the Roman line.
	private static void UseAbilities(BattleModeHUD hud)
	{
		hud.HealFriendlyTroopsButton();
		hud.PlaceRallyBannerButton();
		Frames(3);
		TapField(new Vector3(-6f, 0f, -11f));
		hud.FireArrowBarrageButton();
		Frames(3);
		TapField(new Vector3(-10f, 0f, -11f));
		hud.HoldTheLineButton();
		Frames(3);
		TapField(new Vector3(0f, 0f, -11f));
		hud.IncreaseATKButton();
		hud.DecapitateButton();
	}
}
