/*
 * Runs a timed mine. Once Init arms it, Update counts m_lifeTime down, and when it passes zero the
 * mine damages every current enemy whose collider reaches within m_CheckRadius, spawns the blast
 * effect and destroys itself. Each enemy hit gets PlayHurtEffect, then SetAttacker with the user
 * from SetUser, then OnApplyDamage, in that order, and none of them needs a receiver.
 */
using UnityEngine;

public class MineAi : MonoBehaviour {
    public float m_CheckRadius = 0;
    public float m_lifeTime = 0;
    public int m_damage = 0;
    private GameObject m_user = null;

    public bool m_isInit = false;

    public GameObject m_bombEffect;

    void Start () {
    }
    
    void Update () {
        if( m_isInit ) {
            m_lifeTime -= Time.deltaTime;
            if( m_lifeTime < 0 ) {
                if( LevelInfo.Active ) {
                    // Iterates over a snapshot, so changes to the list while the messages run do
                    // not affect the loop.
                    GameObject[] targets = LevelInfo.Active.m_currentEnemyObjects.ToArray();
                    foreach( GameObject target in targets ) {
                        if( this.IsInExplodeRadius( target ) ) {
                            if( target.collider ) {
                                target.SendMessage( "PlayHurtEffect", target.collider.bounds.center,SendMessageOptions.DontRequireReceiver );
                            } else {
                                target.SendMessage( "PlayHurtEffect", target.transform.position,SendMessageOptions.DontRequireReceiver );
                            }
                            target.SendMessage( "SetAttacker", m_user,SendMessageOptions.DontRequireReceiver );
                            target.SendMessage( "OnApplyDamage", m_damage,SendMessageOptions.DontRequireReceiver );
                        }
                    }
                }
                
                if( m_bombEffect ) {
                    Instantiate( m_bombEffect, this.transform.position, this.transform.rotation );
                }
                
                Destroy( this.gameObject );
            }
            
        }
    }

    public void Init( float raiuds, float bombTime, int damage ) {
        m_CheckRadius = raiuds;
        m_lifeTime = bombTime;
        m_damage = damage;
        m_isInit = true;
    }

    public void SetUser( GameObject user ) {
        m_user = user;
    }

    bool IsInExplodeRadius( GameObject target ) {
        if( target && target.collider ) {
            // Distance is taken to the nearest point of the target's bounds, so a large enemy
            // counts once its edge is in range; targets without a collider are never hit.
            Vector3 pos = target.collider.ClosestPointOnBounds( this.transform.position );
            float dist = Vector3.Distance( pos, this.transform.position );
            if( dist <= m_CheckRadius ) {
                return true;
            }
        }
        
        return false;
    }
}
