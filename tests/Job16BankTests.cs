using System;
using Xunit;

public class Job16BankTests : TradeIslandTest
{
	private BankTileStruct bank;

	[Fact]
	public void Invested_gold_earns_a_fifth_of_the_rate_each_day_the_rate_is_rerolled_each_week_and_all_can_be_withdrawn()
	{
		StartCampaign();
		bank = (BankTileStruct)Dock("coldwild_bank");
		Session.resources.ChangeMoneyBy(1000 - Gold);
		Choose(bank, "InvestTenPercent");
		Choose(bank, "InvestFiftyPercent");
		Assert.Equal(450, Gold);
		Assert.Equal(550, bank.investment);

		float rate = bank.interestRate;
		Assert.InRange(rate, 1.01f, 1.05f);
		Session.currentMap.ConnectToTimeEvents();
		Session.timer.Advance(10.01f);
		Assert.Equal(550 * (1 + (rate - 1) / 5), bank.investment, 3);
		Session.timer.Advance(40f);
		Assert.Equal(0, Session.timer.day);
		Assert.Equal(550 * Math.Pow(1 + (rate - 1) / 5, 5), bank.investment, 2);
		Assert.NotEqual(rate, bank.interestRate);
		Assert.InRange(bank.interestRate, 1.01f, 1.05f);

		int gold = Gold;
		double invested = bank.investment;
		Choose(bank, "WithdrawAll");
		Assert.Equal(gold + (int)Math.Floor(invested), Gold);
		Assert.InRange(bank.investment, 0, 1);
	}

	[Fact]
	public void A_negative_investment_is_a_debt_without_interest_repaid_in_part_or_in_full()
	{
		StartCampaign();
		bank = (BankTileStruct)Dock("coldwild_bank");
		bank.investment = -300;
		Session.currentMap.ConnectToTimeEvents();
		Session.timer.Advance(10.01f);
		Assert.Equal(-300, bank.investment);
		Assert.False(Offers(bank, "Invest"));

		Session.resources.ChangeMoneyBy(200 - Gold);
		Choose(bank, "getBuildingOptions");
		Assert.Equal(160, Gold);
		Assert.Equal(-260, bank.investment);
		Session.resources.ChangeMoneyBy(840);
		Choose(bank, "getBuildingOptions");
		Assert.Equal(740, Gold);
		Assert.Equal(0, bank.investment);
	}
}
