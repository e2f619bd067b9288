/*
 * Implements a launcher enemy's attack as a continuous laser beam that sweeps toward the target.
 * The Launcher state machine calls StartAttack on entering Attack, UpdateAttack on every Attack
 * frame, EndAttack on entering Exhausted and UpdateEndAttack on every Exhausted frame. StartAttack
 * builds two stretched cubes from the model's Laser and LaserGroundLight children the first time
 * and reactivates them afterwards. UpdateAttack raycasts to find the beam length and deal damage,
 * grows the cubes to full width and keeps them anchored. UpdateEndAttack shrinks the cubes away
 * and hands control to GetUp.
 */
using UnityEngine;

public class LaserLauncher : Launcher
{
	/// <summary>
	/// Remaining cooldown after a hit; raycasts and damage happen only once it is back to zero.
	/// </summary>
	float m_laserDamageTimer = 0.0f;
	/// <summary>
	/// Time.time of the last raycast pass, used to cast at most every 0.1 seconds.
	/// </summary>
	float m_laserDamageOptimize = 0.0f;
	public float m_attackRotateSpeed = 30.0f;
	public float m_attackRotateTime = 12.0f;
    public float m_laserDamageInterval = 1.0f;
    public float m_laserAnimateSpeed = 3.0f;
    private float m_initLaserLength = 40.0f;
    /// <summary>
    /// Ratio of local to world Z scale of the beam, captured once so a world-space length can be
    /// written back as localScale.z.
    /// </summary>
    private float m_lossyToLocalLength;
    private GameObject m_laser;
    private float m_laserWidth;
	private float m_maxLaserWidth = 1.0f;
	private GameObject m_groundLight;
	private float m_groundLightWidth;
	private float m_maxGroundLightWidth = 2.0f;
    public GameObject m_auraPrefab;
    private GameObject m_aura;
	Transform TR_LaserGroundLight ;
	Transform TR_Laser ;
	GameObject m_fireStartEffect;
	GameObject m_fireEndEffect;
	public override void Start ()
	{
		base.Start();
		if (m_auraPrefab)
		{
			m_aura = Instantiate(m_auraPrefab, transform.position, transform.rotation) as GameObject;
			m_aura.transform.parent = this.transform;
		}
		
		if( m_userPrefab)
		{
			// Two copies of the same user prefab mark the beam's start and far end. Both stay
			// hidden until an attack starts.
			m_fireStartEffect = Instantiate(m_userPrefab, transform.position, Quaternion.identity) as GameObject;
			m_fireEndEffect = Instantiate(m_userPrefab, transform.position, Quaternion.identity ) as GameObject;
			m_fireStartEffect.SetActiveRecursively( false );
			m_fireEndEffect.SetActiveRecursively( false );
		}
		
		// Without the Laser child no beam is built, and UpdateAttack only rotates the launcher.
		TR_Laser = transform.FindChild("child/bone_body/Laser");
		TR_LaserGroundLight = transform.FindChild("child/bone_body/LaserGroundLight");
	}
    public override void StartAttack()
    {
		AnimationManager.PlayAnimation(transform, Global.Animation_Attack_Prepare);
		AnimationManager.PlayAnimation(transform, Global.Animation_Attack, true, WrapMode.Loop );
		// Launcher.AiUpdate counts m_attackTimer down, so the beam lasts m_attackRotateTime
		// seconds (12 by default).
		m_attackTimer = m_attackRotateTime;
		m_laserDamageOptimize = 0.0f;
		Transform tr = TR_Laser;
		if (tr)
        {
			if( m_fireStartEffect)
			{
				m_fireStartEffect.SetActiveRecursively( true );
			}
			if( m_fireEndEffect)
			{
				m_fireEndEffect.SetActiveRecursively( true );
			}
			// The authored child is hidden and only its material is reused, on a runtime cube that
			// can be scaled freely.
			tr.renderer.enabled = false;
            if (m_laser == null)
            {
                m_laser = GameObject.CreatePrimitive(PrimitiveType.Cube);
                m_laser.name = "RuntimeLaser";
                m_laser.renderer.material = tr.renderer.material;
                m_laser.transform.rotation = Quaternion.LookRotation(transform.forward);
                // A unit cube scaled to 40 along Z and moved forward by 20 runs from the laser
                // origin to 40 units ahead.
                m_laser.transform.localScale = new Vector3(m_maxLaserWidth, 0.0f, m_initLaserLength);
                m_laser.transform.position = tr.position;
                m_laser.transform.Translate(new Vector3(0.0f, 0.0f, m_initLaserLength * 0.5f), Space.Self);
                m_laser.collider.isTrigger = true;
                m_laser.transform.parent = tr.parent;
                m_laserWidth = m_laser.transform.localScale.x;
                // Measured before the width is zeroed. The cube then starts at zero width so
                // UpdateAttack can animate it open.
                m_lossyToLocalLength = m_laser.transform.localScale.z / m_laser.transform.lossyScale.z;
                m_laser.transform.localScale = new Vector3(0.0f, m_laser.transform.localScale.y, m_laser.transform.localScale.z);
            }
            else
            {
                // Later attacks reuse the cube, reactivating it at whatever scale it had when
                // UpdateEndAttack hid it.
                m_laser.SetActiveRecursively(true);
            }
			
			tr = TR_LaserGroundLight;
			if (tr)
			{
				tr.renderer.enabled = false;
				if (m_groundLight == null)
				{
					
					m_groundLight = GameObject.CreatePrimitive(PrimitiveType.Cube);
					m_groundLight.name = "RuntimeGroundLight";
					m_groundLight.renderer.material = tr.renderer.material;
					m_groundLight.transform.rotation = Quaternion.LookRotation(transform.forward);
					// The ground light is twice as wide by default, but it uses the same 40-unit
					// length and the laser's local-to-world ratio.
					m_groundLight.transform.localScale = new Vector3(m_maxGroundLightWidth, 0.0f, m_initLaserLength);
					m_groundLight.transform.position = tr.position;
					m_groundLight.transform.Translate(new Vector3(0.0f, 0.0f, m_initLaserLength * 0.5f), Space.Self);
					m_groundLight.collider.isTrigger = true;
					m_groundLight.transform.parent = tr.parent;
					m_groundLightWidth = m_groundLight.transform.localScale.x;
					m_groundLight.transform.localScale = new Vector3(0.0f, m_groundLight.transform.localScale.y, m_groundLight.transform.localScale.z);
				}
				else
				{
					m_groundLight.SetActiveRecursively(true);
				}
			}
        }
    }
    public override void UpdateAttack()
    {
        if (m_laser)
        {
			m_laserDamageTimer -= Time.deltaTime;
			if( m_laserDamageTimer <= 0.0f)
			{
				m_laserDamageTimer = 0.0f;
			}
			Transform tr = TR_Laser;
			bool hit = false;
			RaycastHit hitInfo;
			// Current world length of the beam. It stays unchanged on frames that skip the
			// raycasts, so the scale update below is skipped too.
			float length = m_laser.transform.lossyScale.z;
            float originalLength = length;
			// Raycasts run only when the hit cooldown is over and at least 0.1 seconds have passed
			// since the last pass. For example, with a 1-second interval, a hit freezes both
			// damage and the beam length for the next second.
			if( m_laserDamageTimer == 0.0f)
			{
				float sinceLastCast = Time.time - m_laserDamageOptimize;
				if( sinceLastCast > 0.1f )
				{
					length = m_initLaserLength;
					// The wall ray shortens the beam to the first wall hit. A non-immortal
					// StationaryActor on that wall also receives ATTACK_POW damage.
					if (Physics.Raycast(tr.position, transform.forward, out hitInfo, m_initLaserLength, 1 << LayerMask.NameToLayer(Global.Wall_Layer)))
					{
						length = hitInfo.distance;
						StationaryActor actor = hitInfo.transform.GetComponent<StationaryActor>();
						if (actor && (false == actor.m_isImmortal) && (m_laserDamageTimer == 0.0f))
						{
							hitInfo.transform.SendMessage("PlayHurtEffect", hitInfo.point);
							hitInfo.transform.SendMessage("SetAttacker", this.gameObject);
							hitInfo.transform.SendMessage("OnApplyDamage", m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_POW));
							hit = true;
						}
					}
					
					RaycastHit[] hits;
					// All characters along the full 40 units are found, but only those nearer than
					// the wall hit are damaged, so walls shield characters behind them.
					hits = Physics.RaycastAll(tr.position, transform.forward, m_initLaserLength, 1 << LayerMask.NameToLayer(Global.Char_Layer));
					if (hits.Length > 0)
					{
						foreach (RaycastHit h in hits)
						{
						
							if ( Global.IsValidObject(h.transform.gameObject) && (h.distance < length) && (m_laserDamageTimer == 0.0f))
							{
								h.transform.SendMessage("PlayHurtEffect", h.point);
								h.transform.SendMessage("SetAttacker", this.gameObject);
								h.transform.SendMessage("OnApplyDamage", m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_POW));
								hit = true;
							}
						}
					}
					m_laserDamageOptimize = Time.time;
				}
			}			
			if (hit)
			{
				m_laserDamageTimer = m_laserDamageInterval;
			}
            // Width grows by m_laserAnimateSpeed full widths per second, then is clamped to
            // m_laserWidth. At the default of 3, the beam opens in about a third of a second.
            float width = m_laser.transform.localScale.x + m_laserWidth * m_laserAnimateSpeed * Time.deltaTime;
			if( length != originalLength || width < m_laserWidth )
			{
				if (width < m_laserWidth)
	            {
	                m_laser.transform.localScale = new Vector3(width, m_laser.transform.localScale.y, length * m_lossyToLocalLength);
	            }
	            else
	            {
	                m_laser.transform.localScale = new Vector3(m_laserWidth, m_laser.transform.localScale.y, length * m_lossyToLocalLength);
	            }
	            // Texture tiling scales with length so the pattern keeps its density. A full
	            // 40-unit beam tiles 200 times and a 20-unit beam tiles 100 times.
	            m_laser.renderer.material.mainTextureScale = new Vector2(1.0f, 200.0f * length / m_initLaserLength);
			}
			
			

            // The cube is re-anchored every frame so its near end stays on the origin as the
            // launcher turns and the length changes.
            m_laser.transform.position = tr.position;
            m_laser.transform.Translate(new Vector3(0.0f, 0.0f, length * 0.5f), Space.Self);
			if( m_fireStartEffect)
			{
				m_fireStartEffect.transform.position = tr.position;
				m_fireStartEffect.transform.rotation = tr.rotation;
			}
			if( m_fireEndEffect)
			{
				m_fireEndEffect.transform.position = tr.position;
				m_fireEndEffect.transform.rotation = tr.rotation;
				// The end effect is moved length units along the origin's negative local Y axis.
				m_fireEndEffect.transform.Translate(new Vector3(0.0f, -length, 0.0f), Space.Self);				
			}
			
			if( m_groundLight )
			{
				tr = TR_LaserGroundLight;
				// The ground light follows the same growth and length rules, using its own full
				// width.
				width = m_groundLight.transform.localScale.x + m_groundLightWidth * m_laserAnimateSpeed * Time.deltaTime;
				if( length != originalLength || width < m_groundLightWidth )
				{
					if (width < m_groundLightWidth)
		            {
		                m_groundLight.transform.localScale = new Vector3(width, m_groundLight.transform.localScale.y, length * m_lossyToLocalLength);
		            }
		            else
		            {
		                m_groundLight.transform.localScale = new Vector3(m_groundLightWidth, m_groundLight.transform.localScale.y, length * m_lossyToLocalLength);
		            }
				}
				m_groundLight.transform.position = tr.position;
	            m_groundLight.transform.Translate(new Vector3(0.0f, 0.0f, length * 0.5f), Space.Self);
			}
        }
        // Runs on every Attack frame, even without a beam, so the launcher keeps turning toward
        // the target.
        RotateTowards();
    }
    private void RotateTowards()
    {
        // The per-frame step is compared with Vector3.Angle, which returns degrees, so
        // m_attackRotateSpeed acts as degrees per second.
        float maxRadiansDelta = m_attackRotateSpeed * Time.deltaTime;

        Vector3 tempTargetPos = m_target.transform.position;
        Vector3 tempMyPos = transform.position;
        Vector3 newDirection = (tempTargetPos - tempMyPos).normalized;
        float angle = Vector3.Angle(transform.forward, newDirection);

        Vector3 newForward;
        // Snaps when the remaining angle fits in one step, otherwise slerps by step/angle. For
        // example, speed 30 and a 0.02 s frame give a step of 0.6, so a 30-degree gap closes by 2
        // percent, or 0.6 degrees.
        if (maxRadiansDelta >= angle)
        {
            newForward = newDirection;
        }
        else
        {
            newForward = Vector3.Slerp(transform.forward, newDirection, maxRadiansDelta / angle);
        }
        transform.rotation = Quaternion.LookRotation(newForward);
    }
	
	public override void EndAttack ()
	{
		base.EndAttack ();
		// Only the fire effects are hidden here; UpdateEndAttack shrinks the beam cubes away over
		// the following frames.
		if( m_fireStartEffect)
		{
			m_fireStartEffect.SetActiveRecursively( false );
		}
		if( m_fireEndEffect)
		{
			m_fireEndEffect.SetActiveRecursively( false );
		}
	}
	public override void UpdateEndAttack ()
    {
        if (m_laser)
        {
            // Shrinks at the same rate the beam opened. Once the width would go negative, the cube
            // is deactivated instead of scaled.
            float width = m_laser.transform.localScale.x - m_laserWidth * m_laserAnimateSpeed * Time.deltaTime;
            if (width < 0.0f)
            {
                m_laser.SetActiveRecursively(false);
            }
            else
            {
                m_laser.transform.localScale = new Vector3(width, m_laser.transform.localScale.y, m_laser.transform.localScale.z);
            }
            if (m_groundLight)
            {
                width = m_groundLight.transform.localScale.x - m_groundLightWidth * m_laserAnimateSpeed * Time.deltaTime;

                if (width < 0.0f)
                {
                    m_groundLight.SetActiveRecursively(false);
                }
                else
                {
                    m_groundLight.transform.localScale = new Vector3(width, m_groundLight.transform.localScale.y, m_groundLight.transform.localScale.z);
                }
            }
        }

        // Launcher sets m_exhaustedTimer when Exhausted begins. When it runs out, this class moves
        // the state machine to GetUp, which Launcher itself never does.
        m_exhaustedTimer -= Time.deltaTime;
        if (m_exhaustedTimer <= 0.0f)
        {
            m_exhaustedTimer = 0.0f;
            LaserState = State.GetUp;
        }
    }
    public override void Die()
    {
        // Die removes the aura and the fire effects but leaves the beam cubes, which only Destroy
        // removes.
        Destroy(m_aura);
        base.Die();
		if( m_fireStartEffect)
		{
			Destroy( m_fireStartEffect );
		}
		if( m_fireEndEffect)
		{
			Destroy( m_fireEndEffect );
		}
    }
    public override void Destroy()
    {
        base.Destroy();
        Destroy(m_laser);
        Destroy(m_groundLight);
		if( m_fireStartEffect)
		{
			Destroy( m_fireStartEffect );
		}
		if( m_fireEndEffect)
		{
			Destroy( m_fireEndEffect );
		}
    }
}
