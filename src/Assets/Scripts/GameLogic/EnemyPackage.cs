using UnityEngine;

/// <summary>
/// EnemyPackage : A group of enemy prefabs with their numbers and levels
/// </summary>
public class EnemyPackage {
	/// <summary>
	/// The three arrays are parallel, so index i of each describes one prefab group.
	/// </summary>
	public GameObject[] m_enemyPrefabs = new GameObject[1];  //Enemy object prefab
	public int[] m_enemyNumber = new int[1];         // Enemy number 
	public int[] m_enemyLevel = new int[1];
}
