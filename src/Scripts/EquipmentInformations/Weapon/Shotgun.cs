/*
 * Gun whose attacks hit the current target and also every opponent inside a trapezoid in front of
 * the owner. The trapezoid widens from m_nearWidth at the owner to m_farWidth at the attack
 * radius. PrepareObjectsAttacked has to run first to fill the attacked list; UpdateAttack then
 * damages each valid entry once and clears the list.
 */
using UnityEngine;
using System;

public class Shotgun : Gun{
	
	///////////////////////
	// public variables. //
	///////////////////////
	public float m_nearWidth = 2.0f;
	/// <summary>
	/// Full widths; half of each is the allowed side offset.
	/// </summary>
	public float m_farWidth = 4.0f;
	
	public override void Start(){
		base.Start();
		m_type = Gun.Type.Shotgun;
	}
	
	public override void EquipmentUpdate(){
		base.EquipmentUpdate();
	}
	
	///////////////////////
	// special defense.  //
	///////////////////////
	/*********************************************
	* UpdateObjsAttacked 的辅助函数。注意，所有 *
	* UpdateObjsAttacked 的子类必须确保已经定义 *
	* 并且在子类中使用这个函数。                 *
	*********************************************/
	public override void UpdateAttack (){
		if(m_target){
			UpdateAttack(m_target, m_damage);
			SetTarget(null);	// change target.
		}
		
		if( this.m_gameObjectsAttacked.Count > 0 ){
			foreach( GameObject targetObj in this.m_gameObjectsAttacked ){
				if( !Global.IsValidObject(targetObj)) continue;
				UpdateAttack(targetObj, m_damage);
			}
			ClearObjAttacked();
		}
	}
	
	/************************************
	* 准备 UpdateAttack 中的 GameObject *
	************************************/
	public override void PrepareObjectsAttacked(GameObject target){
		GameObject[] opponents=null;

		
		if (m_owner.tag==Global.CHARACTER_TAG)
		{
			// Copying to an array keeps the loop independent of later list changes.
			opponents=LevelInfo.Active.m_currentEnemyObjects.ToArray();
		}
		else if (m_owner.tag==Global.ENEMY_TAG)
		{
			opponents=LevelInfo.Active.m_currentCharObjects.ToArray();
		}
		
		Actor ownerActor = m_owner.GetComponent<Actor>();
		if( ownerActor ) {
			// 遍历所有应该是敌方单位的物体。
			foreach(GameObject go in opponents){
				
				/*********************
				* 排除已经攻击的敌人 *
				*********************/
				if(go == target) continue;
				
				// 不在攻击范围 
				if(Vector3.Distance(go.transform.position,m_owner.transform.position) > ownerActor.GetActorAttr(Attribute.AttributeEnum.ATTACK_RADIUS)) continue;
				Vector3 point;
								
				if(go.collider)
				{
					// The angle uses the nearest bounds point to this weapon when a collider
					// exists.
					point = go.collider.ClosestPointOnBounds(transform.position);
				}
				else
				{
					point = go.transform.position;
				}
				
				
				Vector3 diff = point - m_owner.transform.position;
				float distance = Vector3.Distance(go.transform.position, m_owner.transform.position);
				float angle = Vector3.Angle(m_owner.transform.forward, diff);
				// Excludes anything level with or behind the owner's sideways line.
				if(angle >= 90.0f){		// 不在攻击角度。
					continue;
				}

				// diffX is the side offset and diffZ the forward depth, using centre distance.
				// Example: distance 5 and angle 30 give diffX 2.5 and diffZ about 4.33. With
				// widths 2 and 4 and radius 10, mixWidth is 1 + 1 * 4.33 / 10, about 1.43, so the
				// object is skipped.
				float diffX = distance * Mathf.Sin(angle * Mathf.Deg2Rad);
				float diffZ = distance * Mathf.Cos(angle * Mathf.Deg2Rad);
				float mixWidth = m_nearWidth * 0.5f + (m_farWidth * 0.5f - m_nearWidth * 0.5f) * 
				diffZ / ownerActor.GetActorAttr(Attribute.AttributeEnum.ATTACK_RADIUS);	// 当前宽度。
				
				// 和范围内实际角色判断碰撞。
				if(diffX > mixWidth){
					continue;
				}
				
				// 添加到 ObjsAttacked 中。
				AddObjAttacked(go);
			}
		}
	}
	
}
