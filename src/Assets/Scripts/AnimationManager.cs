/*
 * Wraps Unity Animation playback for characters whose model can have separate body and torso
 * meshes. GetBaseAnim and GetTorsoAnim find the Animation component under a named child and cache
 * it by transform instance ID in LevelInfo's pools, and every other method goes through them. The
 * PlayAnimation overloads fill in defaults and all lead to the seven-argument version. That
 * version needs an Actor, swaps in Giant_Spin's own walk and idle clips, and drives the torso only
 * for character types from Warrior to Giant_Spin.
 */
using UnityEngine;

public class AnimationManager
{
	/// <summary>
	/// Gets the base animation. 
	/// once found, the animation is cached in the pool
	/// </summary>
	/// <param name='transform'>
	/// Transform.
	/// </param>
	public static Animation GetBaseAnim(Transform transform)
	{
		// With no pool yet, nothing is searched or cached and the caller gets null.
		if(LevelInfo.BaseAnimationPool == null)
		{
			return null;
		}
		Animation animationBody = null;
		int transformID =  transform.GetInstanceID();
		if( LevelInfo.BaseAnimationPool.ContainsKey(transformID) )
		{
			animationBody = LevelInfo.BaseAnimationPool[transformID];
		}
		// Unity's == treats a destroyed component as null, so a stale cached entry is searched for
		// again and overwritten rather than returned.
		if(animationBody == null)
		{
			Transform bodyTransform = transform.FindChild(Global.MESH_CHILD_NAME);
		
			// If the mesh child is missing, null is returned and nothing is cached, so the next
			// call searches again.
			if( bodyTransform )
			{
				animationBody = bodyTransform.GetComponentInChildren<Animation>();
				if( LevelInfo.BaseAnimationPool.ContainsKey(transformID) )
				{
					LevelInfo.BaseAnimationPool[transformID] = animationBody;
				}
				else
				{
					LevelInfo.BaseAnimationPool.Add(transformID, animationBody);
				}
			}
		}
		return animationBody;
	}
	
	/// <summary>
	/// Gets the torso animation.
	/// once found, the animation is cached in the pool
	/// </summary>
	/// <param name='transform'>
	/// Transform.
	/// </param>
	public static Animation GetTorsoAnim(Transform transform)
	{
		// Same lookup and caching as GetBaseAnim, but against the torso child and the torso pool.
		if(LevelInfo.TorsoAnimationPool == null)
		{
			return null;
		}
		Animation animationTorso = null;
		int transformID =  transform.GetInstanceID();
		if( LevelInfo.TorsoAnimationPool.ContainsKey(transformID) )
		{
			animationTorso = LevelInfo.TorsoAnimationPool[transformID];
		}
		if(animationTorso == null)
		{
			Transform torsoTransform = transform.FindChild(Global.MESH_CHILD_TORSO_NAME);
			if( torsoTransform )
			{
				animationTorso = torsoTransform.GetComponentInChildren<Animation>();
				if( LevelInfo.TorsoAnimationPool.ContainsKey(transformID) )
				{
					LevelInfo.TorsoAnimationPool[transformID] = animationTorso;
				}
				else
				{
					LevelInfo.TorsoAnimationPool.Add(transformID, animationTorso);
				}
			}
		}
		return animationTorso;
	}
	
	public static void SetSpeed(Transform transform, string clip, float speed)
	{
		// Each layer is changed only if it has a clip of that name, so on a body-only model only
		// the body is updated.
		Animation bodyAnim = GetBaseAnim(transform);
		
		if( bodyAnim && bodyAnim[clip] )
		{
			bodyAnim[clip].speed = speed;
		}
		
		bodyAnim = GetTorsoAnim(transform);
		
		if( bodyAnim && bodyAnim[clip] )
		{
			bodyAnim[clip].speed = speed;
		}
	}
	
	public static float GetRealLength(Transform transform, string clip)
	{
		Animation bodyAnim = GetBaseAnim(transform);
		
		if( bodyAnim && bodyAnim[clip] )
		{
			// Gives playback time in seconds: a 2 second clip at speed 0.5 takes 4 seconds. A
			// speed of 0 gives infinity under float division.
			return bodyAnim[clip].length / bodyAnim[clip].speed;
		}
		
		return 0;
	}
	
	public static float GetLength(Transform transform, string clip)
	{
		Animation bodyAnim = GetBaseAnim(transform);
		
		if( bodyAnim && bodyAnim[clip] )
		{
			// The raw clip length, ignoring any speed set by SetSpeed or PlayAnimation.
			return bodyAnim[clip].length;
		}
		
		return 0;
	}
	
	public static bool IsPlaying(Transform transform, string clip)
	{
		Animation bodyAnim = GetBaseAnim(transform);
		
		if(bodyAnim && bodyAnim[clip])
		{
			// Any transform with a GiantSpin component answers for the walk clip itself, because
			// PlayAnimation plays another clip name in place of Global.Animation_Walk for
			// Giant_Spin characters.
			if(clip == Global.Animation_Walk)
			{
				GiantSpin gs = transform.GetComponent<GiantSpin>();
				if(gs)
				{
					return gs.IsPlayingWalkAnim();
				}
			}
			
			return bodyAnim.IsPlaying(clip);
		}
		
		return false;
	}
	
	public static void StopAnimation(Transform transform)
	{
		Animation bodyAnim = GetBaseAnim(transform);
		
		if( bodyAnim )
		{
			// Stop halts every clip on the layer, not just one.
			bodyAnim.Stop();
		}
		
		bodyAnim = GetTorsoAnim(transform);
		
		if( bodyAnim )
		{
			bodyAnim.Stop();
		}
	}
	
	public static void PlayAnimation(Transform transform, string clip)
	{
		// The shorter overloads only supply defaults, which are not queued and WrapMode.Default.
		PlayAnimation(transform,clip,false,WrapMode.Default);
	}
	
	public static void PlayAnimation(Transform transform, string clip, string clipTorso)
	{
		PlayAnimation(transform,clip,clipTorso,false,WrapMode.Default);
	}
	
	public static void PlayAnimation(Transform transform, string clip, bool isQueued)
	{
		PlayAnimation(transform,clip,isQueued,WrapMode.Default);
	}
	
	public static void PlayAnimation(Transform transform, string clip, string clipTorso, bool isQueued)
	{
		PlayAnimation(transform,clip,clipTorso,isQueued,WrapMode.Default);
	}
	
	public static void PlayAnimation(Transform transform, string clip, WrapMode wm)
	{
		PlayAnimation(transform,clip,false,wm);
	}
	
	public static void PlayAnimation(Transform transform, string clip, string clipTorso, WrapMode wm)
	{
		PlayAnimation(transform,clip,clipTorso,false,wm);
	}
	
	public static void PlayAnimation(Transform transform, string clip, float speed)
	{
		PlayAnimation(transform,clip,false,WrapMode.Default,speed);
	}
	
	public static void PlayAnimation(Transform transform, string clip, string clipTorso, float speed)
	{
		PlayAnimation(transform,clip,clipTorso,false,WrapMode.Default,speed);
	}
	
	public static void PlayAnimation(Transform transform, string clip, bool isQueued, float speed)
	{
		PlayAnimation(transform,clip,isQueued,WrapMode.Default,speed);
	}
	
	public static void PlayAnimation(Transform transform, string clip, string clipTorso, bool isQueued, float speed)
	{
		PlayAnimation(transform,clip,clipTorso,isQueued,WrapMode.Default,speed);
	}
	
	public static void PlayAnimation(Transform transform, string clip, bool isQueued, WrapMode wm) 
	{
		Animation bodyAnim = GetBaseAnim(transform);
		// Reuses the clip's current speed from the body layer. If the body has no such clip,
		// nothing plays, not even the torso.
		if( bodyAnim && bodyAnim[clip])
			PlayAnimation(transform, clip, isQueued, wm, bodyAnim[clip].speed);
    }

    public static void PlayAnimation(Transform transform, string clip, string clipTorso, bool isQueued, WrapMode wm) 
    {
        Animation bodyAnim = GetBaseAnim(transform);
        if( bodyAnim && bodyAnim[clip])
            PlayAnimation(transform, clip, clipTorso, isQueued, wm, bodyAnim[clip].speed);
    }

    public static void PlayAnimation(Transform transform, string clip, bool isQueued, WrapMode wm, float speed) 
	{
		// The same clip name is used for the torso.
		PlayAnimation(transform,clip,clip,isQueued,wm,speed);
    }
	
	public static void PlayAnimation(Transform transform, string clip, string clipTorso, bool isQueued, WrapMode wm, float speed) 
	{
		// The torso gets the same wrap mode as the body.
		PlayAnimation(transform,clip,clipTorso,isQueued,wm,wm,speed);
    }

    public static void PlayAnimation(Transform transform, string clip, string clipTorso, bool isQueued, WrapMode wm, WrapMode wmTorso, float speed) 
    {
        Actor actor = transform.GetComponent<Actor>();
		
		// Objects without an Actor are left untouched.
		if(actor == null)
		{
			return;
		}
		
		// Only the body clip is remapped; clipTorso keeps the name passed in. So the single-clip
		// overloads send Global.Animation_Walk to the torso unchanged.
		if(actor.m_characterType == Global.CharIndex.Giant_Spin)
		{
			if(clip == Global.Animation_Walk)
			{
				GiantSpin gs = transform.GetComponent<GiantSpin>();
				if(gs)
				{
					clip = gs.Animation_Walk;
				}
			}
			
			if(clip == Global.Animation_Idle)
			{
				GiantSpin gs = transform.GetComponent<GiantSpin>();
				if(gs)
				{
					clip = gs.Animation_Idle;
				}
			}
		}
		
		Global.CharIndex type = Global.CharIndex.NONE;
		if(actor)
		{
		    type = actor.m_characterType;
		}
		
		Animation bodyAnim;
		
	    // A null or empty body clip skips the body, so a caller can drive the torso alone.
	    if ( clip!=null && clip != string.Empty )
	    {
            bodyAnim = GetBaseAnim(transform);
            if ( bodyAnim && bodyAnim[clip])
	        {
	            bodyAnim[clip].wrapMode = wm;
	            bodyAnim[clip].speed = speed;
	            // PlayQueued starts the clip after the clips now playing, instead of cutting them
	            // off as Play does.
	            if ( !isQueued )
	            {
	                bodyAnim.Play(clip);
	            }
	            else
	            {							
	                bodyAnim.PlayQueued(clip);
	            }
	        }
		}
		
		// Relies on the order of Global.CharIndex: only types from Warrior through Giant_Spin get
		// a torso clip, and both layers use the same speed.
		if( type >= Global.CharIndex.Warrior && type <= Global.CharIndex.Giant_Spin)
		{
			if( clipTorso!=null && clipTorso != string.Empty )
			{
                bodyAnim = GetTorsoAnim(transform);
				if(bodyAnim && bodyAnim[clipTorso])
				{
					bodyAnim[clipTorso].wrapMode = wmTorso;
					bodyAnim[clipTorso].speed = speed;
					if ( !isQueued )
					{
						bodyAnim.Play(clipTorso);
					}
					else
					{
						bodyAnim.PlayQueued(clipTorso);
					}
				}
			}
		}
    }
}
