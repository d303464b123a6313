using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Game constants and settings: scene names, analytics event names, achievement ids, daily quest
/// types, chat channels, costs, limits and PlayerPrefs keys.
/// </summary>
public class Values {

	public enum miniGameType { match3 }

	public enum musicNames { newMusic, youwin, youlose }

	// Scene names, indexed by the scn_* constants.
	public static string[] scenes = {
		"MainMenu", "HomeScreen", "EpisodeSelection", "Quests", "Match3", "HiddenObject",
		"Battle", "PVPMenu", "DeckBuilder", "StoreScreen", "CardCollection", "WheelOfFortune"
	};
	public const int scn_mainMenu = 0;
	public const int scn_homeScreen = 1;
	public const int scn_epiSelection = 2;
	public const int scn_quests = 3;
	public const int scn_match3 = 4;
	public const int scn_hiddenObj = 5;
	public const int scn_battle = 6;
	public const int scn_pvpMenu = 7;
	public const int scn_deckBuilder = 8;
	public const int scn_storeScreen = 9;
	public const int scn_cardCollection = 10;
	public const int scn_wheelOfFortune = 11;

	// Match-3 symbols; sprites are "Sprites/Match3Symbols/i_" + name. Cards carry the first six; the
	// seventh only fills boards (Match3Mode's tutorial board holds index 6).
	public static string[] symbolNames = { "fire", "water", "earth", "air", "light", "dark", "spirit" };

	// Daily quest types (DailyQuestsMeta.questType).
	public const int dq_playMatch3 = 1;
	public const int dq_winMatch3 = 2;
	public const int dq_playHO = 3;
	public const int dq_winHO = 4;
	public const int dq_playPVP = 5;
	public const int dq_winPVP = 6;
	public const int dq_usePowerUps = 7;
	public const int dq_enhance = 8;
	public const int dq_evolve = 9;
	public const int dq_level = 10;

	// Notification types (ServerData.CreateNoti).
	public const int n_stolenCard = 1;
	public const int n_PVPBattle = 2;

	// Analytics events.
	public static bool amplitudeOn = true;
	public static string al_avatarInitial = "Avatar Initial";
	public static string al_dailyQuestClaim = "Daily Quest Claim";
	public static string al_goldEarned = "Gold Earned";
	public static string al_silverEarned = "Silver Earned";
	public static string al_inAppPurchaseCompleted = "In App Purchase Completed";
	public static string al_levelUp = "Level Up";
	public static string al_match3TutReplay = "Match3 Tutorial Replay";
	public static string al_quest = "Quest";
	public static string al_tutorialEvent = "Tutorial";
	public static string al_twitterEvent = "Twitter";
	public static string al_usedPowerUp = "Used Power Up";

	// Achievements.
	public static string ach_level5Android = "achievement_level_5";
	public static string ach_level10Android = "achievement_level_10";
	public static string ach_level20Android = "achievement_level_20";
	public static string ach_match3Android = "achievement_match3";
	public static string ach_win100Match3Android = "achievement_win_100_match3";
	public static string ach_powerupAndroid = "achievement_powerup";
	public static string ach_memoryAndroid = "achievement_memory";
	public static string ach_use10HintHOAndroid = "achievement_use_10_hints";
	public static string ach_win100HOAndroid = "achievement_win_100_hidden_object";

	// PlayerPrefs keys of the achievement counters.
	public static string match3Count = "match3Count";
	public static string hOCount = "hOCount";
	public static string hintCount = "hintCount";
	public static string powerUpCount = "powerUpCount";

	// Chat.
	public static int chatLimit = 50;
	public static bool enableSaveChatToServer = true;
	public static string globalChannel = "global";
	public static string season1Channel = "season1";
	public static string season2Channel = "season2";
	public static string globalInitialMessage = "Welcome to the global chat. Be kind to each other!";
	public static string season1InitialMessage = "Chat with the players of season 1.";
	public static string season2InitialMessage = "Chat with the players of season 2.";

	// Daily reward: base amounts, growth per consecutive day, and the days that give a card.
	public static int dailyGold = 5;
	public static int dailySilver = 100;
	public static float dailyRate = 0.5f;
	public static int[] dailyRewardCardDays = { 3, 6 };

	// Costs, limits and rewards.
	public static int bonusTimeGoldCost = 15;
	public static int bp_pvpCost = 1;
	public static int enhanceCost = 200;
	public static int maximumInventory = 100;
	public static int rarityCommon = 1;
	public static int Match3MaxDifficulty = 10;
	public static int levelUpGoldReward = 5;
	public static Dictionary<int, LevelUpIncentive> levelUpIncentives = new Dictionary<int, LevelUpIncentive> {
		{ 5, new LevelUpIncentive { levelUpGold = 20 } },
		{ 10, new LevelUpIncentive { levelUpGold = 30 } },
		{ 20, new LevelUpIncentive { levelUpGold = 50 } }
	};
	public static string[] match3CommonPowerUp = { "Shuffle", "Hammer", "Bomb", "Swap" };
	public static string[] match3ElitePowerUp = { "Heal", "Strike" };

	// Seasons: level that opens season 2, levels between later seasons, and how many expired
	// seasons the season arrows skip.
	public static int season2UnlockLevel = 10;
	public static int seasonUnlockLevelOffset = 5;
	public static int seasonExpiredOffset = 0;

	// Rating prompt.
	public static bool rateAllowedAndroid = true;
	public static int rateLevel = 4;
	public static int upperLimitRateLevel = 15;
	public static string rateMessage = "Enjoying the game? Please take a moment to rate it.";
	public static string rateURLiOS = string.Empty;

	// Hidden object backgrounds, by name; relative image names, completed by ServerData's image setting.
	public static Dictionary<string, Uri> hiddenObjBGList = new Dictionary<string, Uri> {
		{ "BG1", new Uri("hiddenObject/BG1.png", UriKind.Relative) },
		{ "BG2", new Uri("hiddenObject/BG2.png", UriKind.Relative) },
		{ "BG3", new Uri("hiddenObject/BG3.png", UriKind.Relative) },
		{ "BG4", new Uri("hiddenObject/BG4.png", UriKind.Relative) },
		{ "BG5", new Uri("hiddenObject/BG5.png", UriKind.Relative) }
	};

	// Session state.
	public static GameObject music;	// the kept music object; null when a scene was opened directly
	public static int currStoreTab = 0;
	public static int totalImageLoaded = 0;
	public static bool checkEpisodeAdvanceNeeded = false;

	public static bool serverInitComplete() {
		ServerData srvr = ServerData.Instance;
		return srvr != null && srvr.metaDataloaded && srvr.allStartupDataLoaded;
	}
}
