/*
 * Builds the bank tile's menu and moves gold between the player and the tile's investment, which
 * is positive for savings and negative for debt. With more than 10 gold, the menu offers repayment
 * while in debt and investing otherwise. A balance line and, for savings, a withdraw-all option
 * follow. Investing and repaying both go through RepayAmount, which takes gold and raises the
 * balance; withdrawing pays a fraction back. Each action closes the menu and flies coins between
 * the gold panel and the island.
 */
using UnityEngine;

public class BankProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject bankDescriptorPrefab;
    
	public BankProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (bankDescriptorPrefab == null)
        {
            bankDescriptorPrefab = (GameObject)Resources.Load("buildinginfo/bank", typeof(GameObject));
        }
    }

	void InvestTenPercent()
	{
		InvestMoney(0.1f);
	}

	void InvestTwentyFivePercent()
	{
		InvestMoney(0.25f);
	}

	void InvestFiftyPercent()
	{
		InvestMoney(0.5f);
	}

	void InvestMoney(float percentage)
	{
		// The share of current gold is truncated by the int cast; 10% of 57 gold invests 5.
		double amount = Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) * percentage;
		RepayAmount((int)amount);
	}

	void RepayAmount(int goldAmount)
	{
		AchievementWrapper.Complete(AchievementWrapper.AType.INVESTED_INTO_BANK);
		Profile profile = Profile.getInstance();
		BankTileStruct tileStruct = (BankTileStruct)tile;

		profile.activeSession.resources.ChangeMoneyBy(-goldAmount);
		tileStruct.investment += goldAmount;
		// The balance is capped here, but the gold already deducted above is not adjusted.
		if(tileStruct.investment > BankTileStruct.MAX_INVESTMENT)
		{
			tileStruct.investment = BankTileStruct.MAX_INVESTMENT;
		}
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate {
			// Coins fly from the gold panel to the island for deposits; withdrawals reverse the
			// direction.
			EffectDirector.activeDirector.FlyUpCoins(EffectDirector.activeDirector.uiGoldPanel,LocalMapScene.instance.islandRenderer.islandList[tile.tileId].gameObject,7);
		});

	}

	void WithdrawFiftyPercent()
	{
		WithdrawMoney(0.5f);
	}

	void WithdrawTenPercent()
	{
		WithdrawMoney(0.1f);
	}

	void WithdrawAll()
	{
		WithdrawMoney(1.0f);
	}

	void WithdrawMoney(float percentage)
	{
		Profile profile = Profile.getInstance();
		BankTileStruct tileStruct = (BankTileStruct)tile;

		// The amount is floored to whole gold, and the remainder stays invested; withdrawing all
		// of 12.7 pays 12 and leaves 0.7.
		int withdrawal = Mathf.FloorToInt((float)tileStruct.investment * percentage);
		profile.activeSession.resources.ChangeMoneyBy(withdrawal);
		tileStruct.investment -= withdrawal;
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate {
			EffectDirector.activeDirector.FlyUpCoins(LocalMapScene.instance.islandRenderer.islandList[tile.tileId].gameObject,EffectDirector.activeDirector.uiGoldPanel,7);
		});
	}

	public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList optionList = new BuildingOptionList(TranslationHandler.Translate("coldwild_bank"), tile);

        Profile profile = Profile.getInstance();
		float goldAmount = profile.activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
		BankTileStruct tileStruct = (BankTileStruct)tile;
		// Without more than 10 gold, only the need_more_gold line is added in place of invest or
		// repay options.
		if (goldAmount > 10)
		{
			// The threshold sits just below zero, so any negative balance counts as debt.
			if (tileStruct.investment < BankTileStruct.BANKRUPCY_BEGINNING_VALUE)
			{
				// Debt is the magnitude of the floored balance: -45.3 floors to -46, giving a debt
				// of 46.
				int debt = Mathf.Abs(Mathf.FloorToInt((float)tileStruct.investment));
				// Full repayment needs more than 1.2 × debt in gold; 46 × 1.2 = 55.2 rounds to 55,
				// so 56 gold or more.
				if(goldAmount > Mathf.RoundToInt(debt*1.2f))
				{
					optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("repay_part"),debt),
					delegate
					{
						RepayAmount(debt);
					}));
				}
				// This partial payment is a fifth of the gold, capped at the debt. The label shows
				// the uncapped fifth, so with 60 gold and a debt of 8 it reads 12 but pays 8.
				optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("repay_part"),Mathf.FloorToInt(goldAmount / 5f)),
				delegate
				{
					RepayAmount(Mathf.Min(Mathf.FloorToInt(goldAmount / 5f),debt));
				}));
			}
			else
			{
				optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("invest_ten_percent"), Mathf.FloorToInt(goldAmount / 10f)),
				InvestTenPercent));
		
				optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("invest_fifty_percent"), Mathf.FloorToInt(goldAmount / 2f)),
				InvestFiftyPercent));
			}

		}
		else
		{
			optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("need_more_gold")),null,null,true));
		}

		if(tileStruct.investment < BankTileStruct.BANKRUPCY_BEGINNING_VALUE)
		{
			// Negating the floored balance shows debt as a positive number; -45.3 appears as 46.
			optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.TranslateRichText("current_money_owed"), -Mathf.FloorToInt((float)tileStruct.investment)),null,null,true));
		}
		else if(tileStruct.investment >= 1)
		{
			// A balance between the debt threshold and 1, such as 0.5, adds no balance line.
			goldAmount = (float)tileStruct.investment;
			optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("current_investment"), Mathf.FloorToInt(goldAmount)),null,null,true));
			if(tileStruct.investment >= 1)
			{
				optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.INVEST, string.Format(TranslationHandler.Translate("withdraw_all"), Mathf.FloorToInt(goldAmount)),
				WithdrawAll));
			}
		}

		return optionList;
    }

    public GameObject getDescriptor()
    {
        GameObject descriptor = ColdwildPoolManager.Create(bankDescriptorPrefab, Vector3.zero, Quaternion.identity);
		// The balance is cast to int, so the panel shows its magnitude, in red when negative. A
		// debt of -0.5 casts to 0 and is not shown as negative.
		descriptor.GetComponentInChildren<BankInfoDisplay>().Init(TranslationHandler.Translate("coldwild_bank"), TranslationHandler.TranslateRichText((((BankTileStruct)tile).investment >= BankTileStruct.BANKRUPCY_BEGINNING_VALUE) ? "bank_investment":"bank_debt"), (int)((BankTileStruct)tile).investment);

        return descriptor;
    }
}
