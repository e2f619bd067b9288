/*
 * Drives a small companion that hovers beside its owner and, for a timed window, fires homing
 * bullets at enemies. Each frame, Update moves toward the spot that TargetPosition gives, at
 * height m_height. The owner must be assigned before Start, or the bot stays idle until it is, and
 * its mesh never turns. StartAttack opens the attack window. While the window lasts, Update turns
 * the child mesh toward the last target and calls Attack whenever the interval runs out; otherwise
 * the mesh turns back to the body's facing. PlayActiveEffect spawns a child effect that Update
 * removes once its animation stops.
 */
using UnityEngine;

public class Microbot : MonoBehaviour {
    private GameObject m_owner;
    public GameObject m_bulltPerfab;

    public float m_height = 2.5f;
    public float m_speed = 4.0f;
    /// <summary>
    /// Seconds between shots, copied into m_AttackInterval after each bullet.
    /// </summary>
    private float m_AttackTab = 0.0f;
    private float m_AttackPow = 0.0f;
    /// <summary>
    /// Remaining length of the attack window; Update fires only while it is above zero.
    /// </summary>
    private float m_AttackTime = 0;
    /// <summary>
    /// Countdown to the next shot; StartAttack zeroes it, so the first Update after it goes
    /// negative and fires at once.
    /// </summary>
    private float m_AttackInterval = 0.0f;
    private GameObject m_lastAttackEnemy = null;

    private Transform childMeshTr;

    public GameObject m_itemEffect;
    private GameObject m_itemEffectObject = null;

    public GameObject Owner {
        set {
            m_owner = value;
        }
    }
    
    void Start () {
        if( m_owner == null ) {
            return;
        }

        Vector3 position = TargetPosition();
        position.y = m_height;
        this.transform.position = position;
        this.transform.rotation = m_owner.transform.rotation;

        // Looked up only here, so a bot that had no owner at Start keeps a null mesh and never
        // turns it.
        childMeshTr = this.transform.FindChild("floating");
    }
    
    void Update () {
        if( m_owner == null ) {
            return;
        }

        Vector3 position = TargetPosition();
        position.y = m_height;
        Quaternion rotation = m_owner.transform.rotation;
        MoveTowards( position, rotation );

        // The effect is destroyed only once a child Animation exists and has stopped; without one
        // it stays parented to the bot.
        if( m_itemEffectObject ) {
            Animation ani = m_itemEffectObject.GetComponentInChildren<Animation>();
            if( ani && ani.isPlaying == false ) {
                Destroy( m_itemEffectObject );
            }
        }

        if( m_AttackTime > 0.0f ) {
            MoveToAttackObject();
            m_AttackTime -= Time.deltaTime;
            m_AttackInterval -= Time.deltaTime;
            
            // When Attack finds no target it leaves this negative, so Attack is retried every
            // frame until the window ends.
            if( m_AttackInterval < 0.0f  ) {
                Attack();
            }
        } else {
            RotatToOwner();
        }
    }

    void RotatToOwner() {
        if( childMeshTr ) {
            if( childMeshTr.transform.rotation != transform.rotation ) {
                // Slerp clamps its factor to 1, so at 60 fps 45 × 0.0167 ≈ 0.75 closes most of the
                // gap each frame; zeroing x and z keeps only the y and w parts, a turn about the
                // vertical axis.
                Quaternion diffrot = Quaternion.Slerp( childMeshTr.rotation, transform.rotation, 
                                                       45.0f * Time.deltaTime );
                diffrot.x = 0.0f;
                diffrot.z = 0.0f;
                childMeshTr.transform.rotation = diffrot;
            }
        }
    }

    void Attack() {
        if( Global.IsValidObject( m_owner ) && m_bulltPerfab ) {
            Actor currentActorScript = m_owner.GetComponent<Actor>();
            if( currentActorScript ) {
                // get target.
                GameObject target = null;
                float attackRadius = currentActorScript.GetActorAttr( Attribute.AttributeEnum.ATTACK_RADIUS );
                // Keeps the previous target while it is still within the owner's attack radius,
                // measured from the owner rather than from the bot.
                if( Global.IsValidObject( m_lastAttackEnemy ) && 
                    Vector3.Distance( m_lastAttackEnemy.transform.position, m_owner.transform.position ) <= attackRadius ) {
                    target = m_lastAttackEnemy;
                } else {
                    target = currentActorScript.GetTargetInAttackRadiusTag( Global.ENEMY_TAG );
                }
                
                if( Global.IsValidObject( target ) ) {
                    // create bullet.
                    Vector3 bulletPosition = this.transform.position;
                    GameObject bullet = (GameObject)Instantiate( m_bulltPerfab, bulletPosition, Quaternion.Euler( 0, 0, 0 ) );
                    Bullet bulletScript = bullet.GetComponent<Bullet>();
                    if( bulletScript ) {
                        bulletScript.SetTarget( target );
                        bulletScript.SetDamage( m_AttackPow );
                        bulletScript.SetOwner( m_owner );
                        
                        // The interval resets only when the bullet has a Bullet script; otherwise
                        // the next frame tries again.
                        m_AttackInterval = m_AttackTab;
                    }
                }
                // Stored even when null, which makes MoveToAttackObject fall back to RotatToOwner.
                m_lastAttackEnemy = target;
            }
        }
    }

    void MoveToAttackObject() {
        if( childMeshTr )
        {
            if( m_lastAttackEnemy ) {
                Vector3 diff = m_lastAttackEnemy.transform.position - this.transform.position;
                Quaternion diffrot = Quaternion.Slerp( childMeshTr.rotation, Quaternion.LookRotation( diff ),
                                                       45.0f * Time.deltaTime );
                diffrot.x = 0.0f;
                diffrot.z = 0.0f;
				childMeshTr.transform.rotation = diffrot;
            } else {
                RotatToOwner();
            }
        }
    }

    void MoveTowards( Vector3 position, Quaternion rotation ) {
        if( position == this.transform.position ) {
            return;
        }

        // The bot steps along its current forward and only then faces the target, so over several
        // frames it curves toward the spot rather than sliding straight at it.
        Vector3 dir = ( position - this.transform.position ).normalized;
        Vector3 curdir = this.transform.forward;

        float dist = Vector3.Distance( position, this.transform.position );
        float delta = m_speed * Time.deltaTime;
        if( dist > delta ) {
            this.transform.Translate( curdir * delta, Space.World );
            this.transform.rotation = Quaternion.LookRotation( dir );
        } else {
            this.transform.position = position;
            this.transform.rotation = rotation;
        }
    }

    Vector3 TargetPosition() {
        // One unit to the owner's right and 0.2 units behind it; callers then replace y with
        // m_height.
        return m_owner.transform.position - m_owner.transform.forward * 0.2f + m_owner.transform.right;
    }

    public void PlayActiveEffect() {
        if( m_itemEffect ) {
            m_itemEffectObject = (GameObject)Instantiate( m_itemEffect, transform.position, transform.rotation );
            m_itemEffectObject.transform.parent = transform;
        }
    }

    /// <summary>
    /// attackInterval is the number of seconds between shots, time is the length of the window, and
    /// attackPow is the damage given to each bullet.
    /// </summary>
    public void StartAttack( float attackPow, float attackInterval, float time ) {
        m_AttackTab = attackInterval;
        m_AttackTime = time;
        m_AttackPow = attackPow;
        m_AttackInterval = 0.0f;
    }
}
