/*
 * A plain component that holds nine float base stats, each with a pass-through property that reads
 * and writes its field. It has no logic of its own.
 */
using UnityEngine;

/// <summary>
/// 基础属性：角色(Actor)的基础值，装备(Equipment)附加的值。
/// Actor.GetActorAttr 以此为基础值，再加上装备、Buff、技能的修正。
/// </summary>
public class Attribute : MonoBehaviour
{
	/// <summary>
	/// The nine values follow the nine fields below in the same order, from MaxHP = 0 for m_hp to
	/// ALARMRADIUS = 8 for m_alarmRadius.
	/// </summary>
	public enum AttributeEnum
	{
		MaxHP = 0, DEFENCE, ATTACK_POW, MOVE_SPEED, ROTAT_SPEED, ATTACK_TAB, ATTACK_RADIUS, AC, ALARMRADIUS
	}

	public float m_hp = 0.0f;				// 最大生命值
	public float m_defence = 0.0f;			// 防御力
	public float m_attackPower = 0.0f;		// 攻击力
	public float m_moveSpeed = 0.0f;		// 移动速度
	public float m_rotationSpeed = 0.0f;	// 旋转速度
	public float m_attackInterval = 0.0f;	// 攻击间隔
	public float m_attackRadius = 0.0f;		// 攻击范围
	public float m_ac = 0.0f;				// 护甲
	public float m_alarmRadius = 0.0f;		// 警戒范围

	/// <summary>
	/// This is the maximum HP, backed by m_hp. It is not the current hitpoints.
	/// </summary>
	public float MaxHitpoint
	{
		get { return m_hp; }
		set { m_hp = value; }
	}

	public float Defence
	{
		get { return m_defence; }
		set { m_defence = value; }
	}

	public float AttackPower
	{
		get { return m_attackPower; }
		set { m_attackPower = value; }
	}

	public float MoveSpeed
	{
		get { return m_moveSpeed; }
		set { m_moveSpeed = value; }
	}

	public float RotationSpeed
	{
		get { return m_rotationSpeed; }
		set { m_rotationSpeed = value; }
	}

	public float AttackInterval
	{
		get { return m_attackInterval; }
		set { m_attackInterval = value; }
	}

	public float AttackRadius
	{
		get { return m_attackRadius; }
		set { m_attackRadius = value; }
	}

	public float AC
	{
		get { return m_ac; }
		set { m_ac = value; }
	}

	public float AlarmRadius
	{
		get { return m_alarmRadius; }
		set { m_alarmRadius = value; }
	}
}
