/*
 * Implements a skill that selects up to m_maxHitNum targets nearest the user within
 * m_effectRadius. Then, every m_Interval seconds, it attaches one animated effect to the next
 * target and hands the effect the damage and the user. IsCanUse loads damage and hit count from
 * the skill table for the current level, and it refuses use when no target is found. Using starts
 * the repeating logic call. UseOver stops that call once every selected slot has been handled,
 * waits for all effect animations to end, tells each effect to explode and returns the skill to
 * WAITED. m_count is the shared cursor over m_aimObject across these calls.
 */
using UnityEngine;
using StriveEnums;

/// <summary>
/// Name:Valkyrie
/// Intro:End of Valkyries:The Valkyries descend from Valhalla and then assailed enemies.
/// Rule:The nearest targets within the effect radius are struck, up to the maximum hit number. 
/// Effect:The swords and archery to the target group to give enemies a certain armor attacks damage
/// </summary>
public class Valkyrie : Skill 
{
    public GameObject m_targetEffectPrefab; // The target prefab to be displayed at the target position
    public GameObject m_ExplosionPerfab;
    public TargetType m_tagetType = TargetType.Enemy;

	public float m_effectRadius = 5f;
				
	/// <summary>
	/// Sizes both the target and effect arrays; SetMaxHitNum ignores values outside 1 to 10.
	/// </summary>
	private const int m_aimListSize = 10;
	
	private GameObject[] m_aimObject = new GameObject[m_aimListSize];
	private GameObject[] m_aimEffectObject = new GameObject[m_aimListSize];
	public float m_damage = 30f;
	
	public float m_Interval = 0.5f;
	
	private int m_count = 0,
				m_SelectNum = 0;
	public int m_maxHitNum = 3;

	protected override bool IsCanUse()
	{
		int level	=	DataCache.CurrentPlayerInfo.GetSkillLevel((int)m_skillType,(int)UICharacterSelect.SelectCharacterType);
        SkillData data = DataTables.GetSkillData((int)m_skillType, level);
		
		if (null != data)
		{
		    m_damage = data.m_attack_power;
		    SetMaxHitNum(data.m_valkyrie_number);
		}
     
		// m_SelectNum is the number of selected targets; UseOver compares it with m_count to tell
		// when every target has been handled.
		m_SelectNum = FindTaget(); 
		
		if(m_SelectNum <= 0)
			return false;
		
		return true;
	}
    protected override void WaitingSelect()
    {
        base.WaitingSelect();
        m_count = 0;
    }
	public void SetMaxHitNum(int hitNum)
	{
		if(hitNum > 0 && hitNum <= m_aimListSize)
			m_maxHitNum = hitNum;
	}
	private int FindTaget()
	{
		int found = 0;
		
		if(m_skillUser != null)
		{
			GameObject []targets = null;
			
			if(m_tagetType == TargetType.Enemy)
			{
				targets = LevelInfo.Active.m_currentEnemyObjects.ToArray();
			}
			else if(m_tagetType == TargetType.Selection)
			{
				targets = LevelInfo.Active.m_currentCharObjects.ToArray();
			}
		
			// Sorts targets by distance to the user, nearest first. Each inner pass swaps any
			// nearer later entry into slot i, so slot i ends up holding the nearest of the rest.
			for(int i = 0;i < targets.Length;i++)
			{
				for(int u = i + 1;u < targets.Length;u++)
				{
					float d1 = Vector3.Distance(targets[i].transform.position,m_skillUser.transform.position);
					float d2 = Vector3.Distance(targets[u].transform.position,m_skillUser.transform.position);
	
					if(d2 < d1)
					{
						GameObject g = targets[i];
						targets[i] = targets[u];
						targets[u] = g;
					}
				}
			}
			
	        for (int i = 0; i < targets.Length; ++i)
	        {
	        	// Because the array is sorted, the first m_maxHitNum entries inside the radius are
	        	// the nearest ones. For example, with radius 5, targets at 2, 4 and 7 and a
	        	// maximum of 3, two targets are selected.
	        	if(targets[i] && (Vector3.Distance(targets[i].transform.position,m_skillUser.transform.position) < m_effectRadius))
		        {
		            m_aimObject[found] = targets[i];
					found++;
					if(found >= m_maxHitNum)
					{
						break;
					}
		        }
	        }
		}
        
        return found;
	}
	
    protected override void Using()
    {
    	base.Using();
      
        InvokeRepeating("logic", 0.1f, m_Interval);
    }
	protected override void UseOver()
	{
        if (m_SelectNum <= m_count){
			CancelInvoke("logic");
			
			bool checkAnimation = true;
			
			foreach(GameObject go in m_aimEffectObject){
				if(go && go.animation.IsPlaying(Global.Animation_Valkyrie)){
					checkAnimation = false;
				}
			}
			
			if(checkAnimation){
				foreach(GameObject go in m_aimEffectObject){
					if(go){
						go.SendMessage("StarExplode",SendMessageOptions.DontRequireReceiver);
					}
				}
				
				State = SKILL_STATE.WAITED;
			}
		}
	}
	
	void logic()
    {
	    for (int i = 0; i < m_aimObject.Length; ++i)
	    {
	        // Only the slot at m_count is handled. A null slot advances the cursor, and the loop
	        // goes on to the next slot in the same call. The break after a created effect limits
	        // each call to one effect.
	        if (m_count == i)
	        {
	        	if(m_aimObject[i] == null)
				{
					m_count++;
				}
            	else if (m_targetEffectPrefab)
            	{
            		GameObject effect = GameObject.Instantiate(m_targetEffectPrefab, m_aimObject[i].transform.position,m_aimObject[i].transform.rotation) as GameObject;
            		Animation effectAnim = effect.GetComponent(typeof(Animation)) as Animation;
            		
            		if(effectAnim)
					{
						m_aimEffectObject[i] = effectAnim.gameObject;
	              		effectAnim.transform.parent = m_aimObject[i].transform;
	              		
	              		effectAnim.wrapMode = WrapMode.Once;
	              		effectAnim[Global.Animation_Valkyrie].speed = 0.6f;
	              		effectAnim.Play(Global.Animation_Valkyrie);
	              		
	              		ValkyrieEffect valkyrieEffect = m_aimEffectObject[i].GetComponent<ValkyrieEffect>();
	              		if(valkyrieEffect)
	              		{
							Actor actor = m_skillUser.GetComponent(typeof(Actor)) as Actor;
							
							if(actor)
							{
								valkyrieEffect.SetDamage(m_damage);
								valkyrieEffect.SetUser(m_skillUser);
                                valkyrieEffect.SetPlayHurt(true);
							}
	              		}

              			++m_count;
              			break; // Only instantiate one per call 
					}
            	}
            	else
            		++m_count; 
	        }
	    }
    }
	#region implemented abstract members of Skill

	/// <summary>
	/// Removes every effect that is still alive before destroying the skill object itself.
	/// </summary>
	public override void Destroy ()
	{
		foreach(GameObject go in m_aimEffectObject){
			if(go){
				GameObject.Destroy(go);
			}
		}
		
		GameObject.Destroy (gameObject);
	}

	#endregion
}
