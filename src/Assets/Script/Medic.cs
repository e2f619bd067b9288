/*
 * Starts pathfinding and each tick passes the user's selected target and point to BaseAI.
 * FindHealTarget chooses a wounded ally within the heal injector's reach, and healTarget remembers
 * it between calls.
 */
using UnityEngine;

public class Medic : CharacterAi
{
	public override void Start()
	{
		base.Start();

		m_Actor.StartFindPath();
	}

	public override void AiUpdate()
	{
		base.AiUpdate();
		GameObject myTarget = m_Actor.GetUserSelectTarget();

		BaseAI(myTarget, m_Actor.GetUserSelectPoint());
	}
	
	bool CheckTargetIsNeedChange()
	{
		GameObject target = m_Actor.GetUserSelectTarget();

		if (target)
		{
			Actor targetActor = null;

			targetActor = target.GetComponent(typeof(Actor)) as Actor;

			// True only when the selected target is character-tagged and already at or above max
			// HP.
			if (target && targetActor && target.tag == Global.CHARACTER_TAG && targetActor.Hitpoint >= targetActor.GetActorAttr(Attribute.AttributeEnum.MaxHP))
			{
				return true;
			}
		}

		return false;
	}
	
	public GameObject FindHealTarget()
	{
		Equipment equ = m_Actor.GetEquip(Actor.EquipEnum.Weapon);
		if (equ)
		{
			// The remembered target is kept while below max HP; otherwise the first listed
			// character below max HP within the injector's radius replaces it. Returns null when
			// there is no weapon or no character qualifies.
			if (healTarget)
			{
				Actor healActor = healTarget.GetComponent<Actor>();
				if (healActor.Hitpoint < healActor.GetActorAttr(Attribute.AttributeEnum.MaxHP))
				{
					return healTarget;
				}
			}

			GameObject[] actorArray = LevelInfo.Active.m_currentCharObjects.ToArray();

			foreach (GameObject actorObject in actorArray)
			{
				if (actorObject)
				{
					Actor actor = actorObject.GetComponent<Actor>();
					if (actor.Hitpoint < actor.GetActorAttr(Attribute.AttributeEnum.MaxHP))
					{
						HealInjector injector = (HealInjector)m_Actor.GetEquip(Actor.EquipEnum.Weapon);
						if (Vector3.Distance(actorObject.transform.position, transform.position) <= injector.m_attackRadius)
						{
							healTarget = actorObject;
							return actorObject;
						}
					}
				}
			}
		}
		return null;
	}

	GameObject healTarget;
}
