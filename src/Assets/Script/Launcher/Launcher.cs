/*
 * Base class for launcher enemies: a timed state machine that approaches a target, crouches,
 * charges, holds its aim, attacks, rests and gets up again. AiUpdate runs the current state's
 * per-frame logic and assigns LaserState to move on. The LaserState setter calls ChangeState,
 * which runs the new state's entry action before storing it. Subclasses supply the attack through
 * StartAttack, UpdateAttack and UpdateEndAttack, and must leave Exhausted themselves by setting
 * LaserState to GetUp. DamageAdjust returns a reduced factor while the launcher is not charging or
 * firing.
 */
using UnityEngine;

public abstract class Launcher : Enemy
{
    public enum State
    {
        LockTarget,
        Move,
        Crouch,
        Accumulate,
        LockDirection,
        Attack,
        Exhausted,
        GetUp
    }
	/// <summary>
	/// Set by the subclass in StartAttack and counted down here while in Attack.
	/// </summary>
	protected float m_attackTimer;
	public float m_lockDirectionTime = 2.0f;
	float m_lockDirectionTimer;
	public float m_exhaustedTime = 5.0f;
	protected float m_exhaustedTimer;
    /// <summary>
    /// Defaults to LockTarget, the first enum value, without running its entry action.
    /// </summary>
    private State m_state;
    public State LaserState
    {
        get
        {
            return m_state;
        }
        // Assigning the current state again reruns its entry action, such as restarting an
        // animation or timer.
        set
        {
            ChangeState(value);
        }
    }

    private void ChangeState(State state)
    {
        // Entry actions only; per-frame work lives in AiUpdate.
        switch (state)
        {
            case State.LockTarget:
                if (false == AnimationManager.IsPlaying(transform, Global.Animation_Idle))
                {
                    AnimationManager.PlayAnimation(transform, Global.Animation_Idle, WrapMode.Loop);
                }
                break;
            case State.Move:
                m_Actor.SetActorStop(false);
                break;
            case State.Crouch:
                m_Actor.SetActorStop(true);
                AnimationManager.PlayAnimation(transform, Animation_Crouch);
                break;
            case State.Accumulate:
                AnimationManager.PlayAnimation(transform, Animation_Accumulate);
                break;
            case State.LockDirection:
                // LockDirection holds for m_lockDirectionTime seconds. Unlike Crouch and
                // Accumulate, it does not turn toward the target, so the aim is fixed before
                // firing.
                m_lockDirectionTimer = m_lockDirectionTime;
                break;
            case State.Attack:
                StartAttack();
                break;
            case State.Exhausted:
                EndAttack();
                // EndAttack runs before the looping rest animation starts, and m_exhaustedTimer is
                // set for the subclass to count down.
                AnimationManager.PlayAnimation(transform, Animation_Exhausted, true, WrapMode.Loop);
                m_exhaustedTimer = m_exhaustedTime;
                break;
            case State.GetUp:
                AnimationManager.PlayAnimation(transform, Animation_Get_Up);
                break;
        }
        m_state = state;
    }
    protected string Animation_Crouch = "crouch";
    protected string Animation_Accumulate = "accumulate";
    protected string Animation_Exhausted = "after_attack_idle";
    protected string Animation_Get_Up = "get_up";
    public float m_moveDamageProportion = 0.25f;
    public GameObject m_defenceShield;
    public float m_shieldTime;
	public virtual void EndAttack()
	{
		AnimationManager.PlayAnimation( transform , Global.Animation_Attack_End );
	}
    public abstract void StartAttack();
    public abstract void UpdateAttack();
    public abstract void UpdateEndAttack();
    public override void Start()
    {
        base.Start();
    }
	public override void AiUpdate()
	{
        if( m_Actor.IsDead() )
        {
            return;
        }
        switch (m_state)
        {
            case State.LockTarget:
                // Without a valid target, a new one is requested every frame, and the state stays
                // LockTarget until one is found.
                if (Global.IsValidObject(m_target))
                {
                    LaserState = State.Move;
                }
                else
                    m_target = InitTarget(null);
                break;
            case State.Move:
                if (m_target != null)
                {
                    // The move target is refreshed every frame. Once within ATTACK_RADIUS of the
                    // target, the launcher stops and crouches.
                    m_Actor.TargetMovePosition =  FindClosetPoint(m_target);
                    if (Vector3.Distance(m_target.transform.position, transform.position) <= m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_RADIUS))
                    {
                        LaserState = State.Crouch;
                    }
                }
                break;
            case State.Crouch:
                UpdateCrouch();
                break;
            case State.Accumulate:
                UpdateAccumulate();
                // Accumulate keeps facing the target and ends when its animation does.
                if (false == AnimationManager.IsPlaying(transform, Animation_Accumulate))
                {
                    LaserState = State.LockDirection;
                }
                break;
            case State.LockDirection:
                m_lockDirectionTimer -= Time.deltaTime;
                if (m_lockDirectionTimer <= 0.0f)
                {
                    m_lockDirectionTimer = 0.0f;
                    LaserState = State.Attack;
                }
                break;
            case State.Attack:
                UpdateAttack();
                // Attack lasts until m_attackTimer runs out, and UpdateAttack still runs on the
                // final frame before Exhausted begins.
                m_attackTimer -= Time.deltaTime;
                if (m_attackTimer <= 0.0f)
                {
                    m_attackTimer = 0.0f;
                    LaserState = State.Exhausted;
                }
                break;
            case State.Exhausted:
                // Exhausted stays here until the subclass changes LaserState.
                UpdateEndAttack();
                break;
            case State.GetUp:
                if (false == AnimationManager.IsPlaying(transform, Animation_Get_Up))
                {
                    LaserState = State.LockTarget;
                }
                break;
        }
	}
    public virtual void UpdateCrouch()
    {
		// Needs m_target to be set. Faces the target every frame until the crouch animation ends.
		transform.rotation = Quaternion.LookRotation( m_target.transform.position - transform.position );
        if (false == AnimationManager.IsPlaying(transform, Animation_Crouch))
        {
            LaserState = State.Accumulate;
        }
    }
    public virtual void UpdateAccumulate()
    {
        transform.rotation = Quaternion.LookRotation(m_target.transform.position - transform.position);
    }
	/// <summary>
	/// Left empty; all behaviour of this class runs through AiUpdate.
	/// </summary>
	public override void BaseAI(GameObject selectTarget , Vector3 selectPoint)
	{
    }
	public override void UpdateAttack(Weapon weapon , GameObject target)
	{
	}

    public override float DamageAdjust()
    {
        // In these four states the launcher returns m_moveDamageProportion (0.25 by default)
        // instead of 1. While this is being called, it also spawns the defence shield effect at
        // most once every 0.5 seconds.
        if (State.LockTarget == m_state ||
            State.Move == m_state ||
             State.Crouch == m_state ||
              State.GetUp == m_state)
        {
			if( m_defenceShield )
			{
	            float timeOffset = Time.time - m_shieldTime;
	            if (timeOffset > .5f)
	            {
	                Instantiate(m_defenceShield, transform.position, Quaternion.identity);
	                m_shieldTime = Time.time;
	            }
			}
            return m_moveDamageProportion;
        }
        return 1.0f;
    }
}
