/*
 * Draws an immediate-mode level menu on each OnGUI pass with the assigned skin. One button loads
 * the selected character's current wave and a slider scrolls a column of buttons for numbered
 * waves. A last button opens the shop, and every wave button sets LevelInfo.m_showGUI before
 * loading.
 */
using UnityEngine;

public class UILevelSelect : MonoBehaviour {
	public GUISkin		 m_skin;

	private float		m_SliderListValue;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		LevelSelectLogic();
	}
	
	
	void OnGUI()
	{
		GUI.skin = m_skin;
		LevelSelectGUI();
	}
	
	private void LevelSelectGUI()
	{
		int centerX = Screen.width/2;
		int centerY = Screen.height/2;
		int buttonWidth = 200;
		int buttonHeight = 70;
		int meanDis = -35;
		
		string sceneName = "Wave_" + DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
			
		if(GUI.Button(new Rect(centerX, centerY + meanDis, buttonWidth, buttonHeight), sceneName))
		{
			LevelInfo.m_showGUI = true;
			
			Global.LoadScene(sceneName);
		}
		
		Rect verticalListRect = new Rect(Screen.width-220, 10, 30, Screen.height-150);
		m_SliderListValue = GUI.VerticalSlider(verticalListRect, m_SliderListValue, 0.0f, Application.levelCount - 4);
		
		// Test
		centerX = Screen.width-210;
		centerY = 10;
		// The slider value becomes a pixel offset at 80 per step, which matches the 80-pixel
		// button spacing. A value of 2.5 lifts the list by 200, so the first button is drawn at y
		// -190.
		meanDis = (int)(m_SliderListValue*80);
		
		for(int i=0; i<Application.levelCount - 6; i++)
		{
			sceneName = "Wave_" + (i+1);
			
			if(GUI.Button(new Rect(centerX, centerY - meanDis, buttonWidth, buttonHeight), sceneName))
			{
				LevelInfo.m_showGUI = true;
				
				Global.LoadScene(sceneName);
			}
			
			centerY += 80;
		}
		
		if(GUI.Button(new Rect(200,Screen.height-100,100,100),"Store"))
		{
			Global.LoadScene(Global.ShopSceneName);
		}
	}
	
	private void LevelSelectLogic()
	{
	}
	
}
