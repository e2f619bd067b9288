/*
 * Drives one enemy wave through the SpawnerState values in declaration order. It stays Waiting for
 * m_waitingTime, then Inactive until its linked spawners have been Close or Active for their set
 * times and, if it has a child trigger, a character is inside it. While Active it makes one spawn
 * attempt per PRODUCT_TAB seconds, it becomes Finished once all slots are spawned, and it turns
 * Close when its enemies are gone. Enemies come from EnemyPool when possible and are otherwise
 * instantiated; each one is registered with LevelInfo. Looping spawners schedule Reset after
 * m_loopTime to replay the wave.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// spawner : A enemy spawner.Level designer can use it to make stage  
/// </summary>
public class Spawner : MonoBehaviour {
	public enum SpawnerLoopType
	{
		SinceLastActive,
		SinceLastClose
	};
	
	public enum SpawnerState
    {
		Waiting,
        Inactive,
        Active,
        Finished,
		Close
    };
	private static float PRODUCT_TAB = 1f;
				
	public bool m_loop = false;
	public SpawnerLoopType m_loopType = SpawnerLoopType.SinceLastActive;
	public GameObject m_spawnerConditionForLoop = null;
	public bool m_clearAllEnemyWhenConditionSpawnerClose = false;

	List<GameObject> m_enemyObjects = new List<GameObject>();

	public GameObject[] m_enemyPrefabs = new GameObject[1];  //Enemy object prefab
	public int[] m_enemyNumber = new int[1];         // Enemy number 
    public bool m_usePrefabLevel = true;
    public int[] m_enemyLevel = new int[1];

    public int m_drop = 10;
    public float m_dropRate = 1.0f;
    public int m_mpDrop = 10;
    public float m_mpDropRate = 1.0f;

	public GameObject[] m_spawnerClose = new GameObject[1];
	public float[] m_spawnerCloseTime = new float[1];
	public GameObject[] m_spawnerActive = new GameObject[1];
	public float[] m_spawnerActiveTime = new float[1];

	private float m_productInterval = 0f;
	private int m_enemyTotalNumber = 0;
   
    public SpawnerState m_state = SpawnerState.Waiting;

    public float m_waitingTime = 0f,
                m_loopTime = 30;

	private int m_curEnemyPrefabIndex = 0;  // The current enemy prefab index which will
	                                        //appear at the scene
	                                           
    private int m_curEnemyIndex = 0;        // The object at index of enemy prefab which will
	                                        // appear at the scene

	[HideInInspector]
	public float m_closeTimer;
	[HideInInspector]
	public float m_activeTimer;
	
	/// <summary>
	/// Offsets are tried in order and scaled by the prefab's collider radius: first the spawner
	/// centre, then the four sides, then the four diagonals.
	/// </summary>
	private Vector3[] posAdjust = {new Vector3(0,0,0),new Vector3(3f, 0f, 0f), new Vector3(0f, 0f, -3f),
		new Vector3(-3f, 0f, 0f),new Vector3(0f, 0f, 3f), new Vector3(3f, 0f, 3f), 
		new Vector3(3f, 0f, -3f), new Vector3(-3f, 0f, -3f), new Vector3(-3f, 0f, 3f)};
	
	/// <summary>
	/// processActive spawns nothing while this many of its spawned enemies are alive; Update prunes
	/// dead ones from the list every frame.
	/// </summary>
	public int m_maxSpawnerEnemyNumber = 20;

    /// <summary>
    /// Set by Reset. Once true, a looping spawner instantiates fresh enemies instead of reusing
    /// pool entries.
    /// </summary>
    private bool m_resetFlag = false;
    
    /// <summary>
    /// True while a character-tagged collider is inside a child trigger. It is only consulted when
    /// the spawner has a trigger collider.
    /// </summary>
    private bool m_triggerEntered = false;
    
    public SpawnerState State{
    	get{
            return m_state;
        }
        // Setting the state may schedule the next loop: with SinceLastActive on entering Active,
        // with SinceLastClose on entering Close. When a condition spawner is set, it must be
        // Active or Finished, or no Reset is queued. Reset sets Active again, so a SinceLastActive
        // loop reschedules itself every m_loopTime seconds.
        set{
        	m_state = value;
        	
        	if(m_loop){
        		if((m_loopType == SpawnerLoopType.SinceLastActive && m_state == SpawnerState.Active) || 
					(m_loopType == SpawnerLoopType.SinceLastClose && m_state == SpawnerState.Close)){
        			
				    if(m_spawnerConditionForLoop){
				    	Spawner spawner = m_spawnerConditionForLoop.GetComponent<Spawner>();
				    	
				    	if(spawner && spawner.State >= SpawnerState.Active && spawner.State <= SpawnerState.Finished){
				    		Invoke("Reset",m_loopTime);
				    	}
				    }
				    else{
				    	Invoke("Reset",m_loopTime);
				    }
				}
			}
        }
    }


    // Use this for initialization
    void Start () {
        // Launch turns Waiting into Inactive after the delay. With the interval at zero, the first
        // Active frame only subtracts from it, and the first enemy spawns on the next frame.
        Invoke("Launch", m_waitingTime);
        m_productInterval = 0;
		
		// Counts only slots that have a prefab. For example, numbers {3, 2} with the second prefab
		// missing give a total of 3. The drop methods divide by this total.
		for(int i = 0; i < m_enemyPrefabs.Length;  ++i)
		{
			if(m_enemyPrefabs[i]){
				m_enemyTotalNumber += m_enemyNumber[i];
			}
		}
    }
	static bool EmptyEnemy(GameObject go)
	{
		if(Global.IsLivingObject(go))
			return false;
		return true;
	}
    public int GetEnemyTotalNumber()
    {
        return m_enemyTotalNumber;
    }

    public int GetEnemyCoinDrop()
    {
        float rand = UnityEngine.Random.Range(0.0f, 1.0f);

        if (rand <= m_dropRate)
        {
            // Splits the spawner's drop over its enemies by integer division, raised to at least 1
            // when the roll passes. For example, m_drop 10 over 4 enemies gives 2, and over 20
            // enemies it gives 0, which is raised to 1.
            int perEnemyDrop = m_drop / m_enemyTotalNumber;
            return perEnemyDrop < 1 ? 1 : perEnemyDrop;
        }
        return 0; 
    }
    public int GetEnemyMpDrop()
    {
        float rand = UnityEngine.Random.Range(0.0f, 1.0f);

        if (rand <= m_mpDropRate)
        {
            int perEnemyDrop = m_mpDrop / m_enemyTotalNumber;
            return perEnemyDrop < 1 ? 1 : perEnemyDrop;
        }
        return 0; 
    }
	// Update is called once per frame
	void Update () {
		if (LevelInfo.GAME_PAUSE)
            return;
			
		// Each timer restarts from zero whenever the state is below its threshold. So
		// m_activeTimer measures time since entering Active (Finished and Close come after it),
		// and m_closeTimer measures time since entering Close. Dependent spawners read both
		// timers.
		if(State >= SpawnerState.Active){
			m_activeTimer += Time.deltaTime;
		}
		else{
			m_activeTimer = 0;
		}
		
		if(State >= SpawnerState.Close){
			m_closeTimer += Time.deltaTime;
		}
		else{
			m_closeTimer = 0;
		}
		
		// Pruning first lets the enemy cap and AllEnemyClear see only living enemies.
		m_enemyObjects.RemoveAll(EmptyEnemy);

		if(m_loop && m_spawnerConditionForLoop){
			Spawner spawner = m_spawnerConditionForLoop.GetComponent<Spawner>();
			
			// When the condition spawner closes, the loop ends. The pending Reset is cancelled,
			// and the index is moved past the last slot so the next processActive sets Finished.
			// Enemies still alive are destroyed only if the flag asks for it.
			if(spawner.State == SpawnerState.Close){
				CancelInvoke("Reset");
				
				m_curEnemyPrefabIndex = m_enemyPrefabs.Length;
				m_curEnemyIndex = 0;
				
				if(m_clearAllEnemyWhenConditionSpawnerClose){
					foreach(GameObject go in m_enemyObjects){
			            Actor actor = go.GetComponent(typeof(Actor)) as Actor;
			            actor.DestroyActor();
					}
				}
			}
		}
		
        switch (State)
        {
            case SpawnerState.Active:
                // Attempts are paced by PRODUCT_TAB. An attempt that hits the enemy cap or finds
                // no free spot still restarts the wait.
                if (m_productInterval < 0)
                {
                    processActive();
                    m_productInterval = PRODUCT_TAB;
                }
                else {
                    m_productInterval -= Time.deltaTime;
                }
                break;
            case SpawnerState.Finished:
                if (AllEnemyClear())
                {
                	State = SpawnerState.Close;
				}
            	break;
            case SpawnerState.Inactive:
				bool closeAreReadyToOpen = true;
				
				for(int i = 0;i < m_spawnerClose.Length;++i){
					if(m_spawnerClose[i]){
						Spawner spawner = m_spawnerClose[i].GetComponent<Spawner>();

						// A close dependency is ready only once it is Close and has stayed Close
						// for its matching m_spawnerCloseTime. Unset entries are ignored.
						if(spawner.State != SpawnerState.Close || spawner.m_closeTimer < m_spawnerCloseTime[i]){
							closeAreReadyToOpen = false;
						}
					}
				}

				bool activeAreReadyToOpen = true;
				
				for(int i = 0;i < m_spawnerActive.Length;++i){
					if(m_spawnerActive[i]){
						Spawner spawner = m_spawnerActive[i].GetComponent<Spawner>();
						
						// An active dependency is ready once it is Active or later and has been so
						// for its matching m_spawnerActiveTime.
						if(spawner.State < SpawnerState.Active || spawner.m_activeTimer < m_spawnerActiveTime[i]){
							activeAreReadyToOpen = false;
						}
					}
				}
				
				if(m_spawnerConditionForLoop){
					Spawner spawner = m_spawnerConditionForLoop.GetComponent<Spawner>();
					
					// A loop condition spawner must also be running, that is Active or Finished,
					// before this spawner can open.
					if(spawner.State < SpawnerState.Active || spawner.State >= SpawnerState.Close)
					{
						activeAreReadyToOpen = false;
					}
				}

				if(closeAreReadyToOpen && activeAreReadyToOpen){
					Collider[] colliders = GetComponentsInChildren<Collider>();
					bool containTrigger = false;
					
					foreach(Collider c in colliders){
						if(c.isTrigger == true)
						{
							containTrigger = true;
							break;
						}
					}
					
					// With a trigger collider among the children, opening also waits for a
					// character inside it; without one, the spawner opens as soon as its
					// dependencies allow.
					if(containTrigger){
						if(m_triggerEntered){
							State = SpawnerState.Active;
						}
					}
					else{
						State = SpawnerState.Active;
					}
				}

				break;
            default:
            	break;
		}
	}

	public void OnChildTriggerEnter(Collider other){
		if(other.gameObject.tag == Global.CHARACTER_TAG){
			m_triggerEntered = true;
		}
	}
	public void OnChildTriggerExit(Collider other){
		if(other.gameObject.tag == Global.CHARACTER_TAG){
			m_triggerEntered = false;
		}
	}
	public void OnChildTriggerStay(Collider other){
		
	}
    public bool AllEnemyClear()
    {
    	// Slots still left to spawn mean the wave is not clear, even when no enemy is alive at
    	// that moment.
    	if(m_curEnemyPrefabIndex < m_enemyPrefabs.Length){
    		return false;
		}
        foreach (GameObject go in m_enemyObjects)
        {
            if (go)
            {
                return false;
            }
        }
        return true;
    }
    public void Launch()
    {
    	if(State == SpawnerState.Waiting){
        	State = SpawnerState.Inactive;
		}
    }
    public void Reset()
    {
        // Restarting from slot 0 in Active replays the whole wave. The flag makes this pass and
        // later ones instantiate rather than take from the pool.
        m_resetFlag = true;
        State = SpawnerState.Active;
        m_curEnemyPrefabIndex = 0;
        m_curEnemyIndex = 0;
    }
    public void processActive()
    {
		if(m_curEnemyPrefabIndex < m_enemyPrefabs.Length)
		{
			if(m_enemyObjects.Count >= m_maxSpawnerEnemyNumber)
				return;
				
	        if (m_curEnemyPrefabIndex < m_enemyNumber.Length)
	        {
	            if (m_curEnemyIndex < m_enemyNumber[m_curEnemyPrefabIndex])
	            {
	            	if (m_enemyPrefabs[m_curEnemyPrefabIndex] == null)
	            	{
	            		++m_curEnemyPrefabIndex;
	            		return;
	            	}
	            	
	            	CapsuleCollider userColider = m_enemyPrefabs[m_curEnemyPrefabIndex].GetComponent<CapsuleCollider>();
	            	float scaleValue = m_enemyPrefabs[m_curEnemyPrefabIndex].transform.localScale.x;
					
	            	// lowPoint and highPoint are the centres of the capsule's end spheres at the
	            	// spawner position, scaled by the prefab's x scale. For example, height 4,
	            	// radius 1 and scale 1 put them 1 below and 1 above the scaled centre.
	            	Vector3 lowPoint = transform.position + userColider.center * scaleValue + Vector3.down * (userColider.height * scaleValue - userColider.radius * scaleValue * 2) * 0.5f ;
	            	Vector3 highPoint = lowPoint + Vector3.up* (userColider.height * scaleValue - userColider.radius * scaleValue * 2);
					
	            	// Background, spawner and trigger layers are excluded, so only other objects
	            	// block a spot. The first offset whose capsule overlaps nothing is used, and
	            	// the loop stops after that single spawn.
	            	int mask = 1 << LayerMask.NameToLayer(Global.Bg_Layer) | 1 << LayerMask.NameToLayer(Global.SPAWNER_TAG) | 1 << LayerMask.NameToLayer(Global.TRIGGER_TAG);
					int waveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);

					for(int i = 0;i < posAdjust.Length;++i){	            	
					    if (!Physics.CheckCapsule(lowPoint + posAdjust[i] * userColider.radius * scaleValue,
								       highPoint + posAdjust[i] * userColider.radius * scaleValue, 
								       userColider.radius * scaleValue, ~mask))
						{
							GameObject current = null;
							bool takenFromPool = false;
							
							// The pool is used unless this is a looping spawner that has been
							// Reset. The entry stays in the pool list and is only reactivated and
							// moved.
							if(!m_loop || !m_resetFlag){
								if (EnemyPool.Active && 
									EnemyPool.Active.EnemyInPool[this][m_curEnemyPrefabIndex][m_curEnemyIndex] != null)
					            {
					                current = EnemyPool.Active.EnemyInPool[this][m_curEnemyPrefabIndex][m_curEnemyIndex];
					                
					                current.SetActiveRecursively(true);
					                current.transform.position = transform.position + posAdjust[i] * userColider.radius * scaleValue;
					                current.transform.rotation = transform.rotation;
					                
					                takenFromPool = true;
					            }
							}
			                
							if(!takenFromPool)
							{
				                GameObject prefabToCreate = m_enemyPrefabs[m_curEnemyPrefabIndex];
				                // Above Global.MAX_LEVEL, the advanced version is instantiated
				                // when the prefab has one, which matches EnemyPool's choice when
				                // it pre-built the pool.
				                if(waveLevel > Global.MAX_LEVEL)
				                {
				                	Enemy enemy = prefabToCreate.GetComponent<Enemy>();
									if (enemy.m_advancedVersion)
									{
										prefabToCreate = enemy.m_advancedVersion;
									}
				                }
				                
				                current = GameObject.Instantiate(prefabToCreate, transform.position + posAdjust[i] * userColider.radius * scaleValue, Quaternion.identity) as GameObject;
					            Actor actor = m_enemyPrefabs[m_curEnemyPrefabIndex].GetComponent<Actor>();
				                
			                    if (actor && actor.m_meshPrefab)
			                    {
			                        GameObject newMesh = GameObject.Instantiate(actor.m_meshPrefab, transform.position + posAdjust[i] * userColider.radius * scaleValue, transform.rotation) as GameObject;
			                        current.GetComponent<Actor>().MeshObject = newMesh;
			                        newMesh.name = Global.MESH_CHILD_NAME;

			                        newMesh.transform.parent = current.transform;
			                    }
							}
			                
							if(current)
							{
				                Vector3 correctPos = current.transform.position;
				                correctPos.y = Global.BackGroundY;
				                current.transform.position = correctPos;
				                
				                m_enemyObjects.Add(current);
				                
				                Enemy enemy = current.GetComponent<Enemy>();
				          
				                if (enemy)
				                {
				                	LevelInfo.Active.m_currentEnemyObjects.Add(current);
                                    LevelInfo.Active.RefreshBoss();
				                    enemy.EnemySpawner = this;
				                    
				                    Actor actorComponent = current.GetComponent<Actor>();
                                    if (actorComponent && !m_usePrefabLevel)
                                    {
                                        actorComponent.m_level = m_enemyLevel[m_curEnemyPrefabIndex];
                                    }
                                    
                                    // A spawner-set level replaces the prefab's level unless
                                    // m_usePrefabLevel is set. On top of that, wave levels at or
                                    // above Global.MAX_LEVEL_DOUBLE add 40, and levels only above
                                    // Global.MAX_LEVEL add the enemy's m_advancedAddLevel instead.
                                    if (waveLevel >= Global.MAX_LEVEL_DOUBLE)
                                    {
                                        actorComponent.m_level += 40;
                                    }
                                    else if (waveLevel > Global.MAX_LEVEL)
                                    {
				                		actorComponent.m_level += enemy.m_advancedAddLevel;
				                	}
				                }
				                
				                // For stationary enemy
				                StationaryActor spawnedActor = current.GetComponent<StationaryActor>();
				                
				                if (spawnedActor)
				                {
				                	spawnedActor.EnemySpawner = this;
				                }
							}
				                
			                // The enemy index advances only after a successful placement. If every
			                // offset is blocked, the same enemy is tried again on the next
			                // attempt.
			                ++m_curEnemyIndex;
			                break;    
			            }
					}
				}
	            else
	            {
	                //Switch to next enemy prefab
	                m_curEnemyIndex = 0;
	                ++m_curEnemyPrefabIndex;
	            }
	        }
		}
   	    else
        {
            // Reached on the call after the last slot is exhausted; Update then waits for
            // AllEnemyClear before moving on to Close.
            State = SpawnerState.Finished;
        }
    }
}
