/*
 * Melee weapon that, on each attack, hits its current target and then every opponent collected
 * into the attacked list by a facing-cone test around the owner. Start spawns the swing effect
 * under the owner, hidden and set to play once. PrepareObjectsAttacked has to fill the list before
 * UpdateAttack runs, and UpdateAttack empties the list after dealing damage.
 */
using UnityEngine;
using System;

public class Blade : Sword {

	/// <summary>
	/// Full width of the hit cone in degrees. With 60, anything within 30 degrees of the owner's
	/// forward direction is hit.
	/// </summary>
	public float m_angle = 60.0f;
	
	public override void Start(){
		base.Start();

		if( m_effectPrefab ) {
			m_effectObject = (GameObject)GameObject.Instantiate(m_effectPrefab);
			if( m_effectObject ) {
				m_effectObject.transform.parent = m_owner.transform;
				
				FixEffectPos(m_owner.transform.position,m_owner.transform.rotation);
				
				m_effectObject.SetActiveRecursively(false);
				Animation effectAnimation = m_effectObject.animation;
				if( effectAnimation ) {
					effectAnimation.wrapMode = WrapMode.Once;
				}
			}
		}
		
		m_type = Type.Blade;
	}

	/*******************************
	* 以 CoolDownTimer 为冷却间隔。*
	*******************************/
	public override void UpdateAttack (){
		if(m_target){
			UpdateAttack(m_target, m_damage);
			// Clearing the target means the main target is hit only once per attack.
			SetTarget(null);	// change target.
		}
		
		if( m_gameObjectsAttacked.Count > 0 ){
			foreach( GameObject targetObj in m_gameObjectsAttacked ){
				// Objects that became invalid after they were listed are skipped.
				if( !Global.IsValidObject(targetObj)) continue;
				
				UpdateAttack(targetObj, m_damage);
			}
			ClearObjAttacked();
		}
	}

	public override void PrepareObjectsAttacked(GameObject target){
		if(m_owner.tag == Global.CHARACTER_TAG){
			foreach(GameObject go in LevelInfo.Active.m_currentEnemyObjects){
				PrepareObject(target, go);
			}
		}
		else if(m_owner.tag == Global.ENEMY_TAG){
			foreach(GameObject go in LevelInfo.Active.m_currentCharObjects.ToArray())	// 将 List 转为 Array，保证循环的时候可以变更列表。
				PrepareObject(target, go);
			
		}
	}

	//it will calculate the angle between owner and targets,and do the attack
	public virtual void PrepareObject(GameObject target, GameObject go)
	{
		Actor ownerActor = m_owner.GetComponent(typeof(Actor)) as Actor;
		if(ownerActor == null) {
			return;
		}
		// 排除已经攻击的敌人
		if(go == target) return;
		
		if(!ownerActor.IsInAttackRadius(go)) {
			return;
		}
		
		Vector3 point;
		
		if(go.collider)
		{
			// The closest point on the bounds is used instead of the pivot, so a large body is
			// judged by its nearest edge.
			point = go.collider.ClosestPointOnBounds(transform.position);
		}
		else
		{
			point = go.transform.position;
		}
		Vector3 diff = point - m_owner.transform.position;
		float angle = Vector3.Angle(m_owner.transform.forward, diff);
		// Vector3.Angle is unsigned (0 to 180), so the upper bound does the limiting. For example,
		// with 60 the accepted range is 0 to 30.
		if(angle >= -m_angle*0.5f && angle <= m_angle*0.5f){
			AddObjAttacked(go);
		}
	}
}
