/*
 * A serializable bank tile holding the balance, a credit score and an interest rate. Save and Load
 * handle these three after the base data, in the same order, and the two orders must stay matched.
 * Each day a positive balance grows by a fifth of the rate's excess over 1, and the balance is
 * clamped to ±2,000,000,000. On day 0 the rate is rerolled with the banking skill bonus added.
 */
using System;
using System.IO;
using UnityEngine;

[System.Serializable]
public class BankTileStruct : IslandTileStruct
{
	public double investment;
	public int creditScore;
	public float interestRate;

	public BankTileStruct() : base()
	{
	}

	public BankTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0)
	{
		RefreshRate();

	}

	public override void Load(BinaryReader reader, int saveVer)
	{
		base.Load(reader, saveVer);
		investment = reader.ReadDouble();
		creditScore = reader.ReadInt32();
		interestRate = reader.ReadSingle();
		// Loaded balances are capped the same way as daily growth.
		if(investment > MAX_INVESTMENT)
		{
			investment = MAX_INVESTMENT;
		}
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(investment);
		writer.Write(creditScore);
		writer.Write(interestRate);
	}

	public const float MIN_RATE = 1.01f;
	public const float MAX_RATE = 1.05f;
	public const int MAX_INVESTMENT = 2000000000;
	public const float BANKRUPCY_BEGINNING_VALUE = -0.00001f;
	public override void NewDay(int dayNum)
	{
		if (investment > 0)
		{
			// Only savings earn interest, and debt does not grow; a rate of 1.03 multiplies the
			// balance by 1.006, turning 1000 into 1006.
			investment *= (1 + ((interestRate - 1f) / 5f));
		}
		if(investment > MAX_INVESTMENT)
		{
			investment = MAX_INVESTMENT;
		}
		if(investment < -2000000000)
		{
			investment = -2000000000;
		}

		if (dayNum == 0)
		{
			RefreshRate(Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BANKING_SKILL_ID].getPercentageBasedOnLevelEffects());
		}
	}

	void RefreshRate(float extra = 0)
	{
		// The float Range gives a rate from 1.01 to 1.05 plus extra; the constructor passes no
		// extra.
		interestRate = UnityEngine.Random.Range(MIN_RATE,MAX_RATE) + extra;
	}
}
