/*
 * Runs a timed skill object, such as a black hole or a time freeze, that applies buffs to actors
 * within a radius and can shoot bullets at the nearest one. Start reads the skill level and data
 * for m_OwnerSkillType, so SetSkillType must be called before Start. Each Update scans the enemy
 * or character list chosen by m_effectTag, buffs the targets in range, removes its buffs from
 * those outside, and picks a bullet target. When its lifetime ends, it strips every buff it sent,
 * gives the frozen targets the after-buff, and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class Robot : MonoBehaviour {
    public GameObject m_sendBullet;

    // char buff.
    public GameObject m_sendBufferPerfab;
    public GameObject m_sendOverBufferPerfab;
    private GameObject m_sendBufferCopy;
    private GameObject m_sendOverBufferCopy;

    public float m_checkRaiuds = 1;
    public string m_effectTag = Global.ENEMY_TAG;
    /// <summary>
    /// The radius actually used for range checks; time freeze widens it to 100.
    /// </summary>
    float m_checkRealRadius = 1;

    public float m_durationTime;
    public float m_attackTime = 1;
    float m_attackCooldown = 0.0f;
    public int m_shootPow = 1;
    float m_lifeTime = 1;
    /// <summary>
    /// The current bullet target, kept from one frame to the next.
    /// </summary>
    GameObject m_lastEnmey;

    Skill.SKILL_TYPE m_OwnerSkillType = Skill.SKILL_TYPE.NONE;
    /// <summary>
    /// Targets the skill has affected, each listed once; black hole uses the list for the
    /// achievement count, and time freeze uses it to know who gets the after-buff.
    /// </summary>
    List<GameObject> m_effectObjectlist = new List<GameObject>();
    /// <summary>
    /// Becomes true after the first full scan, which for time freeze stops later frames from
    /// buffing new targets.
    /// </summary>
    bool initFreeze = false;

    Transform m_textTransform = null;
    private float m_blackHoleWaitTime = 0.0f;

    void Start () {
        if( m_sendBufferPerfab ) {
            m_sendBufferCopy = (GameObject)Instantiate( m_sendBufferPerfab );
            // The copies stay inactive and serve as the buff objects handed to AddBuff.
            m_sendBufferCopy.active = false;
        }

        if( m_sendOverBufferPerfab ) {
            m_sendOverBufferCopy = (GameObject)Instantiate( m_sendOverBufferPerfab );
            m_sendOverBufferCopy.active = false;
        }

        int level = DataCache.CurrentPlayerInfo.GetSkillLevel( (int)m_OwnerSkillType, (int)UICharacterSelect.SelectCharacterType );
        SkillData skillData = DataTables.GetSkillData( (int)m_OwnerSkillType, level );
        if( skillData != null ) {
            m_durationTime = skillData.m_duration;
            m_checkRaiuds = skillData.m_radius;
            m_checkRealRadius = m_checkRaiuds;

            switch( m_OwnerSkillType ) {
                case Skill.SKILL_TYPE.BLACK_HOLE: {
                    if( LevelInfo.Active ) {
                        LevelInfo.Active.ActiveBlackHole = this;
                    }

                    // The black hole does nothing for its first second, because Update returns
                    // early while this counts down.
                    m_blackHoleWaitTime = 1.0f;
                    break;
                }
                case Skill.SKILL_TYPE.TIME_FREEZE: {
                    if( LevelInfo.Active ) {
                        LevelInfo.Active.ActiveTimeFreeze = this;
                    }

                    if( m_sendBufferCopy ) {
                        initFreeze = false;
                        // A radius of 100 reaches far beyond the skill radius, so the freeze
                        // catches targets across a wide area in its single buffing scan.
                        m_checkRealRadius = 100.0f;
                        Buff buff = m_sendBufferCopy.GetComponent<Buff>();
                        if( buff ) {
                            // The freeze buff lasts the whole skill duration, while the after-buff
                            // lasts m_slowTime.
                            buff.m_buffTime = m_durationTime;
                        }
                        buff = m_sendOverBufferCopy ? m_sendOverBufferCopy.GetComponent<Buff>() : null;
                        if( buff ) {
                            buff.m_buffTime = skillData.m_slowTime;
                        }
                    }
                    break;
                }
            }
        }

        m_attackCooldown = 0;
        // Without skill data, m_durationTime keeps its inspector value and that becomes the
        // lifetime.
        m_lifeTime = m_durationTime;
        m_lastEnmey = null;

        m_textTransform = this.transform.FindChild( "Text" );
    }

    public void SetSkillType( Skill.SKILL_TYPE type ) {
        m_OwnerSkillType = type;
        initFreeze = false;
        m_effectObjectlist.Clear();
    }

    void Update () {
        if( LevelInfo.GAME_PAUSE ) {
            return;
        }

        if( m_blackHoleWaitTime > 0.0f ) {
            m_blackHoleWaitTime -= Time.deltaTime;
            return;
        }

        bool isDie = false;
        m_attackCooldown -= Time.deltaTime;
        m_lifeTime -= Time.deltaTime;
        if( m_lifeTime < 0.0f ) {
            isDie = true;
        }

        // Textmesh Update
        Transform textTransform = m_textTransform;
        if( textTransform ) {
            TextMesh textMesh = textTransform.GetComponent<TextMesh>();
            if( textMesh ) {
                // The cast truncates toward zero, so 2.7 seconds shows as 2 and -0.3 shows as 0.
                textMesh.text = ( (int)m_lifeTime ).ToString();
            }
        }
        
        if( LevelInfo.Active ) {
            GameObject[] targets;
            if( m_effectTag == Global.ENEMY_TAG ) {
                targets = LevelInfo.Active.m_currentEnemyObjects.ToArray();
            } else {
                targets = LevelInfo.Active.m_currentCharObjects.ToArray();
            }

            bool findBullet = true;
            // A new bullet target is searched for only when the current one is gone or is no
            // longer inside the radius.
            if( m_sendBullet && Global.IsValidObject( m_lastEnmey ) ) {
                if( Vector3.Distance( m_lastEnmey.transform.position, this.gameObject.transform.position ) < m_checkRealRadius ) {
                    findBullet = false;
                }
            }
            
            foreach( GameObject target in targets ) {
                if( target ) {
                    Actor targetActor = target.GetComponent<Actor>();
                    if( targetActor ) {
                        if( !isDie ) {
                            // Time freeze buffs targets only on the first scan; later frames skip
                            // everyone until it dies.
                            if( m_OwnerSkillType == Skill.SKILL_TYPE.TIME_FREEZE && initFreeze ) {
                                continue;
                            }

                            float dist = Vector3.Distance( target.transform.position, this.gameObject.transform.position );
                            bool isInTarget = dist < m_checkRealRadius;
                            // 在范围内.
                            if( isInTarget ) {
                                // char buff.
                                if( m_sendBufferCopy ) {
                                    targetActor.AddBuff( m_sendBufferCopy, this.gameObject,target );

                                    if( m_OwnerSkillType == Skill.SKILL_TYPE.BLACK_HOLE ) {
                                        // effect buff.
                                        if( m_effectObjectlist.IndexOf( target ) == -1 ) {
                                            m_effectObjectlist.Add( target );
                                            // The check runs on each new entry, so the achievement
                                            // is reported for the tenth target and for every later
                                            // one.
                                            if( m_effectObjectlist.Count >= 10 ) {
                                                AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_ExtremeBlack);
                                            }
                                        }
                                    } else if( m_OwnerSkillType == Skill.SKILL_TYPE.TIME_FREEZE ) {
                                        if( m_effectObjectlist.IndexOf( target ) == -1 ) {
                                            m_effectObjectlist.Add( target );
                                        }
                                    }
                                }
                                
                                // select last attack target.
                                if( m_sendBullet && findBullet ) {
                                    if( !Global.IsValidObject( m_lastEnmey ) ) {
                                        m_lastEnmey = target;
                                    } else {
                                        // Keeps the closest target in range; for example, an enemy
                                        // at 3 units replaces one at 5.
                                        float newTargetDistance = Vector3.Distance( target.transform.position, this.gameObject.transform.position );
                                        float oldTargetDistance = Vector3.Distance( m_lastEnmey.transform.position, this.gameObject.transform.position );
                                        if( newTargetDistance < oldTargetDistance ) {
                                            m_lastEnmey = target;
                                        }
                                    }
                                }
                            } else {
                                if( m_sendBufferCopy ) {
                                    // Leaving the radius removes only the buffs that this object
                                    // sent.
                                    targetActor.DelSomeBodySendBuff( this.gameObject );
                                }
                            }
                        } else {
                            // char buff.
                            if( m_sendBufferCopy ) {
                                targetActor.DelSomeBodySendBuff( this.gameObject );
                            }

                            // When the freeze ends, only the targets it froze receive the
                            // after-buff.
                            if( m_sendOverBufferCopy && m_OwnerSkillType == Skill.SKILL_TYPE.TIME_FREEZE ) {
                                // effect buff.
                                if( m_effectObjectlist.IndexOf( target ) != -1 ) {
                                    targetActor.AddBuff( m_sendOverBufferCopy, this.gameObject,target );
                                }
                            }
                        }
                    }
                }
            }
            // Set after every scan, including the first, whatever the skill type.
            initFreeze = true;

            // attack update.
            if( m_attackCooldown <= 0 && Global.IsValidObject( m_lastEnmey ) && m_sendBullet && transform.collider ) {
                // Center plus extents is the maximum corner of the collider's bounds, which is
                // where the bullet spawns.
                Vector3 ownPos = transform.collider.bounds.center + transform.collider.bounds.extents;
                GameObject bullet = (GameObject)Instantiate( m_sendBullet, ownPos,Quaternion.Euler( 0,0,0 ) );
                Bullet bulletScript = bullet.GetComponent<Bullet>();
                Actor otherActor = m_lastEnmey.GetComponent<Actor>();

                if( bulletScript && otherActor ) {
                    bulletScript.SetTarget( m_lastEnmey );
                    // Damage is an eighth of the target's max HP, so a target with 400 takes 50.
                    bulletScript.SetDamage( otherActor.GetActorAttr( Attribute.AttributeEnum.MaxHP ) / 8 );
                    m_attackCooldown = m_attackTime;
                }
            }
            // Destruction sits inside the LevelInfo.Active check, so with no active level the
            // object is never destroyed.
            if( isDie ) {
                Destroy( this.gameObject );
            }
        }
    }
    
    /// <summary>
    /// Empty handlers for the hurt, attacker and damage messages, so any of these that reach the
    /// robot have no effect.
    /// </summary>
    void PlayHurtEffect() {
    }
    
    void SetAttacker( GameObject attacker ) {
    }
    
    void OnApplyDamage() {
    }
}
