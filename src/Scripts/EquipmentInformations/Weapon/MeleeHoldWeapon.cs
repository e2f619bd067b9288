/*
 * Blade variant for enemy owners. The effect prefab comes from the enemy's m_userPrefab, and
 * PlayEffect rebuilds the effect at the weapon position, throttled by m_FireEffectTimer.
 * EquipmentUpdate runs the timer and weapon placement only for Enemy owners. Hit selection
 * replaces Blade's cone with a distance check against the owner's attack radius.
 */
using UnityEngine;
using System;

public class MeleeHoldWeapon : Blade{
	
	public override void Start(){
		base.Start();
		
		Enemy enemy = m_owner.GetComponent(typeof(Enemy)) as Enemy;
		if( enemy ) {
			// This is assigned after base.Start, so the effect Blade spawned at Start uses the
			// inspector prefab, while later PlayEffect calls use the enemy's.
			m_effectPrefab = enemy.m_userPrefab;
		}
		
		m_type = MeleeHoldWeapon.Type.Blade;
	}
	
	public override void PlayEffect(string animname, float speed)
	{
		if(m_FireEffectTimer > 0){
			return;
		}
		// Another effect can start only once EquipmentUpdate has counted the timer down to zero or
		// below.
		m_FireEffectTimer = m_FireEffectTime;
		Enemy enemy = m_owner.GetComponent(typeof(Enemy)) as Enemy;
		if(enemy != null) {
			if(m_effectObject){	// 毁掉现有的效果。
				// DestroyImmediate removes the old effect before its replacement is created in the
				// same frame.
				GameObject.DestroyImmediate(m_effectObject);
			}
			if(m_effectPrefab){	// 按照效果的显示，不能许灵活配置为使用相对值和绝对值两种。
				m_effectObject = (GameObject)GameObject.Instantiate(m_effectPrefab);
				m_effectObject.transform.parent = m_owner.transform;
				Transform weaponTrans = m_owner.GetComponent<Actor>().GetWeaponTransfrom();
				if(weaponTrans == null) {
					weaponTrans = m_owner.transform;
				}
				// Identity rotation means only the position follows the weapon.
				FixEffectPos(weaponTrans.position,Quaternion.identity);
			}			
		}
	}


	public override void EquipmentUpdate(){
		Enemy enemy = m_owner.GetComponent(typeof(Enemy)) as Enemy;
		if(enemy != null) {
			m_FireEffectTimer -= Time.deltaTime;
			FixWeaponPos();
		}
	}
	
	//it will calculate the distance between the weapon and targets,and do the attack
	public override void PrepareObject(GameObject target, GameObject go)
	{
		Actor actor=m_owner.GetComponent(typeof(Actor)) as Actor;
		if(actor == null) {
			return;
		}

		Vector3 point;
		if(go.collider)
		{
			point = go.collider.ClosestPointOnBounds(transform.position);
		}
		else
		{
			point = transform.position;
		}
		Vector3 diff = point - m_owner.transform.position;
			Transform weaponTrans = actor.GetWeaponTransfrom();
			
			Vector3 weaponCollider;
			
			if(go.collider)
			{
				weaponCollider = go.collider.ClosestPointOnBounds(weaponTrans.position);
			}
			else
			{
				weaponCollider = go.transform.position;
			}			
			
			// An object is added when its nearest bounds point (or its position, if it has no
			// collider) is within the owner's attack radius of m_weaponTrans.
			float AttackRadius = actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_RADIUS);
			if(Vector3.Distance(weaponCollider, m_weaponTrans.position) <= AttackRadius)
				AddObjAttacked(go);
		
	}
}
