/*
 * Base component shared by the hero and enemy AIs: it equips its Actor and calls a per-frame AI
 * hook. Start re-reads the Actor, puts on the weapon, then the armor, then the trinket, and reads
 * MaxHP only after all of them are on. Update skips AiUpdate while the game is paused or no
 * LevelInfo is active. Subclasses supply BaseAI and UpdateAttack, and Attack sends the current
 * weapon into UpdateAttack without moving.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 角色AI(CharacterAi)与敌人AI(Enemy)的基类。
/// 开始时给 Actor 装上武器、盔甲、饰品并补满生命；关卡中游戏未暂停时每帧执行 AiUpdate。
/// </summary>
public abstract class BaseCharacterAi : MonoBehaviour
{
	public enum AttackType
	{
		OneShot = 0,		// 单发
		Melee,				// 近战
		Melee_Hold,			// 近战(持续的特效)
		MultiShot,			// 多发
		LayMine,			// 布雷
		Continous_Buff,		// 持续射线：给目标Buff
		Continous_Attack	// 持续射线：攻击
	}

	public AttackType m_attackType = AttackType.OneShot;

	[HideInInspector]
	public Actor m_Actor;
	[HideInInspector]
	public GameObject m_selectTarget = null;
	[HideInInspector]
	public bool m_needToReturnFromSkill = false;	// 技能结束后需要重新开始持续攻击的动作
	protected bool m_lockAI = false;				// 动作未完成，AI锁定当前目标
	protected string m_currentAttackAnim = Global.Animation_Attack;
	protected string m_currentAttackEndAnim = Global.Animation_Attack_End;

	private GameObject m_lastTarget = null;
	public GameObject LastTarget
	{
		get{return m_lastTarget;}
		set{m_lastTarget = value;}
	}

	void Awake()
	{
		m_Actor = GetComponent<Actor>();
	}

	public virtual void Start()
	{
		m_Actor = GetComponent<Actor>();

		CreateWeapon();
		CreateArmors();
		CreateTrinket();

		// The Actor starts at full HP, and MaxHP is read only after all equipment is on.
		m_Actor.Hitpoint = m_Actor.GetActorAttr(Attribute.AttributeEnum.MaxHP);
	}

	void Update()
	{
		if (LevelInfo.GAME_PAUSE || LevelInfo.Active == null)
			return;

		AiUpdate();
	}

	public virtual void AiUpdate()
	{
	}

	/// 选择目标、移动与攻击
	public abstract void BaseAI(GameObject selectTarget, Vector3 selectPoint);

	/// 用武器攻击目标
	public abstract void UpdateAttack(Weapon weapon, GameObject target);

	/// 不移动，直接用当前武器攻击目标(商店的武器预览)
	public void Attack(GameObject target)
	{
		UpdateAttack((Weapon)m_Actor.GetEquip(Actor.EquipEnum.Weapon), target);
	}

	/// 攻击之后：开始攻击冷却
	public virtual void PostAttack()
	{
		m_Actor.SetAttackCoolDown();
		// Only a hero's attack (CharacterAi) starts the attack tutorial; an enemy's attack never
		// does.
		if (this is CharacterAi && TutorialManager.Active)
			TutorialManager.Active.StartTutorial(TutorialManager.TutorialIndex.Tutorial_Attack);
	}

	/// 技能指定的攻击动作。本游戏的技能不改变攻击动作，使用武器的攻击动作。
	public bool UseSkillAttackAnim(out string animation, out string animationEnd)
	{
		// Always returns false with empty names.
		animation = string.Empty;
		animationEnd = string.Empty;
		return false;
	}

	/// 眩晕：停下，不移动也不攻击
	public void DoDizzy()
	{
		m_Actor.SetActorStop(true);
		m_Actor.ActorState = Actor.State.Idle;
		// The check keeps a looping idle that is already playing from being restarted on every
		// dizzy frame.
		if (!AnimationManager.IsPlaying(transform, Global.Animation_Idle))
		{
			AnimationManager.PlayAnimation(transform, Global.Animation_Idle, WrapMode.Loop);
		}
	}

	/// 向目标移动(碰撞避让中则先走向避让点)
	public void SetPositionAndMove(GameObject target)
	{
		// While avoiding a collision, the avoidance point replaces the target's closest point.
		if (m_Actor.IsAvoidCharacter)
			m_Actor.TargetMovePosition = m_Actor.AvoidCharacterPos;
		else
			m_Actor.TargetMovePosition = FindClosetPoint(target);
		m_Actor.SetActorStop(false);
	}

	/// 目标碰撞体上离自己最近的点
	public Vector3 FindClosetPoint(GameObject target)
	{
		return Global.GetClosestPoint(transform.position, target);
	}

	/// 到达用户选择的点后，走向路线上的下一个点；路线走完则停下
	public void FixSelectPoint()
	{
		Vector3 selectPoint = m_Actor.GetUserSelectPoint();
		// INVALID_POS means no user point is set, so there is nothing to fix.
		if (selectPoint == Actor.INVALID_POS)
			return;

		// Flattening y makes this a ground-plane distance, so a height difference cannot keep a
		// point from counting as reached.
		selectPoint.y = transform.position.y;
		if (Vector3.Distance(selectPoint, transform.position) < Global.DRAG_SELECT_POINT_DISTANCE)
		{
			// Drops the reached point and peeks at the next. If the list held only that point, the
			// peek gives INVALID_POS and the actor stops.
			m_Actor.RemoveFirstSelectPointList();
			Vector3 nextPoint = m_Actor.GetFirstSelectPointList();
			if (nextPoint == Actor.INVALID_POS)
			{
				m_Actor.SetActorStop(true);
			}
			else
			{
				m_Actor.SetUserSelectPoint(nextPoint);
				m_Actor.TargetMovePosition = nextPoint;
			}
		}
	}

	/// 死亡：停下，播放死亡动作，身体不再阻挡
	public virtual void Die()
	{
		m_Actor.SetActorStop(true);
		m_Actor.ActorState = Actor.State.Die;
		// Turning the collider into a trigger lets other bodies pass through the corpse.
		collider.isTrigger = true;
		AnimationManager.PlayAnimation(transform, Global.Animation_Die);
	}

	/// 受到伤害的倍率
	public virtual float DamageAdjust()
	{
		return 1;
	}

	// 按等级的基础值：返回 0 (防御 -1) 表示使用 Actor 上设置的值
	public virtual float GetBasicMaxExp(int level)
	{
		return 0;
	}

	public virtual float GetBasicMaxHp(int level)
	{
		return 0;
	}

	public virtual float GetBasicAttack(int level)
	{
		return 0;
	}

	public virtual float GetBasicDefence(int level)
	{
		return -1;
	}

	// 英雄的装备来自存档；敌人各自重写
	protected virtual void CreateWeapon()
	{
		// The hero's weapon comes from the save, chosen by the actor's character type.
		m_Actor.ChangeEquip(DataCache.CurrentPlayerInfo.GetCurrentWeapon(m_Actor.m_characterType), Actor.EquipEnum.Weapon, false);
	}

	public virtual void CreateArmors()
	{
		for (int i = 0; i < 3; ++i)
		{
			// Armor slot i maps to equip slot i + 1, so i = 0 goes to (EquipEnum)1 and i = 2 to
			// (EquipEnum)3.
			EquipSaved(DataCache.m_stringArmor[(int)m_Actor.m_characterType, i], (Actor.EquipEnum)(i + 1));
		}
	}

	protected virtual void CreateTrinket()
	{
		EquipSaved(DataCache.m_stringTrinket, Actor.EquipEnum.Trinket);
	}

	void EquipSaved(List<string> names, Actor.EquipEnum equipEnum)
	{
		if (names == null)
			return;
		foreach (string name in names)
		{
			// The first name marked Equipped in the save wins and the rest are skipped. If none is
			// Equipped, the slot is left unchanged.
			if (DataCache.CurrentPlayerInfo.GetEquipStatus(name) == PlayerInfo.EquipmentStatus.Equipped)
			{
				m_Actor.ChangeEquip(name, equipEnum, false);
				return;
			}
		}
	}

	public virtual void Destroy()
	{
		// With an argument, this resolves to UnityEngine.Object.Destroy on the whole object, not
		// to this parameterless override.
		Destroy(gameObject);
	}
}
