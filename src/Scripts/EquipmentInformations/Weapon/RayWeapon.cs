/*
 * Continuous beam weapon. While the owner's attack animation plays, it damages the current target
 * and shows a ray stretched from the weapon to the last target; otherwise it hides the ray. Start
 * instantiates the ray prefab under the weapon, looks up its hand, target and body children, and
 * hands the first two to a LeechRay component if one exists. For enemy owners the ray prefab comes
 * from the enemy, and a FlashEnemy also supplies a particle effect. Damage is sent as silent
 * damage. It is skipped while a FlashEnemy owner cannot damage, and that FlashEnemy records it
 * when the target is not immortal.
 */
using UnityEngine;

public class RayWeapon : Weapon
{
	public GameObject m_rayPrefab;
	protected GameObject m_rayObject;
	private LeechRay m_leechRay;
	private Transform m_handTrans;
	private Transform m_targetTrans;
	private Transform m_rayBodyTrans;
	
	public GameObject m_effectPrefab;
	protected GameObject m_effectObject;
	protected ParticleEmitter m_effectEmitter;
	
	/// <summary>
	/// Keeps the most recent non-null target, because SetTarget(null) runs after each hit while the
	/// ray still needs an end point.
	/// </summary>
	private GameObject m_lastTarget;
	
	public override void Start()
	{
		base.Start();
		
		Enemy enemy = m_owner.GetComponent(typeof(Enemy)) as Enemy;
		if( enemy ) {
			m_rayPrefab = enemy.m_userPrefab;
			if( enemy is FlashEnemy ) {
				m_effectPrefab = ((FlashEnemy)enemy).m_effectPrefab;
			}
		}
		
		if( m_rayPrefab ) {
			m_rayObject = (GameObject)Instantiate(m_rayPrefab,this.transform.position,this.transform.rotation);
			m_rayObject.transform.parent = this.transform;
			
			m_handTrans = m_rayObject.transform.FindChild("BufferHand");
			m_targetTrans = m_rayObject.transform.FindChild("Character");
			m_rayBodyTrans = m_rayObject.transform.FindChild("BufferRay");
			
			m_leechRay = m_rayObject.GetComponent(typeof(LeechRay)) as LeechRay;
			if( m_leechRay ) {
				m_leechRay.m_handTrans = m_handTrans;
				m_leechRay.m_targetTrans = m_targetTrans;
			}
			// Hidden until StartEffect turns it on.
			m_rayObject.SetActiveRecursively(false);
		}	
		
		if( m_effectPrefab ) {
			m_effectObject = (GameObject)Instantiate(m_effectPrefab);
			m_effectEmitter = m_effectObject.particleEmitter;
			
			if( m_effectEmitter ) {
				// Emission stays off until StartEffect.
				m_effectEmitter.emit = false;
			}
		}
	}

	public override void EquipmentUpdate()
	{
		base.EquipmentUpdate();
		
		Actor actor = m_owner.GetComponent(typeof(Actor)) as Actor;
		if( actor ) {
			if( !AnimationManager.IsPlaying(m_owner.transform,Global.Animation_Attack) ) {
				StopEffect();
			}
			else {
				// The hit itself happens only when a target is set.
				UpdateAttack();
			}
		}
		
		FixEffectPos();
	}
	
	public override void SetTarget(GameObject attackTarget){
		base.SetTarget(attackTarget);
		if( m_target ) {
			m_lastTarget = m_target;
		}
	}
	
	public override void SetAttackTime(float time){
	}		// RayWeapon 不执行显示效果计时器。
	
	/*******************************
	* 以 CoolDownTimer 为冷却间隔。*
	*******************************/
	public override void UpdateAttack (){
		if(m_target){
			UpdateAttack(m_target, m_damage, this.gameObject, m_rayObject);
			SetTarget(null);	// change target.
		}
	}
	
	public virtual void UpdateAttack(GameObject target, float damage, GameObject effectEmitter, GameObject effectObject)
	{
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
		
		StartEffect();
		
		if( targetActor ) {
			// Buffs are still added when damage was blocked, as long as the target has an Actor.
			Buff.AddBuffViaWeapon(buffPrefab,m_owner,target);
			foreach(GameObject skillBuffPrefab in m_skillSendBuff){
				Buff.AddBuff(skillBuffPrefab, m_owner, target);
			}
		}
	}
	public void StartEffect(){
		if( m_rayObject ) {
			m_rayObject.SetActiveRecursively(true);
		}
		if( m_leechRay ) {
			m_leechRay.StartCircle();
		}
		if( m_effectObject != null && m_effectEmitter != null ) {
			m_effectEmitter.emit = true;
		}
	}
	public void StopEffect(){
		if( m_rayObject ) {
			m_rayObject.SetActiveRecursively(false);
		}
		if( m_leechRay ) {
			m_leechRay.StopCircle();
		}
		if( m_effectObject != null && m_effectEmitter != null ) {
			m_effectEmitter.emit = false;
		}
	}
	public void DestroyEffect() {
		if( m_rayObject ) {
			GameObject.Destroy(m_rayObject);
		}
		if( m_leechRay ) {
			m_leechRay.DestroyCircle();
		}
		if( m_effectObject != null ) {
			GameObject.Destroy(m_effectObject);
		}
	}
	public void FixEffectPos() {
		if( m_rayObject && m_rayObject.active && m_lastTarget ) {
			Vector3 sourcePos = this.transform.position;
			// m_lastTarget must have a collider here, because its bounds centre is the beam's end
			// point.
			Vector3 destPos = m_lastTarget.collider.bounds.center;
			// dir points from the target back toward the weapon. Both ends use it as forward and
			// set their up axis toward the main camera.
			Vector3 dir = sourcePos - destPos;
			
			if( m_handTrans ) {
                m_handTrans.position = sourcePos;
                m_handTrans.up = Camera.main.transform.position - sourcePos;
                m_handTrans.forward = dir;
            }
            if (m_targetTrans)
            {
                m_targetTrans.position = destPos;
                m_targetTrans.up = Camera.main.transform.position - destPos;
                m_targetTrans.forward = dir;
            }
			if( m_rayBodyTrans ) {
				m_rayBodyTrans.position = destPos;
			}
		}
		if( m_effectObject && m_effectObject.active ) {
			m_effectObject.transform.position = this.transform.position;
		}
	}
	
	
	
	public override void Destroy(){
		DestroyEffect();
		// The effect object is created without a parent, so DestroyEffect removes it explicitly
		// before the weapon itself is destroyed.
		GameObject.Destroy(gameObject);
	}
	
	public void LeechHpBack(){
		if( m_leechRay && m_leechRay.m_dropHpEffect) {
			GameObject fallen = (GameObject)GameObject.Instantiate(m_leechRay.m_dropHpEffect,this  .transform.position,Quaternion.identity);
		
			DropHpAi ai = fallen.GetComponent(typeof(DropHpAi)) as DropHpAi;
			if( ai ) {
				// The spawned drop is aimed at the last target hit.
				ai.Target = m_lastTarget;
			}
		}
	}
}
