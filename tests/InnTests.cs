/*
 * Checks an inn supplied with bread and juice from the ship's cargo. Each passing day it uses its
 * stock, changes trust and pays gold. DockAtInn docks at an unowned inn island and marks it
 * visited.
 */
using System.Linq;
using Xunit;

public class InnTests : IslandTest
{
	private InnTileStruct inn;

	/// <summary>The ship at the first island with an inn, which is not the player's, visited as the world map's ConfirmVisit marks it.</summary>
	private static InnTileStruct DockAtInn()
	{
		IslandMapStruct island = Dock(Session.currentMap.islands.First(i => i.HasTile("coldwild_inn")), false);
		island.visited = true;
		return (InnTileStruct)island.GetFirstTileWithType("coldwild_inn");
	}

	[Fact]
	public void A_supplied_inn_consumes_its_stock_gains_trust_and_income_daily_and_counts_towards_the_inn_goal()
	{
		inn = DockAtInn();
		Stow("res_bread", 30);
		Stow("res_apple_juice", 5);
		Open();
		Tap(inn);
		// With 30 bread aboard the option offers 20.
		Choose(string.Format(T("provide_bread"), 20));
		Choose(string.Format(T("provide_juice"), 5));
		Assert.Equal(20, inn.breadStored);
		Assert.Equal(5, inn.juiceStored);
		Assert.Equal(10, Cargo("res_bread"));
		Assert.Equal(0, Cargo("res_apple_juice"));
		// Once supplied, the offers with the rest of the cargo are gone.
		Assert.Null(Option(string.Format(T("provide_bread"), 10)));
		Assert.Null(Option(string.Format(T("provide_juice"), 5)));

		int gold = Gold;
		PassDays(4);
		Assert.Equal(4, inn.trustRating);
		// Over 4 days bread goes from 20 to 12 and juice from 5 to 1: 2 bread and 1 juice a day.
		Assert.Equal(12, inn.breadStored);
		Assert.Equal(1, inn.juiceStored);
		// Trust rises 1 to 4, and each day pays 25 + 50 × trust: 75 + 125 + 175 + 225.
		Assert.Equal(gold + 75 + 125 + 175 + 225, Gold);
		Assert.Equal(1, Session.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS).progress);
	}

	[Fact]
	public void Without_bread_and_juice_trust_falls_day_by_day_to_zero_without_income()
	{
		inn = DockAtInn();
		inn.trustRating = 2;
		inn.breadStored = 6;
		Stow("res_apple_juice", 1);
		Open();
		Tap(inn);
		Choose(string.Format(T("provide_juice"), 1));
		int gold = Gold;
		PassDays(1);
		// With trust raised from 2 to 3, the day pays 25 + 50 × 3 = 175.
		Assert.Equal(3, inn.trustRating);
		Assert.Equal(gold + 175, Gold);
		PassDays(3);
		Assert.Equal(0, inn.trustRating);
		// After the juice ran out, bread stays at 4 while trust drops one a day and no gold comes
		// in.
		Assert.Equal(4, inn.breadStored);
		Assert.Equal(gold + 175, Gold);
		PassDays(1);
		// Trust does not go below zero.
		Assert.Equal(0, inn.trustRating);
	}
}
