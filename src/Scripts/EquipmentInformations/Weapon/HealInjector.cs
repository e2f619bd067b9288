/*
 * Beam weapon that damages opponents and heals allies, using the chain logic of RayWeaponOld. For
 * a target whose tag differs from the owner's, it sends hurt, attacker and damage messages, with
 * damage scaled by m_damageProportion. For a target with the same tag, it sends a heal of the full
 * amount. A buff is applied only when its harmful flag matches that relation. BuffCare lets a
 * chain-cure buff on the owner change ray count, reach and damage shares, with separate switches
 * for attacking and healing.
 */
using UnityEngine;
using System;

public class HealInjector : RayWeaponOld {		// effect of RayWeapon Type.Energy.
	/// <summary>
	/// Share of the amount dealt as damage to opponents. With 0.3, a 100-point hit deals 30 damage,
	/// while an ally would receive 100 healing.
	/// </summary>
	public float m_damageProportion = 0.3f;
	public override void UpdateAttack(GameObject target, float damage, GameObject effectEmitter, GameObject effectObject)
	{
		if (target.tag!=m_owner.tag)
		{	
			if( target.collider ) {
				target.SendMessage("PlayHurtEffect",target.collider.bounds.center);
			}
			else {
				target.SendMessage("PlayHurtEffect",target.transform.position);
			}
			target.SendMessage("SetAttacker",m_owner);
			target.SendMessage("OnApplyDamage",damage * m_damageProportion);
		}
		else if (target.tag==m_owner.tag)
		{
			target.SendMessage("OnApplyHeal",damage);
		}
		
		// The beam is drawn for both damage and healing.
		StartEffect(effectObject,effectEmitter,target);
		
		Actor actor = target.GetComponent(typeof(Actor)) as Actor;		
        if (actor && buffPrefab){
            Buff buff = buffPrefab.GetComponent(typeof(Buff)) as Buff;
            //	目标是敌对单位，但是该 Buff 并不等于有害 Buff，不执行。
            if( (m_owner.tag == target.tag && !buff.m_IsDebuff)
                || (m_owner.tag != target.tag && buff.m_IsDebuff) ) {
                Buff.AddBuffViaWeapon(buffPrefab,m_owner,target);
				foreach(GameObject skillBuffPrefab in m_skillSendBuff){
					Buff.AddBuff(skillBuffPrefab, m_owner, target);
				}
            }
        }
	}
	
	
	public override void BuffCare(out int currentChildRayNum, out float childRayMaxDistance, out float mainDamageProportion, out float childRayDamageProportion){
		currentChildRayNum = m_initChildRayNum;
		childRayMaxDistance = m_childRayMaxDistance;
		mainDamageProportion = m_mainDamageProportion;
		childRayDamageProportion = m_childRayDamageProportion;
		
		bool AffectAttack = true;
		bool AffectCure = true;
		GameObject buffEffectPrefab = null;
		float[] param = new float[Global.CARE_PARAM_NUM];
		// Actor.BuffCare fills param, and param[0] is read below as the child ray count.
		Buff chainCureBuff = m_owner.GetComponent<Actor>().BuffCare(Buff.BuffCareEnum.CHAIN_CURE, ref buffEffectPrefab, ref param);
		if ( chainCureBuff && chainCureBuff is ChainCureBuff) {
			ChainCureBuff realChainCureBuff = (ChainCureBuff)chainCureBuff;
			AffectAttack = realChainCureBuff.m_affectAttack;
			AffectCure = realChainCureBuff.m_affectCure;
			// This reads the main target's tag, so the whole chain of one attack follows the main
			// target's relation. UpdateAttack calls BuffCare only while m_target is set.
			if((AffectAttack && m_owner.tag != m_target.tag) || (AffectCure && m_owner.tag == m_target.tag)) {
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
}
