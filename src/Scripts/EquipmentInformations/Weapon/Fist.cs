/*
 * Fist weapon that reuses the sword behaviour and adds a second fist model, spawned at Start and
 * attached to the owner's left forearm bone. Start spawns the hidden one-shot effect and then the
 * second fist. FixWeaponPos parents the main weapon to the owner's weapon transform and the second
 * fist to the forearm; the bone is looked up once, under either of two root paths. Destroy removes
 * the second fist along with the weapon.
 */
using UnityEngine;
using System;

public class Fist : Sword {
	
	private GameObject m_viceFist;//左拳，事实上是右拳
	private Transform m_viceFistTransform;
	public GameObject m_viceFistPrefab;
	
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
		
		m_type = Type.Fist;
		
		InitViceObject();
	}
	
	/// Sword的武器移动是按照骨骼绑定来制作的，不用改
	/// 然后左边的拳头是盖上去的结构，找出骨骼设置，在_character上
	/// 骨骼层级写明了  "bone/bone Pelvis/bone Spine/bone Spine1/bone Neck/bone L Clavicle/bone L UpperArm/bone L Forearm"
	
	public override void Destroy(){
		base.Destroy();
		// Once FixWeaponPos parents the second fist to the owner's bone, it is no longer under
		// this weapon, so it is destroyed separately.
		Destroy(m_viceFist);
	}
	
	public override void FixWeaponPos(){
		
		Transform ownerWeaponTrans = m_owner.GetComponent<Actor>().GetWeaponTransfrom();
		// Reparenting happens only when the parent differs, so repeated calls keep the existing
		// attachment.
		if(ownerWeaponTrans && transform.parent != ownerWeaponTrans ) {
			transform.position = ownerWeaponTrans.position;
			transform.rotation = ownerWeaponTrans.rotation;
			transform.parent = ownerWeaponTrans;
		}	
		
		if(m_owner && m_viceFistTransform == null){
			m_viceFistTransform = m_owner.transform.Find(
					"bone/bone Pelvis/bone Spine/bone Spine1/bone Neck/bone L Clavicle/bone L UpperArm/bone L Forearm");
			// Fallback for models whose bone hierarchy sits under an extra "child" node.
			if(m_viceFistTransform == null){
				m_viceFistTransform = m_owner.transform.Find(
					"child/bone/bone Pelvis/bone Spine/bone Spine1/bone Neck/bone L Clavicle/bone L UpperArm/bone L Forearm");
			}
		}
		
		if(m_viceFist && m_viceFistTransform && m_viceFist.transform.parent != m_viceFistTransform){
			m_viceFist.transform.position = m_viceFistTransform.position;
			m_viceFist.transform.rotation = m_viceFistTransform.rotation;
			// The bone's rotation is turned 180 degrees about Y and Z before parenting, so the
			// fist keeps that offset relative to the bone.
			m_viceFist.transform.Rotate(0, 180, 180 );
			m_viceFist.transform.parent = m_viceFistTransform;
		}
		
		
	}
	
	/// <summary>
	/// Called from Start after base.Start. Without a prefab m_viceFist stays null, and FixWeaponPos
	/// then skips it.
	/// </summary>
	public void InitViceObject(){
		if(m_viceFistPrefab){
			m_viceFist = (GameObject)GameObject.Instantiate(m_viceFistPrefab);
		}
	}
	
	public GameObject GetViceFist(){
		return m_viceFist;
	}
	
	
}
