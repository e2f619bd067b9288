using UnityEngine;

// A trinket: gives its wearer a passive skill.
public class Trinket : Equipment
{
	public GameObject m_passiveSkill;
}
