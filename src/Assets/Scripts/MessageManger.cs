/*
 * Queues messages and draws only the oldest, centred near the top of the screen; AddNewInfo makes
 * the lasting host object on first use, and Update drops each message once its time is up.
 */
using UnityEngine;
using System.Collections.Generic;

// The toast (an achievement unlocked): each message shows for SHOW_TIME seconds, one after another.
public class MessageManger : MonoBehaviour
{
	public const float SHOW_TIME = 3f;
	private static MessageManger m_active;
	private List<string> m_infos = new List<string>();
	private float m_timer;

	public static void AddNewInfo(string info)
	{
		// Made again if the host was destroyed; DontDestroyOnLoad keeps the queue across scene
		// loads.
		if (!m_active)
		{
			GameObject go = new GameObject("MessageManger");
			DontDestroyOnLoad(go);
			m_active = go.AddComponent<MessageManger>();
		}
		m_active.m_infos.Add(info);
	}

	void Update()
	{
		if (m_infos.Count > 0)
		{
			m_timer += Time.deltaTime;
			if (m_timer >= SHOW_TIME)
			{
				m_infos.RemoveAt(0);
				// The timer restarts, so the next message gets its full SHOW_TIME.
				m_timer = 0;
			}
		}
	}

	void OnGUI()
	{
		if (m_infos.Count > 0)
			GUI.Label(new Rect(Screen.width / 2 - 200, 20, 400, 40), m_infos[0]);
	}
}
