/*
 * Maps one index onto touch input on iOS and Android and onto mouse buttons on other platforms, so
 * callers can ask about pressed, held and released state and pointer position without checking the
 * platform themselves. On mobile the index picks the touch slot, and any index at or beyond
 * Input.touchCount reads as not active.
 */
using UnityEngine;
public class GameInput
{
	public enum GameInputID { SkillNormalAttack, SkillSpecialAttack }

	public static bool OnPressed(GameInputID id)
	{
		return OnPressed((int)id);
	}

	/// <summary>
	/// Held means the touch moved or stayed still this frame. The frames where a touch begins or
	/// ends are reported by OnPressed and OnReleased instead.
	/// </summary>
	public static bool OnHeld(int idx)
	{
		switch(Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
			if( idx < Input.touchCount )
				return (Input.GetTouch(idx).phase == TouchPhase.Moved || Input.GetTouch(idx).phase == TouchPhase.Stationary);
			break;
		default:
			return Input.GetMouseButton(idx);
		}

		return false;
	}

	public static bool OnPressed(int idx)
	{
		switch(Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
			if( idx < Input.touchCount )
				return (Input.GetTouch(idx).phase == TouchPhase.Began);
			break;
		default:
			return Input.GetMouseButtonDown(idx);
		}
		
		return false;
	}

	public static bool OnReleased(int idx)
	{
		switch(Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
			if( idx < Input.touchCount )
				return (Input.GetTouch(idx).phase == TouchPhase.Ended);
			break;
		default:
			return Input.GetMouseButtonUp(idx);
		}
		
		return false;
	}

	public static Vector2 GetMousePoint(int idx)
	{
		switch(Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
			// When there is no touch at this index, Actor.INVALID_POS is returned instead of a
			// screen position.
			if( idx < Input.touchCount )
				return Input.GetTouch(idx).position;
			else
				return Actor.INVALID_POS;
		default:
			return Input.mousePosition;
		}
	}

	public static Vector2 GetTouchDeltaPosition(int idx)
	{
		switch(Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
			if( idx < Input.touchCount )
				return Input.GetTouch(idx).deltaPosition;
			else
				return Actor.INVALID_POS;
		default:
			// The mouse path reports no delta, so on desktop this always gives zero movement.
			return Vector2.zero;
		}
	}

	public static float GetTouchDeltaTime(int idx)
	{
		switch(Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
			if( idx < Input.touchCount )
				return Input.GetTouch(idx).deltaTime;
			else
				return 0f;
		default:
			return 0f;
		}
	}
}
