/*
 * Starts pathfinding, then each tick feeds the user's selected target and point into BaseAI; it
 * takes full damage.
 */
using UnityEngine;

public class Gunner : CharacterAi
{
	public override void Start()
	{
		base.Start();

		m_Actor.StartFindPath();
	}

	public override void AiUpdate()
	{
		base.AiUpdate();
		BaseAI(m_Actor.GetUserSelectTarget(), m_Actor.GetUserSelectPoint());
	}

	public override float DamageAdjust()
	{
		return 1;
	}
}
