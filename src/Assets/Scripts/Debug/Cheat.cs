/*
 * A hidden debug menu that changes the saved player state. Update turns it on once there has been
 * a press inside each of the four 300-pixel screen corners, in any order and over any number of
 * frames. After that, OnGUI shows one button, and that button opens a column of actions on
 * DataCache.CurrentPlayerInfo.
 */
using UnityEngine;

public class Cheat : MonoBehaviour
{
	
	private bool isCheat = false;
	private bool isCheatSubmenu = false;
	
	public static bool IsCanSelectLevel = false;
	
	/// <summary>
	/// The player's real wave levels, saved by Unlock Level so that Relock Level can restore them.
	/// If Relock comes first, both campaigns drop to 1.
	/// </summary>
	private int m_nonCheatGunWaveLevel = 1;
	private int m_nonCheatExploadWaveLevel = 1;
	/// <summary>
	/// Keeps a second Unlock Level from overwriting the saved levels with 39.
	/// </summary>
	private bool m_isLevelUnlocked = false;
	
	/// <summary>
	/// Corner flags are never cleared, so the taps may be spread out over time. Once all four are
	/// set, the menu stays on for this component's lifetime.
	/// </summary>
	private bool bottomLeftTapped = false;
	private bool bottomRightTapped = false;
	private bool topRightTapped = false;
	private bool topLeftTapped = false;
	
	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		if(!isCheat)
		{
			if(GameInput.OnPressed(0))
			{
				// These checks treat a y below 300 as the bottom edge and a y within 300 of
				// Screen.height as the top.
				if(GameInput.GetMousePoint(0).x < 300)
				{
					if(GameInput.GetMousePoint(0).y < 300)
					{
						bottomLeftTapped = true;
					}
				}
				
				if(GameInput.GetMousePoint(0).x > Screen.width-300)
				{
					if(GameInput.GetMousePoint(0).y < 300)
					{
						bottomRightTapped = true;
					}
				}
				
				if(GameInput.GetMousePoint(0).x > Screen.width-300)
				{
					if(GameInput.GetMousePoint(0).y > Screen.height-300)
					{
						topRightTapped = true;
					}
				}
				
				if(GameInput.GetMousePoint(0).x < 300)
				{
					if(GameInput.GetMousePoint(0).y > Screen.height-300)
					{
						topLeftTapped = true;
					}
				}
			}
			
			if(bottomLeftTapped && bottomRightTapped && topRightTapped && topLeftTapped)
			{
				isCheat = true;
			}
		}
	}
	
	void OnGUI()
	{
		if(!isCheat)
		{
			return;
		}
		
		if(!isCheatSubmenu)
		{
			if(GUI.Button(new Rect(10,10,200,70), "Cheat Menu"))
			{
				isCheatSubmenu = true;
			}
		}
		else
		{
			// Each posY += height moves the next button down, giving rows at y 10, 80, 150 and so
			// on.
			int posX = 10;
			int posY = 10;
			int width = 200;
			int height = 70;
			
			if(GUI.Button(new Rect(posX,posY,width,height), "Add Asset"))
			{
				DataCache.CurrentPlayerInfo.AddGold(5000000);
				DataCache.CurrentPlayerInfo.AddSilicon(50000);
			}
			
			if(GUI.Button(new Rect(posX,posY+=height,width,height), "Clear Money"))
			{
				// Subtracting the current balance brings gold and silicon to zero.
				DataCache.CurrentPlayerInfo.SubGold(DataCache.CurrentPlayerInfo.Gold);
				DataCache.CurrentPlayerInfo.SubSilicon(DataCache.CurrentPlayerInfo.Silicon);
			}
			
			if(GUI.Button(new Rect(posX,posY+=height,width,height), "Unlock Level"))
			{
				if(!m_isLevelUnlocked) m_nonCheatGunWaveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)Global.CampaignID.Gun_Defense);
				DataCache.CurrentPlayerInfo.SetWaveLevel((int)Global.CampaignID.Gun_Defense, 39);
				
				if(!m_isLevelUnlocked) m_nonCheatExploadWaveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)Global.CampaignID.Explode_Defense);
				DataCache.CurrentPlayerInfo.SetWaveLevel((int)Global.CampaignID.Explode_Defense, 39);
				m_isLevelUnlocked = true;
			}
			
			if(GUI.Button(new Rect(posX,posY+=height,width,height), "Relock Level"))
			{
				DataCache.CurrentPlayerInfo.SetWaveLevel((int)Global.CampaignID.Gun_Defense, m_nonCheatGunWaveLevel);
				DataCache.CurrentPlayerInfo.SetWaveLevel((int)Global.CampaignID.Explode_Defense, m_nonCheatExploadWaveLevel);
				m_isLevelUnlocked = false;
			}
			
			if(GUI.Button(new Rect(posX,posY+=height,width,height), "UnLockExploder"))
			{
				DataCache.CurrentPlayerInfo.SetCanSelectExpload(true);
			}
			
			if(GUI.Button(new Rect(posX,posY+=height,width,height), "Reset Data"))
			{
				DataCache.CurrentPlayerInfo.ResetSaveData();
				
				// Game Center achievements are reset only when Game Center is available and the
				// player is authenticated; otherwise only ResetSaveData runs.
				if (GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()) 
				{
					GameCenterBinding.resetAchievements();
				}
			}
			
			if(GUI.Button(new Rect(posX,posY+=height,width,height), "Select Level"))
			{
				// Static, so it can be read without a Cheat instance. Nothing here sets it back to
				// false.
				IsCanSelectLevel = true;
			}
		}
	}
}
