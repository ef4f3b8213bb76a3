// Stand-in for the MPServices plug-in (Google Play Games real-time rooms and achievements), with no network: it prints
// what it is asked, keeps the messages sent and the achievements unlocked for the host and tests to read, and hands the
// phone's room, message and invitation events (CallDelegate) to the object that SetDelegateClass named.
using System.Collections.Generic;
using UnityEngine;

public class MPServices
{
	static MPServices s_instance;

	public static MPServices Instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new MPServices();
			return s_instance;
		}
	}

	public string m_delegateName = "";
	public List<string> m_sentMessages = new List<string>();
	public List<string> m_unlockedAchievements = new List<string>();

	public void SetDelegateClass(string objectName)
	{
		m_delegateName = objectName;
	}

	public void PassMessageData(string roomId, string message)
	{
		Debug.Log("MPServices: send to room " + roomId + ": " + message);
		m_sentMessages.Add(message);
	}

	public void LeaveRoom(string roomId)
	{
		Debug.Log("MPServices: leave room " + roomId);
	}

	public void AcceptWithNewInvite()
	{
		Debug.Log("MPServices: accept the invitation");
	}

	public void UnlockAchievement(string achievementId)
	{
		Debug.Log("MPServices: unlock achievement " + achievementId);
		m_unlockedAchievements.Add(achievementId);
	}

	public void ShowAchievements()
	{
		Debug.Log("MPServices: show achievements");
	}

	// The plug-in calls the method on its delegate object, as the phone does when an event arrives.
	public void CallDelegate(string methodName, string value)
	{
		GameObject target = GameObject.Find(m_delegateName);
		if (target != null)
			target.SendMessage(methodName, value);
	}
}
