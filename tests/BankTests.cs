/*
 * Checks the bank tile through its menu and the day timer: invested gold grows each day by a fifth
 * of the weekly rate's excess over 1, the rate is drawn again when five days wrap the day counter
 * to 0, a negative investment earns nothing until repaid, and the banking skill lifts the rate
 * range.
 */
using System;
using Xunit;
using static IslandMapStruct;

public class BankTests : IslandTest
{
	private BankTileStruct bank;

	/// <summary>The player taps the bank and presses the option, which closes its menu.</summary>
	private void Bank(string key, int amount)
	{
		Tap(bank);
		Choose(string.Format(T(key), amount));
	}

	[Fact]
	public void Invested_gold_earns_a_fifth_of_the_rate_each_day_the_rate_is_rerolled_each_week_and_all_can_be_withdrawn()
	{
		bank = (BankTileStruct)Dock(IslandType.Bank, false).tiles[0];
		// Sets the purse to exactly 1000, so ten percent is 100 and fifty percent of the 900 left
		// is 450, leaving 450 gold and 550 invested.
		Session.resources.ChangeMoneyBy(1000 - Gold);
		Open();
		Bank("invest_ten_percent", 100);
		Bank("invest_fifty_percent", 450);
		Assert.Equal(450, Gold);
		Assert.Equal(550, bank.investment);

		float rate = bank.interestRate;
		Assert.InRange(rate, 1.01f, 1.05f);
		PassDays(1);
		// With a rate of 1.03, one day multiplies by 1.006, so 550 becomes 553.3.
		Assert.Equal(550 * (1 + (rate - 1) / 5), bank.investment, 3);
		PassDays(4);
		Assert.Equal(0, Session.timer.day);
		Assert.Equal(550 * Math.Pow(1 + (rate - 1) / 5, 5), bank.investment, 2);
		Assert.NotEqual(rate, bank.interestRate);
		Assert.InRange(bank.interestRate, 1.01f, 1.05f);

		Open();
		int gold = Gold;
		double invested = bank.investment;
		// The offer is the floor of the investment, so less than one gold stays behind.
		Bank("withdraw_all", (int)Math.Floor(invested));
		Assert.Equal(gold + (int)Math.Floor(invested), Gold);
		Assert.InRange(bank.investment, 0, 1);
	}

	[Fact]
	public void A_negative_investment_is_a_debt_without_interest_repaid_in_part_or_in_full()
	{
		bank = (BankTileStruct)Dock(IslandType.Bank, false).tiles[0];
		bank.investment = -300;
		PassDays(1);
		Assert.Equal(-300, bank.investment);

		Session.resources.ChangeMoneyBy(200 - Gold);
		Open();
		Tap(bank);
		Assert.Null(Option(string.Format(T("invest_ten_percent"), 20)));
		Assert.Null(Option(string.Format(T("repay_part"), 300)));
		Choose(string.Format(T("repay_part"), 40));
		Assert.Equal(160, Gold);
		Assert.Equal(-260, bank.investment);
		Session.resources.ChangeMoneyBy(840);
		// With 1000 gold the part offered is the whole 260 still owed, leaving 740 gold and no
		// debt.
		Bank("repay_part", 260);
		Assert.Equal(740, Gold);
		Assert.Equal(0, bank.investment);
	}

	[Fact]
	public void The_banking_skill_learnt_at_the_giants_raises_the_weekly_rate_by_its_level()
	{
		Session.captain.captainExp.GainExp(550);
		IslandTileStruct giants = Dock(IslandType.Giants, false).tiles[0];
		Open();
		Tap(giants);
		Choose(T("start_learning"));
		for (int i = 0; i < 17; i++) Key("down");      // the last skill, banking
		Key("confirm", "confirm");
		Assert.Equal(2, Session.captain.gameSkills.GetSkillLevel(GameSkills.BANKING_SKILL_ID));

		bank = (BankTileStruct)Dock(IslandType.Bank, false).tiles[0];
		for (int week = 0; week < 3; week++)
		{
			PassDays(5);
			Assert.Equal(0, Session.timer.day);
			// At banking level 2 both bounds sit 0.02 higher, checked over three weekly draws.
			Assert.InRange(bank.interestRate, BankTileStruct.MIN_RATE + 0.02f, BankTileStruct.MAX_RATE + 0.02f);
		}
	}
}
