/*
 * Turns elapsed time into days, weeks and months and announces each change through the observer
 * engine on a single channel, told apart by message key. Only Advance moves the counters after
 * construction; AdvanceByDay feeds it exactly one day's time. The reader constructor must read
 * fields in the order Save writes them.
 */
using UnityEngine;
using System.IO;

//gives us a nice in-game day/week/month system
public class InGameTimer
{
	public const string TIMER_DAY_CHANNEL = "IN_GAME_DAY_TIMER";
	public const string TIMER_DAY_MESSAGE_KEY = "IN_GAME_TIMER_NEW_DAY";
	public const string TIMER_WEEK_MESSAGE_KEY = "IN_GAME_TIMER_NEW_WEEK";
	public const string TIMER_MONTH_MESSAGE_KEY = "IN_GAME_TIMER_NEW_MONTH"; 
	public const int TIMER_NEW_DAY_VALUE = 0;
	public const int TIMER_NEW_WEEK_VALUE = 0;
	public const int TIMER_NEW_MONTH_VALUE = 0;

	public const int DAYS_IN_A_WEEK = 5;
	private const int WEEKS_IN_MONTH = 4;
	public const float SECONDS_IN_A_DAY = 10.0f;

    private int daysInAWeek;
    private float timeInADay;

    private float currentDayTime;

    public int day { get; private set; }
    public int week { get; private set; }
    private int month;


    public InGameTimer(int _daysInAWeek, float _timeInADay)
    {
        daysInAWeek = _daysInAWeek;
        timeInADay = _timeInADay;

        week = 0;
        currentDayTime = 0.0f;
        day = 0;
        week = 0;
		month = 0;
	}

	public InGameTimer(BinaryReader reader, int loadedSaveVer)
	{
		daysInAWeek = reader.ReadInt32();
		timeInADay = reader.ReadSingle();

		week = reader.ReadInt32();
		currentDayTime = reader.ReadSingle();
		day = reader.ReadInt32();
		month = reader.ReadInt32();
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(daysInAWeek);
		writer.Write(timeInADay);

		writer.Write(week);
		writer.Write(currentDayTime);
		writer.Write(day);
		writer.Write(month);
	}

    //Act on the timer, updating values accordingly
    public void Advance(float time)
    {
        currentDayTime += time;

        // Handles several days per call and keeps the remainder: day length 10, stored 8,
        // Advance(25) gives 33, so three days pass and 3 remains.
        while (currentDayTime >= timeInADay)
        {
            currentDayTime -= timeInADay;

            day++;

            // Day wraps at daysInAWeek, and the week message goes out before the day message,
            // which then carries day 0.
            if (day >= daysInAWeek)
            {
                day = 0;
                week++;
				SendWeekAdvanceMessage();
            }

            SendDayAdvanceMessage();

			// Weeks wrap at 4, the month message follows the day message, and month itself never
			// wraps.
			if (week >= WEEKS_IN_MONTH)
			{
				week = 0;
				month++;
				SendMonthAdvanceMessage();
			}
		}
    }

    //Day advancement implies the send of a notification
    public void SendDayAdvanceMessage()
    {
        ObserverEngine.ObserverMessage newMessage = new ObserverEngine.ObserverMessage(TIMER_DAY_MESSAGE_KEY);
        newMessage.data[0] = day;

        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(TIMER_DAY_CHANNEL, newMessage);
    }

    //Week advancement, notification update
    public void SendWeekAdvanceMessage()
    {
        ObserverEngine.ObserverMessage newMessage = new ObserverEngine.ObserverMessage(TIMER_WEEK_MESSAGE_KEY);
        newMessage.data[0] = week;

        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(TIMER_DAY_CHANNEL, newMessage);
    }

	public void SendMonthAdvanceMessage()
	{
		ObserverEngine.ObserverMessage newMessage = new ObserverEngine.ObserverMessage(TIMER_MONTH_MESSAGE_KEY);
		newMessage.data[0] = month;
		SingletonTemplate<ObserverEngine>.instance.SendGameMessage(TIMER_DAY_CHANNEL, newMessage);
	}

    //get as many percentage of the week as did pass in this session
    public float WeekPercentageComplete()
    {
        // Elapsed share of the week: day 2 with 5 of 10 seconds passed in a 5-day week gives (20 +
        // 5) / 50 = 0.5.
        return ((day * timeInADay) + currentDayTime) / (daysInAWeek * timeInADay);
    }

	public static string GetDayName(int day)
	{
		return TranslationHandler.Translate("day_" + day);
	}

	public static string GetDayTextIcon(int day)
	{
		// Icon names count from 1, so day 0 maps to game_day1.
		return "<sprite name=\"game_day" + (day+1) + "\">";
	}

	public void AdvanceByDay()
	{
		Advance(timeInADay);
	}
}
