/*
 * Keeps one lazily built list of win-count achievements and unlocks them through MPServices based
 * on the stored win total. The first read of Instance creates the object and runs Initialize,
 * which fills the list in ascending order of required wins. CheckForAnyAchievementsCompleted walks
 * that list and stops at the first threshold not yet reached, while ShowAchievements only forwards
 * to MPServices.
 */
using UnityEngine;
using System.Collections;
using PreviewLabs;

public class AchievementsController
{
	private static AchievementsController instance;
	
	private AchievementsController () {}
	
	public static AchievementsController Instance
	{
		get{
			if(instance == null)
			{
				instance = new AchievementsController();
				// Initialize runs only on this first access, so the list is filled once.
				instance.Initialize();
			}
			return instance;
		}
	}
	
	ArrayList m_achievements = new ArrayList();
	
	/// <summary>
	/// Entries must stay sorted by m_winsRequired in ascending order, because the check loop stops
	/// at the first threshold that is not met.
	/// </summary>
	private void Initialize()
	{
		Achievement achievement = new Achievement();
		achievement.m_winsRequired = 1;
		achievement.m_achievementId = "YOUR_ACHIEVEMENT_ID_1";
		m_achievements.Add(achievement);
		
		achievement = new Achievement();
		achievement.m_winsRequired = 5;
		achievement.m_achievementId = "YOUR_ACHIEVEMENT_ID_2";
		m_achievements.Add(achievement);
		
		achievement = new Achievement();
		achievement.m_winsRequired = 25;
		achievement.m_achievementId = "YOUR_ACHIEVEMENT_ID_3";
		m_achievements.Add(achievement);	
		
		achievement = new Achievement();
		achievement.m_winsRequired = 50;
		achievement.m_achievementId = "YOUR_ACHIEVEMENT_ID_4";
		m_achievements.Add(achievement);	
		
		achievement = new Achievement();
		achievement.m_winsRequired = 100;
		achievement.m_achievementId = "YOUR_ACHIEVEMENT_ID_5";
		m_achievements.Add(achievement);
		
		achievement = new Achievement();
		achievement.m_winsRequired = 150;
		achievement.m_achievementId = "YOUR_ACHIEVEMENT_ID_6";
		m_achievements.Add(achievement);	
		
		achievement = new Achievement();
		achievement.m_winsRequired = 200;
		achievement.m_achievementId = "YOUR_ACHIEVEMENT_ID_7";
		m_achievements.Add(achievement);
		
		achievement = new Achievement();
		achievement.m_winsRequired = 300;
		achievement.m_achievementId = "YOUR_ACHIEVEMENT_ID_8";
		m_achievements.Add(achievement);
		
		achievement = new Achievement();
		achievement.m_winsRequired = 500;
		achievement.m_achievementId = "YOUR_ACHIEVEMENT_ID_9";
		m_achievements.Add(achievement);	
	}
	
	public void CheckForAnyAchievementsCompleted()
	{
		int totalWins = PreviewLabs.PlayerPrefs.GetInt ("Wins", 0);
		for(int i=0;i<m_achievements.Count;++i)
		{
			Achievement achievement = (Achievement)m_achievements[i];
			if(totalWins >= achievement.m_winsRequired)
			{
				MPServices.Instance.UnlockAchievement(achievement.m_achievementId);
			}
			else
			{
				// With 30 stored wins, the entries for 1, 5 and 25 are unlocked and the loop ends
				// at 50; achievements already met are sent again on every call.
				break;
			}
		}
	}
	
	public void ShowAchievements()
	{
		MPServices.Instance.ShowAchievements();
	}
}
