/*
 * Drives a player character each AI tick. BaseAI handles tutorial prompts, position and stun
 * buffs, target choice, attacking and then movement, in that order. The chosen target is kept in
 * m_selectTarget and LastTarget. UpdateAttack picks attack and attack-end clips by character and
 * weapon type, scales their speed by buffs and attack tab, and hands the target and damage to the
 * weapon. UpdateMove applies m_speed within the level's character bounds and switches between walk
 * and idle animations.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class CharacterAi : BaseCharacterAi
{
	[HideInInspector]
	public Vector2 m_speed = Vector2.zero;
	/// <summary>
	/// Speed from the previous applied frame, compared with m_speed to detect when movement starts
	/// and stops.
	/// </summary>
	private Vector2 m_oldSpeed = Vector2.zero;

	public GameObject m_microbot = null;
	public GameObject m_levelUpEffect = null;
	public GameObject m_myCameraPerfab = null;
	private Camera m_myCamera = null;
	private GameObject m_UiCharacter = null;
	private Texture m_load = null;

	public GameObject m_aimEffect = null;
	public GameObject m_cannotAimEffect = null;
	private GameObject m_aimEffectObject = null;

	public Texture Load
	{
		get { return m_load; }
		set { m_load = value; }
	}

	public GameObject AimEffectObj
	{
		get { return m_aimEffectObject; }
		set { m_aimEffectObject = value; }
	}

	public bool m_useExpDevelopmentCurve = true;
	public bool m_useHpDevelopmentCurve = true;

	public float m_baseExp = 100.0f;
	public float m_expVariable1 = 11.0f;
	public float m_expVariable2 = 1.0f;
	public float m_expVariable3 = 2.0f;
	public float m_expVariable4 = 7.0f;
	public float m_expVariable5 = 20.0f;
	public float m_expVariable6 = 1.0f;

	public float m_basicHp = 20.0f;
	public float m_hpWeight = 1.7f;
	public float m_hpVariable1 = 2.0f;
	public float m_hpVariable2 = 2.0f;
	public float m_hpVariable3 = 1.0f;
	/// <summary>
	/// Filled in Start with the renderers under the character and under its weapon.
	/// </summary>
	private List<Renderer> m_renderers = new List<Renderer>();
	public List<Renderer> Renderers
	{
		get { return m_renderers; }
	}
    /// <summary>
    /// Index of the last random attack clip variant; -1 before the first attack, so no variant is
    /// excluded the first time.
    /// </summary>
    private int m_lastAttackAnimSet = -1;

	public override void Start()
	{
		base.Start();

		Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renders) {
			m_renderers.Add(r);
		}

		// Weapon renderers are appended after the body's so the list covers both.
		Equipment eq = m_Actor.GetEquip(Actor.EquipEnum.Weapon);
		Renderer[] weaponRens = eq.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in weaponRens) {
			m_renderers.Add(r);
		}

		// The optional camera instance is parented to the character so it follows it.
		if (m_myCameraPerfab) {
			GameObject cameraObject = (GameObject)Instantiate(m_myCameraPerfab);
			m_myCamera = cameraObject.GetComponent<Camera>();
			m_myCamera.transform.parent = transform;
		}
	}


	public override void AiUpdate()
	{
		base.AiUpdate();
	}


	public override void BaseAI(GameObject selectTarget, Vector3 selectPoint)
    {
		// Dead, vanishing or teleporting characters do nothing this tick, including movement.
		if (m_Actor.IsDead() || m_Actor.IsVanishing() || m_Actor.IsTeleporting()) {
			return;
		}
		if (TutorialManager.Active && UIGameManager.Active && LevelInfo.Active) {
			if (TutorialManager.Active.IsNeedTutorial(TutorialManager.TutorialIndex.Tutorial_Skill) || TutorialManager.Active.IsNeedTutorial(TutorialManager.TutorialIndex.Tutorial_SelectEnemy)) {
				int inAttackRadiusCount = 0;
				GameObject enemy = null;

				for (int i = 0; i < LevelInfo.Active.m_currentEnemyObjects.Count; ++i) {
					GameObject obj = LevelInfo.Active.m_currentEnemyObjects[i];
					Vector3 enemyPos = obj.transform.position;
					if (Vector3.Distance(transform.position, enemyPos) <= m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_RADIUS)) {
						++inAttackRadiusCount;

						if (m_selectTarget != obj) {
							// Only enemies other than the current target that sit inside the
							// middle of the viewport (0.2 to 0.8 on both axes) qualify for the
							// select-enemy hint; when several qualify, the last one in the list
							// wins.
							Vector3 viewPos = Camera.mainCamera.WorldToViewportPoint(enemyPos);
							if (viewPos.x > 0.2f && viewPos.x < 0.8f && viewPos.y > 0.2f && viewPos.y < 0.8f) {
								enemy = obj;
							}
						}
					}
				}

				// Tutorials start only with two or more enemies in attack radius; the pending
				// skill tutorial takes priority, otherwise the hint points at the qualifying enemy
				// if there is one.
				if (inAttackRadiusCount >= 2) {
					if (UIGameManager.Active.IsSkillTutorialHanging()) {
						TutorialManager.Active.StartTutorial(TutorialManager.TutorialIndex.Tutorial_Skill);
					} else if (enemy) {
						TutorialManager.Active.InitSelectEnmeyHand(enemy);
						TutorialManager.Active.StartTutorial(TutorialManager.TutorialIndex.Tutorial_SelectEnemy);
					}
				}
			}
		}
		// fixPosTarget and outBuffArray are reused as out buffers by every BuffCare call below, so
		// each call overwrites the previous results.
		GameObject fixPosTarget = null;
		float[] outBuffArray = new float[Global.CARE_PARAM_NUM];
		if (m_Actor.BuffCare(Buff.BuffCareEnum.FIX_POS, ref fixPosTarget, ref outBuffArray))
        {
            if (fixPosTarget)
            {
				Vector3 diff = fixPosTarget.transform.position - gameObject.transform.position;
				float dirX = 0;
				float dirZ = 0;
				// FIX_POS pull: on each axis with more than 0.5 offset, step toward the target by
				// the smaller of the offset and |outBuffArray[0]|. Example: diff (3, 0, 0.4) with
				// parameter 1 moves (1, 0, 0).
				if (Mathf.Abs(diff.x) > 0.5f)
					dirX = diff.x / Mathf.Abs(diff.x);
				if (Mathf.Abs(diff.z) > 0.5f)
					dirZ = diff.z / Mathf.Abs(diff.z);
				dirX *= Mathf.Min(Mathf.Abs(diff.x), Mathf.Abs(outBuffArray[0]));
				dirZ *= Mathf.Min(Mathf.Abs(diff.z), Mathf.Abs(outBuffArray[0]));

				gameObject.transform.position = gameObject.transform.position + new Vector3(dirX, 0, dirZ);
			}
        }

		// Dizzy skips targeting, attack and movement for this tick.
		if (m_Actor.BuffCare(Buff.BuffCareEnum.DIZZY, ref fixPosTarget, ref outBuffArray)) {
			DoDizzy();
			return;
		}

		Weapon weapon = (Weapon)m_Actor.GetEquip(Actor.EquipEnum.Weapon);

        // Target resolution runs in order: drop an invalid pick, fall back to the last target,
        // auto-pick an enemy in range, then let a buff override.
        if (!Global.IsValidObject(selectTarget))
        {
            selectTarget = null;
		}
		// With no user target and no point, keep attacking the last target while it is valid and
		// in range.
		if (selectTarget == null && selectPoint == Actor.INVALID_POS && LastTarget && m_Actor.IsInAttackRadius(LastTarget) && Global.IsValidObject(LastTarget))
		{
			selectTarget = LastTarget;
		}
		// An enemy is auto-picked only when no point was given, and the result may be null. With a
		// point, an out-of-range target is kept for moving.
		if (selectTarget == null || m_Actor.IsInAttackRadius(selectTarget) == false)
		{
			if (selectPoint == Actor.INVALID_POS)
				selectTarget = m_Actor.GetTargetInAttackRadiusTag(Global.ENEMY_TAG);
		}
		// A TARGET_SELECT buff overrides all earlier choices when it supplies a valid object.
		if (m_Actor.BuffCare(Buff.BuffCareEnum.TARGET_SELECT, ref fixPosTarget, ref outBuffArray))
        {
            if (Global.IsValidObject(fixPosTarget))
            {
                selectTarget = fixPosTarget;
            }
        }

        m_selectTarget = selectTarget;

		if (weapon)
		{
			if (selectTarget)
			{
				// LastTarget is updated even when the target is out of range.
				LastTarget = selectTarget;
				// Only objects with an Actor or StationaryActor component are attacked.
				if (m_Actor.IsInAttackRadius(selectTarget))
				{
					//Character only attack they have target by themself or I wants. (fire it by Actor)
					if (selectTarget.GetComponent<Actor>() != null || selectTarget.GetComponent<StationaryActor>() != null)
					{
						UpdateAttack(weapon, selectTarget);
					}
				}
			}
		}

		// Movement runs after the attack step every tick, with or without a target.
		UpdateMove(selectTarget);

		FixSelectPoint();
	}

	void UpdateMove(GameObject target)
	{
		if (LevelInfo.Active)
        {
			bool bExcept = false;
			// bExcept lets a character already outside a bound move if the step does not take it
			// further out on that axis. Example: CharMaxZ 10, z 10.5 and m_speed.x 0.2 give next z
			// 10.3, which fails the bounds test but is allowed.
			if (transform.position.z > LevelInfo.Active.CharMaxZ && (transform.position.z - m_speed.x) <= transform.position.z)
				bExcept = true;
			if (transform.position.z < LevelInfo.Active.CharMinZ && (transform.position.z - m_speed.x) >= transform.position.z)
				bExcept = true;
			if (transform.position.x > LevelInfo.Active.CharMaxX && (transform.position.x + m_speed.y) <= transform.position.x)
				bExcept = true;
			if (transform.position.x < LevelInfo.Active.CharMinX && (transform.position.x + m_speed.y) >= transform.position.x)
				bExcept = true;

			// Otherwise the whole step is applied only when the resulting position lies inside all
			// four bounds; no axis is clamped separately.
			if (((transform.position.z - m_speed.x) <= LevelInfo.Active.CharMaxZ) &&
				((transform.position.z - m_speed.x) >= LevelInfo.Active.CharMinZ) &&
				((transform.position.x + m_speed.y) <= LevelInfo.Active.CharMaxX) &&
				((transform.position.x + m_speed.y) >= LevelInfo.Active.CharMinX)
				|| bExcept
			)
			{
				transform.Translate(new Vector3(m_speed.y, 0, -m_speed.x), Space.World);

				if (m_speed != Vector2.zero)
				{
					// Walk speed is the step as a fraction of a full MOVE_SPEED step this frame,
					// at least 0.5. Example: MOVE_SPEED 4 and deltaTime 0.02 give a full step of
					// 0.08, so a 0.04 step plays walk at 0.5.
					float animSpeed = m_speed.magnitude / (Time.deltaTime * m_Actor.GetActorAttr(Attribute.AttributeEnum.MOVE_SPEED));
					if (animSpeed < 0.5f) 
					{ 
						animSpeed = 0.5f; 
					}
					AnimationManager.SetSpeed(transform, Global.Animation_Walk, animSpeed);


					// Walk is restarted only when movement begins or the walk clip has stopped, so
					// it is not reset every frame.
					if (m_oldSpeed == Vector2.zero || (AnimationManager.IsPlaying(transform, Global.Animation_Walk) == false))
					{
						AnimationManager.PlayAnimation(transform, Global.Animation_Walk, false, WrapMode.Loop, animSpeed);

						m_Actor.ActorState = Actor.State.Move;
					}
				}
				else if (m_speed == Vector2.zero && m_oldSpeed != Vector2.zero)
				{
					AnimationManager.PlayAnimation(transform, Global.Animation_Idle, WrapMode.Loop);

					m_Actor.ActorState = Actor.State.Idle;
				}

				m_oldSpeed = m_speed;

				// Facing follows the movement direction only when no target is in attack radius.
				if (target == null  || m_Actor.IsInAttackRadius(target) == false)
				{
					//if target is exist, don't change the direction of the character.
					if (m_speed != Vector2.zero)
					{
						transform.rotation = Quaternion.LookRotation(new Vector3(m_speed.y, 0, -m_speed.x));
					}
				}
			}
		}

	}

	public override void UpdateAttack(Weapon weapon, GameObject target)
	{
		if (weapon == null) { return; }
		if (target == null) { return; }
		m_Actor.SetActorStop(true);
		float attackRate = m_Actor.MoveToward(target);

		// Attacking proceeds only once the value returned by MoveToward exceeds 0.95.
		if (attackRate > 0.95f)
		{
			switch (m_attackType)
			{
			// Single-hit types fire once per attack cooldown.
			case AttackType.OneShot:
			case AttackType.Melee:
			case AttackType.LayMine:
			case AttackType.MultiShot:
				//if player has a skill to attack and active the skill, this code would not be operate.
				if (m_Actor.IsAttackCoolDown())
				{
                    string animation, animationEnd;
                    if (!this.UseSkillAttackAnim(out animation, out animationEnd))
                    {
						// Warrior and Gunner build clip names as base name + weapon suffix +
						// variant suffix. Other types keep what UseSkillAttackAnim returned, and
						// the fallback below replaces it if it is empty or has no clip.
						if (m_Actor.m_characterType == Global.CharIndex.Warrior || m_Actor.m_characterType == Global.CharIndex.Gunner )
						{
							int attackAnimNum = GetAttackAnimationNum();
							int choseNum = GetRandomValueWithException(attackAnimNum, m_lastAttackAnimSet);
							m_lastAttackAnimSet = choseNum;
							
							string stageSelectString = (choseNum == 0 ? string.Empty : "_" + choseNum);

							string weaponTypeString = string.Empty;
							if (m_Actor.m_characterType == Global.CharIndex.Warrior) 
							{
								Sword swordType = (Sword)m_Actor.GetEquip(Actor.EquipEnum.Weapon);
								if (swordType) {
									// A Blade sword adds no suffix; other sword types add their
									// enum value as a number. Shotgun and MultiShotGun add "1".
									weaponTypeString = (swordType.m_type == Sword.Type.Blade ? string.Empty : "" + (int)swordType.m_type);
								}
							}
							else if (m_Actor.m_characterType == Global.CharIndex.Gunner) 
							{
								Gun gunType = (Gun)m_Actor.GetEquip(Actor.EquipEnum.Weapon);
								if (gunType is Shotgun || gunType is MultiShotGun) {
									weaponTypeString = "1";
								}
							}

							animation = Global.Animation_Attack + weaponTypeString + stageSelectString;
							animationEnd = Global.Animation_Attack_End + weaponTypeString + stageSelectString;
						}
                    }

                    Animation anim = AnimationManager.GetBaseAnim(transform);
                    // Any empty name, or one with no clip on the base animation, falls back to the
                    // plain attack or attack-end clip.
                    if (animation == null || animation == string.Empty || anim[animation] == null)
                    {
						animation = Global.Animation_Attack;
                    }
                    if (animationEnd == null || animationEnd == string.Empty || anim[animationEnd] == null)
                    {
						animationEnd = Global.Animation_Attack_End;
                    }

					m_currentAttackAnim = animation;
					m_currentAttackEndAnim = animationEnd;

					float attackSpeed = 1;
					GameObject fixPosTarget = null;
					float[] outBuffArray = new float[Global.CARE_PARAM_NUM];
					// An ATTACK_SPEED buff replaces the default speed of 1 rather than scaling it.
					if (m_Actor.BuffCare(Buff.BuffCareEnum.ATTACK_SPEED, ref fixPosTarget, ref outBuffArray))
					{
						attackSpeed = outBuffArray[0];
					}

					if (m_attackType == AttackType.Melee || m_attackType == AttackType.MultiShot)
					{
						if (m_Actor.m_characterType < Global.CharIndex.CharNum)
						{
							float attackTab = m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_TAB);
							if (attackTab != 0)
							{
								float intervalValue = anim[animation].length + anim[animationEnd].length;
								float animationAttackIntervalIndex = intervalValue / attackTab;
								// Because && binds tighter than ||, Melee is always scaled but
								// MultiShot only when the ratio exceeds 1, so it is only ever sped
								// up. Example: clips of 0.6 s and 0.4 s with ATTACK_TAB 0.5 give
								// 2, so the pair finishes in 0.5 s.
								if (m_attackType == AttackType.Melee || m_attackType == AttackType.MultiShot && animationAttackIntervalIndex > 1)
								{
									attackSpeed *= animationAttackIntervalIndex;
								}
							}
						}
					}

					// While moving, the attack clips play additively on layer 2 at full weight
					// over the walk; when standing, they blend on layer 0 and are followed by
					// idle.
					if (m_speed != Vector2.zero)
					{
						SetAttackAnimWeight(animation, animationEnd, AnimationBlendMode.Additive);
						AnimationManager.PlayAnimation(transform, string.Empty, animation, attackSpeed);
						AnimationManager.PlayAnimation(transform, string.Empty, animationEnd, true, attackSpeed);
					}
					else
					{
						SetAttackAnimWeight(animation, animationEnd, AnimationBlendMode.Blend);
						AnimationManager.PlayAnimation(transform, animation, attackSpeed);
						AnimationManager.PlayAnimation(transform, animationEnd, true, attackSpeed);
						AnimationManager.PlayAnimation(transform, Global.Animation_Idle, true, WrapMode.Loop);
					}                    

					weapon.SetTarget(target);
					weapon.SetDamage(m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_POW));
					weapon.PrepareObjectsAttacked(target);
					weapon.PlayEffect(animation, attackSpeed);
					// The weapon's attack time is the clip length divided by speed, e.g. a 0.6 s
					// clip at speed 2 gives 0.3 s.
					weapon.SetAttackTime(AnimationManager.GetLength(transform, animation) / attackSpeed);

					if (weapon is Gun)
					{
						Gun gun = (Gun)weapon;
						if (gun.m_hasFakeGun) {
							gun.AttackByEnergyOrb();
						}
					}

					PostAttack();
					m_Actor.PlaySound(weapon.m_attackAudio, 0.7f);

					m_Actor.ActorState = Actor.State.Attack;
				}
				break;

			case AttackType.Continous_Buff:
			case AttackType.Continous_Attack:

				float rayAttackSpeed = 1;
				GameObject speedBuffTarget = null;
				float[] speedBuffParams = new float[Global.CARE_PARAM_NUM];
				if (m_Actor.BuffCare(Buff.BuffCareEnum.ATTACK_SPEED, ref speedBuffTarget, ref speedBuffParams))
				{
					rayAttackSpeed = speedBuffParams[0];
				}

				// The prepare and looping attack clips start only when coming from idle or
				// returning from a skill, so a running loop is not restarted.
				if (m_Actor.ActorState == Actor.State.Idle || m_needToReturnFromSkill == true) {
					m_needToReturnFromSkill = false;
					AnimationManager.PlayAnimation(transform, Global.Animation_Attack_Prepare, rayAttackSpeed);
					AnimationManager.PlayAnimation(transform, Global.Animation_Attack, true, WrapMode.Loop, rayAttackSpeed);
					weapon.SetTarget(target);
					m_Actor.PlaySound(weapon.m_attackAudio, 0.7f);
				}

				m_Actor.ActorState = Actor.State.Attack;

				// While the loop plays, the weapon's target and damage are refreshed once per
				// cooldown.
				if (m_Actor.IsAttackCoolDown())
				{
					weapon.SetTarget(target);
					weapon.SetDamage(m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_POW));
					PostAttack();
				}

				break;
			}
		}
	}

	/// <summary>
	/// Sets the same blend mode, layer and weight on both clips in both the base and the torso
	/// Animation; each must contain both clips.
	/// </summary>
	private void SetAttackAnimWeight(string attack, string attackEnd, AnimationBlendMode abm)
	{
		Animation baseAnimation = AnimationManager.GetBaseAnim(transform);
		baseAnimation[attack].blendMode = abm;
		baseAnimation[attackEnd].blendMode = abm;

		Animation torsoAnimation = AnimationManager.GetTorsoAnim(transform);
		torsoAnimation[attack].blendMode = abm;
		torsoAnimation[attackEnd].blendMode = abm;

		if (abm == AnimationBlendMode.Additive)
		{
			baseAnimation[attack].layer = 2;
			baseAnimation[attack].weight = 1.0f;
			baseAnimation[attackEnd].layer = 2;
			baseAnimation[attackEnd].weight = 1.0f;

			torsoAnimation[attack].layer = 2;
			torsoAnimation[attack].weight = 1.0f;
			torsoAnimation[attackEnd].layer = 2;
			torsoAnimation[attackEnd].weight = 1.0f;
		}
		else
		{
			baseAnimation[attack].layer = 0;
			baseAnimation[attack].weight = 0;
			baseAnimation[attackEnd].layer = 0;
			baseAnimation[attackEnd].weight = 0;

			torsoAnimation[attack].layer = 0;
			torsoAnimation[attack].weight = 0;
			torsoAnimation[attackEnd].layer = 0;
			torsoAnimation[attackEnd].weight = 0;
		}
	}

    /// <summary>
    /// Counts consecutive attack clip variants: the base name, then base name with _1, _2 and so on
    /// until one is missing. Example: the base, _1 and _2 present gives 3.
    /// </summary>
    private int GetAttackAnimationNum()
    {
        int i = 0;
        Animation baseAnimation = AnimationManager.GetBaseAnim(transform);
        string animName = (i == 0 ? string.Empty : "_" + i);
        while (baseAnimation[Global.Animation_Attack + animName] != null)
        {
            ++i;
            animName = "_" + i;
        }
        return i;
    }
    /// <summary>
    /// For more than two options, fills an array with every index except exception and picks from
    /// its first n-1 slots. Example: n 4 and exception 1 give 0, 2 or 3. For two or fewer it picks
    /// any index below n, repeats allowed, and returns 0 when n is 0.
    /// </summary>
    private int GetRandomValueWithException(int n, int exception)
    {
        int result = 0;
        if (n > 2)
        {
            int[] array = new int[n];
            int count = 0;
            for (int i = 0; i < n; ++i)
            {
                if (i == exception)
                    continue;
                array[count++] = i;
            }
            result = array[UnityEngine.Random.Range(0, n - 1)];
        }
        else
        {
            result = UnityEngine.Random.Range(0, n);
        }
        return result;
    }
	/// <summary>
	/// Selection, foot-point state and skill UI are cleared before base.Die; the character leaves
	/// the level's list afterwards.
	/// </summary>
	public override void Die()
	{
		UserControlPlay.ClearSelectPlayer(gameObject);
		m_Actor.ClearSelectPointList();
		m_Actor.SetFootPointFollowState(Actor.FootPointFollowState.CHARACTER, Vector3.zero);
		
		if (UIGameManager.Active) {
			UIGameManager.Active.DisableAllSkillAndItem();
		}
		base.Die();

		if (LevelInfo.Active)
		{
			LevelInfo.Active.m_currentCharObjects.Remove(gameObject);
		}
	}
	
	void LateUpdate()
	{
		UpdateFocusCharacter();
	}

	void UpdateFocusCharacter()
	{
	}

	public override float GetBasicMaxExp(int level)
	{
		return 0;
	}

	/// <summary>
	/// Max HP comes from the data table row for this character type and level, or 0 when there is
	/// no row.
	/// </summary>
	public override float GetBasicMaxHp(int level)
	{
		CharacterData cd = DataTables.GetCharacterData(m_Actor.m_characterType, level);
		if (cd != null) {
			return cd.m_hp;
		}
		return 0;
	}
}
