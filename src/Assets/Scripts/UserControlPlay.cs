/*
 * Turns player input into movement and target selection for the first of the level's current
 * characters. Update runs UpdateTouch, which drives an on-screen joystick from a touch on the left
 * half of the screen and then lets the WASD keys override it. It then runs ProcessSelectEnemy,
 * unless that frame's touch was used to move the joystick. basePoints, currentPoints and
 * m_OnHoldIndex hold the touch state, so only one touch steers at a time. A static list of up to
 * ten selected objects is shared by every instance.
 */
using UnityEngine;

public class UserControlPlay : MonoBehaviour
{
	public GUISkin m_GuiSkin;
	public Material MOVE_MATERIAL;
	public Material FRIEND_MATERIAL;
	public Material ENEMY_MATERIAL;
	
	public GameObject ENEMY_SELECT_PERFAB;
	public GameObject FRIEND_SELECT_PERFAB;

	private const int SELECT_LIST_SIZE = 10;

	private GameObject m_selectedGameObject; 
	private float m_lastDist;

	private static GameObject[] m_selectList = new GameObject[SELECT_LIST_SIZE];
	public static int MAX_SKILL_SIZE = 3;
	public static int m_SelectIndex = -1;
	public static bool IsSomeThingOpertion = false;
    public static float TouchCheckDistance = 15.0f;

	/// <summary>
	/// Slots 0 and 1 match the two touch indices checked each frame; INVALID_POS marks a slot with
	/// no active steering touch.
	/// </summary>
	private Vector2[] basePoints = { INVALID_POS, INVALID_POS };
	private Vector2[] currentPoints = { INVALID_POS, INVALID_POS };
	private int m_OnHoldIndex = -1;

	private static Vector2 INVALID_POS = new Vector2( -1, -1 );

	void Start()
	{

	}

	void Update()
	{
		if(!(TutorialManager.Active && TutorialManager.Active.IsActive()) && LevelInfo.GAME_PAUSE)
			return;

		bool bCheckSelectEnmey = true;

		if(LevelInfo.Active && LevelInfo.Active.m_currentCharObjects.Count > 0)
		{
            // change input method to our controller
            UpdateTouch(ref bCheckSelectEnmey);

            if (bCheckSelectEnmey)
            {
                ProcessSelectEnemy();
            }
		}
	}

	// Update For Touch
	void UpdateTouch(ref bool IsCheckSelectEnmey)
	{
		if(UIGameManager.Active == null || !UIGameManager.Active.IsJoystickEnabled())
			return;

        Vector2 vDir = Vector2.zero;

		// process touch input, ignore if the touch on UI
		for( int i = 0; i < 2; i ++ )
		{
			// A new touch is taken only if it misses the UI, starts on the left half of the screen
			// and no other touch is already steering, so the first touch that qualifies wins.
			if(GameInput.OnPressed(i) && !UIManager.instance.DidAnyPointerHitUI())
			{
				// only take the left touches
				if(GameInput.GetMousePoint(i).x < Screen.width/2 && m_OnHoldIndex == -1)
				{
					// check the platform to see whether it's ios or android
					bool Ctl_Supplement_Check = false;

					// On phones the joystick is moved under the finger, except during the
					// select-enemy tutorial, and that touch then does not also select an enemy.
					if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
					{
						// whether tutorial select enemy
						Ctl_Supplement_Check = true; 

						if(TutorialManager.Active && UIGameManager.Active && LevelInfo.Active)
						{
							// if the tutorial is select enemy, change the supplement check to false
							if(TutorialManager.Active.GetActiveType() == TutorialManager.TutorialIndex.Tutorial_SelectEnemy)
							{
								Ctl_Supplement_Check = false; 
							}
						}
					}

					// change the joystick base pos to touch pos
					if(Ctl_Supplement_Check)
					{
						// supplement feature, set the base pos to touch position
						UIGameManager.Active.ChangeJoyStickBGPos(GameInput.GetMousePoint(i));	
						UIGameManager.Active.ChangeJoyStickPos(GameInput.GetMousePoint(i));
						
						IsCheckSelectEnmey = false;
					}

					// check whether the touch on the joystick
					if(Vector2.Distance(GameInput.GetMousePoint(i), UIGameManager.Active.GetJoyStickBGPos()) <= UIGameManager.Active.GetMaxJoyStickOffset() * 2.0f)
					{
						basePoints[i] = UIGameManager.Active.GetJoyStickBGPos();
						UIGameManager.Active.ChangeJoyStickPos(GameInput.GetMousePoint(i) - UIGameManager.Active.GetJoyStickBGPos());
					}

					m_OnHoldIndex = i;
				}
			}
		}
		
		for( int i = 0; i < 2; i ++ )
		{
			if( i == m_OnHoldIndex &&  GameInput.OnHeld(i) )
			{
				currentPoints[i] = GameInput.GetMousePoint(i);
				// Steering needs a valid base and current point with the base on the left half.
				// Speed has three bands. With a maximum offset of 100: a 30 pixel drag (squared
				// 900, at most 2500) gives half speed; an 80 pixel drag (6400) gives V/100, length
				// 0.8; a 150 pixel drag (22500, above 10000) gives the unit direction, with the
				// knob held at the rim.
				if(basePoints[i] != INVALID_POS && currentPoints[i] != INVALID_POS && basePoints[i].x < Screen.width/2)
				{
					// caculate the direction vector
					Vector2 V = currentPoints[i] - basePoints[i];
					// caculate the max offset
					float MaxOffset = UIGameManager.Active.GetMaxJoyStickOffset();
					// direction vector normalized
					Vector2 Dir = V.normalized;
					// the squared distance between basePoint and current point
					float offset = V.sqrMagnitude;

					// if direction vector is too big, use the max offset to create the relative direction vector
                    if (offset > MaxOffset * MaxOffset)
					{
						UIGameManager.Active.ChangeJoyStickPos(Dir*MaxOffset);
						vDir = Dir;
					}
					else	// if direction vector is less or equal to maxOffset, use this vector to create the normalized direction vector
					{
						UIGameManager.Active.ChangeJoyStickPos(GameInput.GetMousePoint(i) - UIGameManager.Active.GetJoyStickBGPos());

						// if the squared distance is less than 0.5*0.5 of maxoffset, bot goes half speed
						if(offset <= MaxOffset*0.5f*MaxOffset*0.5f)
						{
							vDir = Dir*0.5f;
						}
						else
						{
							vDir = V / MaxOffset;
						}
					}
				}
			}
		}
		
		for( int i = 0; i < 2; i ++ )
		{
			// A release ends steering only when it is not over the UI. A release over the UI is
			// caught by the next check once the touch is no longer held.
			if( i == m_OnHoldIndex && GameInput.OnReleased(i) && !UIManager.instance.DidAnyPointerHitUI())
			{
				basePoints[i] = INVALID_POS;
				currentPoints[i] = INVALID_POS;
				UIGameManager.Active.ResetJoyStick();
				m_OnHoldIndex = -1;
			}
		}

		if(m_OnHoldIndex != -1)
		{
			for( int i = 0; i < 2; i ++ )
			{
				// Clears steering when the held touch is gone without a release seen above;
				// currentPoints is left as it was on this path.
				if( i == m_OnHoldIndex && !GameInput.OnHeld(i) && !GameInput.OnPressed(i) && !GameInput.OnPressed(i))
				{
					basePoints[i] = INVALID_POS;
					UIGameManager.Active.ResetJoyStick();
					m_OnHoldIndex = -1;
				}
			}
		}

		// Keyboard Control
		if(LevelInfo.Active && LevelInfo.Active.m_currentCharObjects.Count > 0)
		{
			// The joystick result is applied first, scaled by frame time and the actor's move
			// speed. Any non-zero joystick input ends the move tutorial.
			CharacterAi AI = LevelInfo.Active.m_currentCharObjects[0].GetComponent<CharacterAi>();
			Actor AC = LevelInfo.Active.m_currentCharObjects[0].GetComponent<Actor>();
			AI.m_speed = vDir * Time.deltaTime * AC.GetActorAttr(Attribute.AttributeEnum.MOVE_SPEED);
			
			if(vDir != Vector2.zero && TutorialManager.Active)
			{
				TutorialManager.Active.EndTutorial(TutorialManager.TutorialIndex.Tutorial_Move);
			}

			vDir = Vector2.zero;
			
			if(Input.GetKey (KeyCode.W)) 
			{
				vDir += new Vector2(0,1);
			}
			if(Input.GetKey (KeyCode.A)) 
			{
				vDir += new Vector2(-1,0);
			}
			if(Input.GetKey (KeyCode.S)) 
			{
				vDir += new Vector2(0,-1);
			}
			
			if(Input.GetKey (KeyCode.D)) 
			{
				vDir += new Vector2(1,0);
			}
			
			// The WASD vectors are summed and normalised, so diagonals are not faster. They
			// replace the joystick speed only when the sum is non-zero; A with D cancels out and
			// leaves the joystick speed in place.
			if(vDir != Vector2.zero)
			{
				AI.m_speed = vDir.normalized * Time.deltaTime * AC.GetActorAttr(Attribute.AttributeEnum.MOVE_SPEED);
			}
		}	
	}
	
	public static void SelectPlayer(GameObject player)
	{
	}


	/// <summary>
	/// Only indices 0 to 3 map into LevelInfo.Active.m_charObject; any other index gives null.
	/// LevelInfo.Active must be set.
	/// </summary>
	public static GameObject GetPlayerByIndex(int index)
	{
		GameObject go = null;
		
		switch(index)
		{
		case 0:
			go =  LevelInfo.Active.m_charObject[0];	
			break;
		case 2:
			go = LevelInfo.Active.m_charObject[2];	
			break;
		case 1:
			go = LevelInfo.Active.m_charObject[1];	
			break;
		case 3:
			go = LevelInfo.Active.m_charObject[3];	
			break;
		default:
			break;
		}

		return go;
	}

	public static int GetIndexByPlayer(GameObject go)
	{
		if(go == LevelInfo.Active.m_charObject[0])
		{
			return 0;
		}
		else if(go == LevelInfo.Active.m_charObject[2])
		{
			return 2;
		}
		else if(go == LevelInfo.Active.m_charObject[1])
		{
			return 1;
		}
		else if(go == LevelInfo.Active.m_charObject[3])
		{
			return 3;
		}

		return -1;
	}



	/// <summary>
	/// Returns true if the object is already listed (compared by instance ID) or was stored in the
	/// first empty slot. Returns false only when all ten slots are full.
	/// </summary>
	public static bool AddSelectPlayer(GameObject player)
	{
			bool ret = false;
			foreach(GameObject go in m_selectList)
			{
				if(go)
				{
					if(player.GetInstanceID() == go.GetInstanceID())
					{
						ret = true;
						return ret;
					}
				}
			}



			for(int i = 0; i < SELECT_LIST_SIZE; ++i)
			{
					if(m_selectList[i] == null)
					{
						m_selectList[i] = player;
						ret = true;
						
						Actor AC = (m_selectList[i].GetComponent(typeof(Actor)) as Actor);
						if(AC)
						{
							UserControlPlay.SelectPlayer(player);
						}

						break;
					}
			}

			return ret;
	}

	public static void ClearSelectPlayer()
	{
		for(int i = 0; i < SELECT_LIST_SIZE; ++i)
		{
			if(m_selectList[i])
			{
				Actor Ac = (m_selectList[i].GetComponent(typeof(Actor)) as Actor);
				if(Ac)
				{
					Ac.SetUserSelectCircleActive(false);
				}
			
				m_selectList[i] = null;
			}
		}
	}

	/// <summary>
	/// Empties every slot holding this object and hides its selection circle; a null argument does
	/// nothing.
	/// </summary>
	public static void ClearSelectPlayer(GameObject go)
	{
		if(go)
		{
 			for(int i = 0; i < SELECT_LIST_SIZE; ++i)
			{
					if(m_selectList[i] == go)
					{
						Actor Ac = (m_selectList[i].GetComponent(typeof(Actor)) as Actor);
						if(Ac)
						{
							Ac.SetUserSelectCircleActive(false);
						}
		
						m_selectList[i] = null;
					}
			}
		}
	}

	void UiShrinkSkillAnimtion(int charIndex)
	{
	}
	void UiExtendSkillAnimtion(int charIndex)
	{
	}
	void UiSkillAnimtion(int charIndex)
	{
	}

	void ProcessSelectEnemy()
	{
		// Selection runs when enemy selection is enabled, or during the select-enemy tutorial even
		// while it is disabled.
		if(UIGameManager.Active == null || (!UIGameManager.Active.IsEnemySelectEnabled() && (!TutorialManager.Active || TutorialManager.Active.GetActiveType() != TutorialManager.TutorialIndex.Tutorial_SelectEnemy)))
			return;

		for( int i = 0; i < 2; i ++ )
		{
			if(GameInput.OnPressed(i))
			{
				Ray Ray2D = Camera.main.ScreenPointToRay(GameInput.GetMousePoint(i));
				RaycastHit hit;

				// The press is projected onto the background layer. Enemies within radius 2 of
				// that point are then gathered, and the one whose position lies nearest the point
				// is chosen.
				if(Physics.Raycast(Ray2D, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer(Global.Bg_Layer)))
				{
					Collider [] hitColliders = Physics.OverlapSphere(hit.point, 2.0f, 1 << LayerMask.NameToLayer(Global.Enemy_Layer)); 

					float distance = 100.0f;
					GameObject objectHit = null;

					// check all hits radius 2 around the hit point, select around enemy
					foreach (var hitCollider in hitColliders)
					{
						float dist = Vector3.Distance(hit.point, hitCollider.gameObject.transform.position);
						if(dist < distance)
						{
							objectHit = hitCollider.gameObject;
							distance = dist;
						}
					}

					// A successful pick counts toward m_selectEnemyTime and ends the select-enemy
					// tutorial when it is that tutorial's target. The loop then stops, so a second
					// touch in the same frame cannot also select.
					if(objectHit)
					{
						SelectEnemy(objectHit);

						if(LevelInfo.Active)
						{
							LevelInfo.Active.m_selectEnemyTime ++;
						}

						// tutorial for select the enemy
						if(TutorialManager.Active)
						{	
							if(TutorialManager.Active.GetSelectEnemy() == objectHit)
							{
								TutorialManager.Active.EndTutorial(TutorialManager.TutorialIndex.Tutorial_SelectEnemy);
							}
						}

						// only take one select event
						break;
					}
				}	
			}
		}
	}

	void SelectEnemy(GameObject hit)
	{
		if(Global.IsValidObject(hit))
		{
			if(LevelInfo.Active && LevelInfo.Active.m_currentCharObjects.Count > 0)
			{
				GameObject CurrentPlayerObject = LevelInfo.Active.m_currentCharObjects[0];
				Actor AC = CurrentPlayerObject.GetComponent<Actor>();
				CharacterAi AI = CurrentPlayerObject.GetComponent<CharacterAi>();

				if(AC && AI)
				{
					// The target is set only within attack radius, but the aim marker is still
					// shown for an enemy out of range.
					if(AC.IsInAttackRadius(hit.transform.gameObject))
					{
						AC.SetUserSelectTarget(hit.transform.gameObject);
					}
					
					// A new aim effect is created only while the character has none. It is
					// parented to the enemy so it follows it, and SetSelfDestroy(true) is called
					// on it.
					if(AI.m_aimEffect && AI.AimEffectObj == null)
					{
						GameObject target = (GameObject)Instantiate(AI.m_aimEffect, hit.transform.position, hit.transform.rotation);
						AI.AimEffectObj = target;
						target.transform.parent = hit.transform;
						ValkyrieEffect VR = target.GetComponent<ValkyrieEffect>();
						if(VR) VR.SetSelfDestroy(true);
					}
				}	
			}
		}
	}
}
