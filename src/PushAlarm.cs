/*
 * Schedules local notifications through Alarm under three ids: a special-gift notice 12 hours
 * after install, a next-day reward reminder during the first seven days, and nine daily reminders.
 * The public methods are thin entry points. The reward and daily ones unregister their own id
 * before registering again.
 */
using UnityEngine;
using PriveLio;

public class PushAlarm : MonoBehaviour
{
	public static void Register()
	{
		RegisterReward();
		RegisterDaily();

	}	
	public static void RewardRegister()
	{
		RegisterReward();
	}
	
	public static void DailyRegister()
	{
		RegisterDaily();
	}
	public static void SpecialGiftRegister()
	{
		RegisterSpecialGift();
	}
	public static void UnregisterAll()
	{
		AllUnregister();
	}

	static void RegisterSpecialGift()
	{
		// Round-tripping through text drops fractions of a second from the install time.
		string installStr = PriveLio.Profile.InstallTime.ToString("yyyy/MM/dd HH:mm:ss");
		System.DateTime installTime = System.DateTime.Parse(installStr);
		System.DateTime alarmTime = installTime.AddHours(12);
		
		string title = "Two Tiles";
		string content = "[SPECIAL GIFT] You can get a new tile theme! Come back now!";
		
		Alarm.Register("GiftNoti", title, content, alarmTime, false);
	}
	
	// 7 Day Event Noti
	static void RegisterReward()
	{
		UnregisterReward();
		
		// 설치일, 시작일 [2014/01/01]형식
		string installDate 	= PriveLio.Profile.InstallTime.ToString("yyyy/MM/dd");
		// Both dates are cut to the day, so result.Days counts calendar days: installed yesterday
		// gives 1.
		string nowDate 		= System.DateTime.Now.ToString("yyyy/MM/dd");
		
		// 게임 설치일 ~ 오늘까지 몇일인가
		System.TimeSpan result = System.DateTime.Parse(nowDate) - System.DateTime.Parse(installDate);
		
		
		// 7일 지난 후는 Push를 보내지 않는다.
		if(result.Days > 6)	// 7일 지나면 사라진다.
		{
			// Days 0 to 6 are the event; from day 7 on the earlier unregister leaves no reward
			// alarm.
			return;
		}
		
		
		//[알림 초기화]
		string content 		= string.Empty;
		string title 		= "[7 DAY EVENT]";
		//알림 날짜 리턴
		System.DateTime date = System.DateTime.Now;
		// Fires 24 hours from now, not at a fixed hour.
		System.DateTime alarmTime = date.AddDays(1f); // Next day
		
		// Day 1 gets the theme text, days 0 and 2 to 5 a countdown of 7 minus days (day 3 gives 4
		// left), day 6 the last-day text.
		if(result.Days <= 5)
		{
			if(result.Days == 1)
			{
				content = "You can get a new tile theme! Come back now & get a new theme!";
			}
			else
			{
				int remainDay = result.Days;
				content = string.Format("Get daily reward and match Two Tiles! Only {0} days left!", 7 - remainDay);
			}
		}
		else
		{
			content = "Get daily reward and match Two Tiles! It ends today!";
		}
		
		Alarm.Register("7RewardNoti", title, content, alarmTime, false);
		
		
	}
	
	// 매일 6시에 daily reward Noti
	static void RegisterDaily()
	{
		UnregisterDaily();
		
		//알림 시간 초기화
		int randomTime = Random.Range(0, 60);
		
		//[알림 초기화]
		string title = "Two Tiles";
		string content = string.Empty;
		//알림 날짜 리턴
		System.DateTime date = System.DateTime.Today;
		
		// One line is picked per call and shared by all nine alarms.
		string[] str = {"Play Two Tiles! Now!", "Are you boring? Play Two Tiles!"
			, "Outdo yourself with Two Tiles!", "Play Two Tiles, the addictive puzzle!"};
		content = str[(UnityEngine.Random.Range(0, 4))];
		
		//[알림 설정] 날마다 반복 9일 동안 한다.
		for (int i = 1; i < 10; i++)
		{
			// Fires at 18:00 plus the same random 0 to 59 minutes on each of the next nine days,
			// since Random.Range with ints excludes 60.
			System.DateTime alarmTime = date.AddDays(i).AddHours(18).AddMinutes(randomTime);
			Alarm.Register("DailyNoti", title, content, alarmTime, false);
		}
	}
	
	//알림 삭제
	private static void UnregisterReward()
	{
		Alarm.Unregister("7RewardNoti");
	}
	private static void UnregisterDaily()
	{
		Alarm.Unregister("DailyNoti");
	}
	
	static void AllUnregister()
	{
		Alarm.AllUnregister();
	}
}
