/*
 * Chain beam weapon. Each attack hits the main target, then sends up to m_maxChildRayNum child
 * rays to nearby objects from the main target's list, choosing the lowest health fraction first.
 * Energy rises toward 1 while the attack animation plays and falls toward 0 otherwise. With
 * EnergyUp it scales damage and enlarges the beam particles; with QuantityUp it adds child rays.
 * BuffCare lets a chain-cure buff on the owner override ray count, reach and damage shares before
 * each attack. One main effect and a fixed pool of child effects are created at Start and reused
 * through their InjectorRay components.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RayWeaponOld : Weapon {

	
	
	public enum Type{
		NoStrengthen,
		EnergyUp,	// 能量数值会影响输出
		QuantityUp,	// 能量数值会影响链接的目标数量
	}
	
	public GameObject m_effectPrefab;
	protected GameObject m_effectObject;
	
	public int m_initChildRayNum;
	
	/// <summary>
	/// Main target plus each child target whose tag differs from the owner's; reset to 1 on every
	/// attack.
	/// </summary>
	[HideInInspector]
	public int m_ChainedEnemyTotalNumber;//目标，包括主目标和分支在内
	/// <summary>
	/// Kept between 0 and 1 by EquipmentUpdate.
	/// </summary>
	public float m_energy;

	public float m_minAdditionalChildRayNum;
	public float m_childRayMaxDistance = 3.5f;
	public float m_mainDamageProportion = 1.0f;
	public float m_childRayDamageProportion = 0.3f;
	
	public RayWeaponOld.Type m_type = RayWeaponOld.Type.EnergyUp;
	public float m_energyIncreaseSpeed = 0.2f;
	public float m_energyDecreaseSpeed = 0.3f;
	public float m_minDamageProportion = 0.5f;
	public float m_maxDamageProportion = 5.0f;
	public float m_maxAdditionalChildRayNum = 3;

	/// <summary>
	/// Static size of the child effect pool; it is also the bound of every loop over that pool.
	/// </summary>
	private static int m_maxChildRayNum = 10;
	protected GameObject[] m_childEffectObject = new GameObject[m_maxChildRayNum];

	// Use this for initialization
	public override void Start () {
		
		base.Start();
		
		Enemy enemy = m_owner.GetComponent(typeof(Enemy)) as Enemy;
		if( enemy ) {
			// An enemy owner's prefab replaces the inspector prefab.
			m_effectPrefab = enemy.m_userPrefab;
		}
		
		if( m_effectPrefab ) {
			m_effectObject = (GameObject)GameObject.Instantiate(m_effectPrefab);
            m_effectObject.transform.parent = this.transform;
			// Every child effect is created up front, but only when a prefab exists; otherwise the
			// pool stays null.
			for( int i = 0; i < m_childEffectObject.Length; ++ i ) {
				m_childEffectObject[i] = (GameObject)GameObject.Instantiate(m_effectPrefab);
                m_childEffectObject[i].transform.parent = this.transform;
			}
		}
	}

//	EquipmentUpdate内包含UpdateAttack
	public override void EquipmentUpdate()
	{
		base.EquipmentUpdate();
		
		Actor actor = m_owner.GetComponent(typeof(Actor)) as Actor;
		if (actor) {
			if (!AnimationManager.IsPlaying(m_owner.transform, Global.Animation_Attack))
			{
				StopEffect();
				
				// With the defaults, a full charge takes 5 seconds at 0.2 per second, and drains
				// in about 3.3 seconds at 0.3 per second.
				m_energy -= m_energyDecreaseSpeed * Time.deltaTime;
				if (m_energy < 0) {
					m_energy = 0;
				}					
			}
			else
			{
				UpdateAttack();
				
				m_energy += m_energyIncreaseSpeed * Time.deltaTime;
				if (m_energy > 1) {
					m_energy = 1;
				}
				
				//For EnergyUp effect, m_effect emission.
				if (m_type==RayWeaponOld.Type.EnergyUp && m_effectObject) {
				// The effect must carry an InjectorRay whose particleSize has an entry per
				// particle. At energy 1, each size is double its base.
				InjectorRay ir = m_effectObject.GetComponent(typeof(InjectorRay)) as InjectorRay;
				Particle[] particles =ir.particles;
					for( int i=0 ;i < particles.Length; ++i)
					{
						particles[i].size = ir.particleSize[i] * (1 + m_energy);
						
					}
				}
			}
		}
		
		FixEffectPos();
	}

	public override void SetAttackTime(float time){
	}
	
	////On Attack, every ray links a Target, including Main target and ChildRay target,
	//////the damage and effect including hit and rays will be applied to every target；
	////every ray will attack the lowest-hp target it can find within range of the main target
	public override void UpdateAttack (){
		if(m_target){
			int currentChildRayNum;
			float childRayMaxDistance;
			float mainDamageProportion;
			float childRayDamageProportion;			
			BuffCare(out currentChildRayNum, out childRayMaxDistance,  out mainDamageProportion, out childRayDamageProportion);
		
			if(m_type == RayWeaponOld.Type.QuantityUp)
				currentChildRayNum += (int)(m_minAdditionalChildRayNum + m_energy * (m_maxAdditionalChildRayNum - m_minAdditionalChildRayNum));

			List<GameObject> objects;
			
			// Candidates come from the main target's list: enemies if it has the enemy tag,
			// characters otherwise.
			if (m_target.tag==Global.ENEMY_TAG) {
				objects = LevelInfo.Active.m_currentEnemyObjects;
			} else {
				objects = LevelInfo.Active.m_currentCharObjects;
			}
			
			List<GameObject> target_list=new List<GameObject>();
			
			//CALC SUITABLE TARGET
			foreach(GameObject gameObj in objects)
			{//calculate every object and find out the suitable target all over the scene
				//If the target is not the best choice, remove it
				if(Vector3.Distance(gameObj.transform.position, m_target.transform.position)<= childRayMaxDistance 
					&& gameObj != m_target )
				{
					target_list.Add(gameObj);
				}
			}	
			// The main hit is scaled by mainDamageProportion and child hits by
			// childRayDamageProportion; EnergyUp scales both again inside UpdateAttack.
			UpdateAttack(m_target, m_damage *mainDamageProportion, this.gameObject, m_effectObject);
			m_ChainedEnemyTotalNumber =1;
			// The loop covers the whole pool so that child effects beyond the current count are
			// stopped on every attack.
			for(int i=0;i< m_maxChildRayNum;++i)
			{
				if(i<currentChildRayNum)
				{
					GameObject targetObjLowestHp = GetLowestHpObject(target_list);
						if(targetObjLowestHp)
						{
							// A child beam starts at the main target and not at the weapon.
							UpdateAttack(targetObjLowestHp, m_damage*childRayDamageProportion, m_target, m_childEffectObject[i]);
							if(targetObjLowestHp.tag != m_owner.tag)
								m_ChainedEnemyTotalNumber++;
							// Removal means each object is hit by at most one child ray.
							target_list.Remove(targetObjLowestHp);
							targetObjLowestHp = null;
						}
						else
						{
							StopEffect(m_childEffectObject[i]);
						}
				}
				else
				{
					StopEffect(m_childEffectObject[i]);
				}
			}			
			
			SetTarget(null);	// change target.
		}
	}

	/// <summary>
	/// Returns the entry with the lowest Hitpoint / MaxHP, or null for an empty list. The first
	/// entry is the starting choice and is kept when either actor in a comparison is missing.
	/// </summary>
	private GameObject GetLowestHpObject (List<GameObject> gos)
	{
		if (gos.Count > 0) {
			GameObject targetObj = gos [0];
			
			foreach (GameObject go in gos) {
				if( go && targetObj ) {
					Actor goActor = go.GetComponent(typeof(Actor)) as Actor;
					Actor lowestActor = targetObj.GetComponent(typeof(Actor)) as Actor;
					if( goActor && lowestActor) {
						if (goActor.Hitpoint / goActor.GetActorAttr(Attribute.AttributeEnum.MaxHP) < lowestActor.Hitpoint / lowestActor.GetActorAttr(Attribute.AttributeEnum.MaxHP))
							targetObj = go;
						}		
					}
			}
			
			return targetObj;
		}
		return null;
	}

	//please override this function in sub-class.
	public virtual void UpdateAttack(GameObject target, float damage, GameObject effectEmitter, GameObject effectObject)
	{
		if(m_type == RayWeaponOld.Type.EnergyUp)
			damage *= m_minDamageProportion + m_energy * (m_maxDamageProportion - m_minDamageProportion);
		
		bool bCanDamage = true;
		Actor targetActor = target.GetComponent(typeof(Actor)) as Actor;
		FlashEnemy flashEnemyAI = m_owner.GetComponent(typeof(FlashEnemy)) as FlashEnemy;
		if( flashEnemyAI && flashEnemyAI.CannotDamage() ) {
			bCanDamage = false;
		}
		if( bCanDamage ) {
			if( target.collider ) {
				target.SendMessage("PlayHurtEffect",target.collider.bounds.center);
			}
			else {
				target.SendMessage("PlayHurtEffect",target.transform.position);
			}
			target.SendMessage("SetAttacker",m_owner);
			target.SendMessage("OnApplySilenceDamage",damage);

			if( flashEnemyAI 

				&& targetActor && !(targetActor.isImmortal()) ) {
				flashEnemyAI.RecordHistoryDamage(target, damage);
			}
		}
		
		// The beam runs from effectEmitter to target.
		StartEffect(effectObject,effectEmitter,target);
		
		if( targetActor ) {
			Buff.AddBuffViaWeapon(buffPrefab,m_owner,target);
			foreach(GameObject skillBuffPrefab in m_skillSendBuff){
				Buff.AddBuff(skillBuffPrefab, m_owner, target);
			}
		}
		
	}
	//Every weapon has different kind of BuffCare
	//Each weapon call its owner's BufferCare() for its owning damage output to care caring the Buff's effect
	//BuffCare_RayWeaponOld will get ChainCureBuff's ChildRay affect on output acceleration, etc
	//Buff's affect on energy increases will calc in that weapon's Update() because of its special feature
	public virtual void BuffCare(out int currentChildRayNum, out float childRayMaxDistance, out float mainDamageProportion, out float childRayDamageProportion){
		
		// Starts from the weapon's fields. A chain-cure buff with m_affectAttack replaces the ray
		// count with param[0], and replaces the other values only when its matching flag is set.
		currentChildRayNum = m_initChildRayNum;
		childRayMaxDistance = m_childRayMaxDistance;
		mainDamageProportion = m_mainDamageProportion;
		childRayDamageProportion = m_childRayDamageProportion;
		
		bool AffectAttack = true;
		GameObject buffEffectPrefab = null;
		float[] param = new float[Global.CARE_PARAM_NUM];
		Buff chainCureBuff = m_owner.GetComponent<Actor>().BuffCare(Buff.BuffCareEnum.CHAIN_CURE, ref buffEffectPrefab, ref param);
		if ( chainCureBuff && chainCureBuff is ChainCureBuff) {
			ChainCureBuff realChainCureBuff = (ChainCureBuff)chainCureBuff;
			AffectAttack = realChainCureBuff.m_affectAttack;
			if(AffectAttack) {
				currentChildRayNum = (int)(param[0]);
				if(realChainCureBuff.m_needChangeChildRayDistance) {
					childRayMaxDistance = realChainCureBuff.m_childRayDistance;
					
				}
				if(realChainCureBuff.m_needChangeDamage) {
					mainDamageProportion = realChainCureBuff.m_mainDamageProportion;
					
				}
				if(realChainCureBuff.m_needChangeChildDamage) {
					childRayDamageProportion = realChainCureBuff.m_childRayDamageProportion;
					
				}
			}
		}
	}

#region Effect Control Methods
	public void StartEffect(GameObject effectObject, GameObject startObject, GameObject endObject) {
		if( effectObject ) {
			InjectorRay ir = effectObject.GetComponent(typeof(InjectorRay)) as InjectorRay;
		

			
			// Any effect object passed in must have an InjectorRay.
			ir.Target = endObject;
			ir.Emitter = startObject;
			
			ir.Emit();
		}
	}
	public void StopEffect(GameObject effect) {
		if( effect ) {
			InjectorRay ir = effect.GetComponent(typeof(InjectorRay)) as InjectorRay;
			
			ir.StopEmit();
		}
	}
	public void StopEffect() {
		StopEffect(m_effectObject);
		// Stops every child effect in the pool, used or not.
		for(int i = 0; i < m_maxChildRayNum; ++i ) {
			StopEffect(m_childEffectObject[i]);
		}
	}
	public void DestroyEffect() {
		if( m_effectObject ) {
			InjectorRay ir = m_effectObject.GetComponent(typeof(InjectorRay)) as InjectorRay;
			
			ir.StopEmit();
			GameObject.Destroy(m_effectObject);
		}
		for(int i = 0; i < m_maxChildRayNum; ++i ) {
			if(m_childEffectObject[i]) {
				InjectorRay ir = m_childEffectObject[i].GetComponent(typeof(InjectorRay)) as InjectorRay;
				
				ir.StopEmit();
				GameObject.Destroy(m_childEffectObject[i]);
			}
		}
	}
	public void FixEffectPos() {
		if( m_effectObject ) {
			m_effectObject.transform.position = this.transform.position;
		}
	}
#endregion

	public override void Destroy() {
		DestroyEffect();
		GameObject.Destroy(gameObject);
	}
}
