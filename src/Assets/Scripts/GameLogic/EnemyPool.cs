/*
 * Builds, at scene start, one inactive instance of every enemy each tagged spawner will produce,
 * so spawners can switch them on instead of instantiating them during play. The nested lists
 * mirror the spawner's own arrays: EnemyInPool[spawner][prefabIndex][enemyIndex] lines up with
 * m_enemyPrefabs and m_enemyNumber, which is how Spawner.processActive reads it. Active is set
 * only after the dictionary is filled, so a spawner checking EnemyPool.Active earlier falls back
 * to instantiating.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// EnemyPool : Creates the enemies of every spawner in advance and keeps them inactive until they are spawned
/// </summary>
public class EnemyPool : MonoBehaviour {
	public static EnemyPool Active = null;

	/// <summary>
	/// Each inner list holds the pre-built instances for one prefab slot and stays empty when that
	/// slot has no prefab, so the slot indices still match the spawner's.
	/// </summary>
	public Dictionary<Spawner, List<List<GameObject>>> EnemyInPool;

	// Use this for initialization
	void Start () {
		EnemyInPool = new Dictionary<Spawner, List<List<GameObject>>>();
		
		GameObject[] spawnerObjects = GameObject.FindGameObjectsWithTag(Global.SPAWNER_TAG);
		
		foreach(GameObject spawnerObject in spawnerObjects){
			Spawner spawner = spawnerObject.GetComponent<Spawner>();
			
			if(spawner){
				List<List<GameObject>> prefabLists = new List<List<GameObject>>();
				
				for(int prefabIndex = 0; prefabIndex < spawner.m_enemyPrefabs.Length; ++prefabIndex){
					List<GameObject> enemies = new List<GameObject>();
					
					if(spawner.m_enemyPrefabs[prefabIndex]){
						for(int enemyIndex = 0; enemyIndex < spawner.m_enemyNumber[prefabIndex]; ++enemyIndex){
							GameObject prefabToCreate = spawner.m_enemyPrefabs[prefabIndex];
							int waveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
							
							if(waveLevel > Global.MAX_LEVEL)
							{
								Enemy enemy = prefabToCreate.GetComponent<Enemy>();
								if (enemy.m_advancedVersion)
								{
									prefabToCreate = enemy.m_advancedVersion;
								}
							}
							
							GameObject pooledEnemy = GameObject.Instantiate(prefabToCreate, Actor.INVALID_POS, Quaternion.identity) as GameObject;
							Actor actor = spawner.m_enemyPrefabs[prefabIndex].GetComponent<Actor>();
							
							if (actor && actor.m_meshPrefab)
							{
								GameObject newMesh = GameObject.Instantiate(actor.m_meshPrefab, Actor.INVALID_POS, Quaternion.identity) as GameObject;
								pooledEnemy.GetComponent<Actor>().MeshObject = newMesh;
								newMesh.name = Global.MESH_CHILD_NAME;
								
								newMesh.transform.parent = pooledEnemy.transform;
							}
							
							// Deactivating the instance and its children keeps it parked at
							// Actor.INVALID_POS until a spawner reactivates and moves it.
							pooledEnemy.SetActiveRecursively(false);
							enemies.Add(pooledEnemy);
						}
					}
					
					prefabLists.Add(enemies);
				}
				
				EnemyInPool.Add(spawner, prefabLists);
			}
		}
		
		Active = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
