/*
 * Tracks which of 33 achievements the current player has earned and reports them to Game Center
 * and WiGame. An Achievement enum value is the index into AchievementIds, WiGameAchievementIds and
 * the player's m_achievementStatus and m_achievementSendStatus arrays, so all four must keep the
 * same order. ReportAchievement earns one achievement locally, shows a message and reports it.
 * ReportAllAchievements resends any earned achievement whose report has not been confirmed.
 * reportAchievementFinished maps a Game Center string ID back to its index and sets that send
 * flag, which stops later resends.
 */
using UnityEngine;

public class AchievementManager
{
	/// <summary>
	/// Only values 0 to 32 are valid indexes into the ID arrays and status flags.
	/// Achievement_Invalid is -1, and ACHIEVEMENT_NUMBER is 33, the count, so neither has an array
	/// slot.
	/// </summary>
	public enum Achievement
	{
		Achievement_Invalid = -1,
		Achievement_FirstBlood,
		Achievement_300,
		Achievement_Reaper,
		Achievement_Undertaker,
		Achievement_Death,
		
		Achievement_StartFromHere,
		Achievement_ComeOnAliens,
		Achievement_NotEnough,
		Achievement_HowManyOfThem,
		Achievement_HangOn,
		
		Achievement_LegendaryProtector,
		Achievement_RichMan,
		Achievement_Wealthy,
		Achievement_Millionaire,
		Achievement_WhoIsTheBoss,

		Achievement_NewJacket,
		Achievement_NewPants,
		Achievement_NewCap,
		Achievement_Fashionist,
		Achievement_Masquerade,

		Achievement_Mercenary,
		Achievement_Veteran,
		Achievement_Warlord,
		Achievement_Artillerist,

		Achievement_ThatsClose,
		Achievement_TheSaferTheBetter,
		Achievement_JustABeginning,
		Achievement_StillAlive,
		Achievement_Savior,
		
		Achievement_ExtremeBlack,

		Achievement_Skilled,
		Achievement_Expert,
		Achievement_Master,
		
		ACHIEVEMENT_NUMBER,
	}
	
	/// <summary>
	/// Game Center IDs in enum order, where entry i belongs to enum value i.
	/// reportAchievementFinished searches this array to turn an ID back into its index, and the
	/// WiGame array below must follow the same order.
	/// </summary>
	public static string[] AchievementIds = 
		new string[]
		{
			"FirstBlood",
			"300",
			"Reaper",
			"Undertaker",
			"Death",
			
			"StartFromHere",
			"ComeOnAliens",
			"NotEnough",
			"HowManyOfThem",
			"HangOn",
			
			"LegendaryProtector",
			"RichMan",
			"Wealthy",
			"Millionaire",
			"WhoIsTheBoss",
			
			"NewJacket",
			"NewPants",
			"NewCap",
			"Fashionist",
			"Masquerade",
			
			"Mercenary",
			"Veteran",
			"Warlord",
			"Artillerist",
			
			"ThatsClose",
			"TheSaferTheBetter",
			"JustABeginning",
			"StillAlive",
			"Savior",
			
			"ExtremeBlack",
			
			"Skilled",
			"Expert",
			"Master",
		};
	
	//------------------WiGame
	public static string[] WiGameAchievementIds = 
		new string[] 
	{
		"1a3627c21055a73a",
		"5152009a9bbb1ada",
		"d094eb316c3a04da",
		"e548cfde164846d2",
		"7f04a7851d2d6bb1",
		"c6c72c73b97c7c99",
		"e5d2d9b1811fa72b",
		"c8b78ff82d08b5ba",
		"cfc165617174f44d",
		"fb1a21819ffc4f2c",
		"0444f260804df2c1",
		"87a287dfcfe3796b",
		"66772363b0e3a6f6",
		"76506aed3a8b3b05",
		"abfaafc3514bc7e9",
		"f9452736606fe6c0",
		"a667294e2585c73c",
		"d58c11ae251dc666",
		"fb8a49e8aaba04ea",
		"ebbc3aba8bf9fd70",
		"78353625ab39a6be",
		"592e379f42b7f8cd",
		"e9276bdb75293145",
		"10f0374f0e1b5274",
		"6cf4b12852726337",
		"8c8c6ae06e912548",
		"189fd9b073cf2743",
		"b4192bdeb866b477",
		"d38ae65882f9b9b2",
		"3f0f2a587d9a07c6",
		"8287bb5fd62aca03",
		"4a44704b0ca5e374",
		"b9ca122c87651724"
	};
	
	static public void ReportAllAchievements()
	{
		// The loop runs over the player's status array, so that array must not be longer than the
		// 33 entries of each ID array.
		for (int i = 0; i < DataCache.CurrentPlayerInfo.m_achievementStatus.Length; ++i)
		{
			if (DataCache.CurrentPlayerInfo.m_achievementStatus[i])
			{
				// Resends only achievements that are earned but not yet confirmed. Unlike
				// ReportAchievement, this path also needs a Game Center login before the WiGame
				// unlock is sent.
				if (!DataCache.CurrentPlayerInfo.m_achievementSendStatus[i] && Global.IsNetworkReachable() && Global.IsLoginedGameCenter())
				{
					// GameCenter
					GameCenterBinding.reportAchievement(AchievementManager.AchievementIds[i], 100);
					
					// Wi
					WiGameWrapper.UnlockAchievement(WiGameAchievementIds[i]);
				}
			}
		}
	}
	
	static public void ReportAchievement(Achievement id)
	{
		// An achievement is earned once: this early return keeps a repeat call from showing the
		// message or reporting again.
		if (DataCache.CurrentPlayerInfo.m_achievementStatus[(int)id])
		{
			return;
		}

		// The local flag is set before any network step, so the achievement counts as earned even
		// offline. Its send flag stays false, so ReportAllAchievements can send it later.
		DataCache.CurrentPlayerInfo.SetAchievementStatus((int)id,true);
		
		// The message is text entry 177 followed by the achievement's name, both looked up in the
		// current UICharacterSelect language.
		MessageManger.AddNewInfo(DataTables.GetTextDataByID(177, UICharacterSelect.LanguageType) + GetAchievementIdString(id));
		
		// The WiGame unlock needs only network reach, while the Game Center report also needs a
		// login.
		if (Global.IsNetworkReachable())
		{
			if (Global.IsLoginedGameCenter())
			{
				GameCenterBinding.reportAchievement(AchievementIds[(int)id], 100);
			}
			
			//--------------WiGame------------------
			WiGameWrapper.UnlockAchievement(WiGameAchievementIds[(int)id]);
		}
	}
	
	/// <summary>
	/// Maps each achievement to its text table entry in the current language. Values with no case,
	/// such as Achievement_Invalid and ACHIEVEMENT_NUMBER, keep the empty string.
	/// </summary>
	static public string GetAchievementIdString(Achievement id)
	{
		string ret = string.Empty;
		
		switch (id)
		{
		case Achievement.Achievement_FirstBlood:
			ret = DataTables.GetTextDataByID(143, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_300:
			ret = DataTables.GetTextDataByID(144, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Reaper:
			ret = DataTables.GetTextDataByID(145, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Undertaker:
			ret = DataTables.GetTextDataByID(146, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Death:
			ret = DataTables.GetTextDataByID(147, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_StartFromHere:
			ret = DataTables.GetTextDataByID(148, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_ComeOnAliens:
			ret = DataTables.GetTextDataByID(149, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_NotEnough:
			ret = DataTables.GetTextDataByID(150, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_HowManyOfThem:
			ret = DataTables.GetTextDataByID(151, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_HangOn:
			ret = DataTables.GetTextDataByID(152, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_LegendaryProtector:
			ret = DataTables.GetTextDataByID(153, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_RichMan:
			ret = DataTables.GetTextDataByID(154, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Wealthy:
			ret = DataTables.GetTextDataByID(155, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Millionaire:
			ret = DataTables.GetTextDataByID(156, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_WhoIsTheBoss:
			ret = DataTables.GetTextDataByID(157, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_NewJacket:
			ret = DataTables.GetTextDataByID(158, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_NewPants:
			ret = DataTables.GetTextDataByID(159, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_NewCap:
			ret = DataTables.GetTextDataByID(160, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Fashionist:
			ret = DataTables.GetTextDataByID(161, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Masquerade:
			ret = DataTables.GetTextDataByID(162, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Mercenary:
			ret = DataTables.GetTextDataByID(163, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Veteran:
			ret = DataTables.GetTextDataByID(164, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Warlord:
			ret = DataTables.GetTextDataByID(165, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Artillerist:
			ret = DataTables.GetTextDataByID(166, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_ThatsClose:
			ret = DataTables.GetTextDataByID(167, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_TheSaferTheBetter:
			ret = DataTables.GetTextDataByID(168, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_JustABeginning:
			ret = DataTables.GetTextDataByID(169, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_StillAlive:
			ret = DataTables.GetTextDataByID(170, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Savior:
			ret = DataTables.GetTextDataByID(171, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_ExtremeBlack:
			ret = DataTables.GetTextDataByID(172, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Skilled:
			ret = DataTables.GetTextDataByID(174, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Expert:
			ret = DataTables.GetTextDataByID(175, UICharacterSelect.LanguageType);
			break;
		case Achievement.Achievement_Master:
			ret = DataTables.GetTextDataByID(176, UICharacterSelect.LanguageType);
			break;
		}
		
		return ret;
	}
	
	public static bool IsHaveAchievement(Achievement id)
	{		
		// Reads only the local earned flag, not whether a report was confirmed.
		return DataCache.CurrentPlayerInfo.m_achievementStatus[(int)id];
	}
	
	/// <summary>
	/// Finds the first Game Center ID equal to the given one and marks its send flag, so
	/// ReportAllAchievements skips it from then on. An ID not in the array changes nothing.
	/// </summary>
	static public void reportAchievementFinished(string id)
	{
		for (int i = 0; i < AchievementIds.Length; ++i)
		{
			if (AchievementIds[i] == id)
			{
				DataCache.CurrentPlayerInfo.SetAchievementSendStatus(i, true);
				break;
			}
		}
	}
	
	static public void reportAchievementFailed(string error)
	{
	}
	
	public static void ShowAchievement()
	{
		// Opens the Game Center achievement view only when logged in; otherwise it does nothing.
		if (Global.IsLoginedGameCenter())
		{
			GameCenterBinding.showAchievements();
		}
	}
}
