/*
 * Tallies a pending trade. Add and Remove keep a running balance in val, where buying adds price ×
 * amount and selling subtracts it. Both record the items on each side in their own dictionary
 * through the Economy helpers. The display shows the negated sum, so money the player owes shows
 * negative and money they receive shows positive.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TradePendingContainer : MonoBehaviour
{
    public Dictionary<string, Economy.AveragePricingTableEntry> itemsSoldByAI = new Dictionary<string, Economy.AveragePricingTableEntry>();
    public Dictionary<string, Economy.AveragePricingTableEntry> itemsSoldByPlayer = new Dictionary<string, Economy.AveragePricingTableEntry>();
    ResourceContainerUI targetContainer;

    public TextMeshProUGUI display;
    int val = 0;
    float tax = 0f;
    public int sum
    {
        get {
            if(val < 0)
            {
                // Tax applies only while val is negative, meaning the player is selling overall.
                // For example, val -100 with tax 0.2 gives round(-80) = -80, so the display shows
                // 80.
                return (int)Mathf.Round(val * (1f-tax));
            }
            return val;
        }
    }

    public void SetIncomeTax(float _tax)
    {
        tax = _tax;
    }

    public void SetValDisplay(int amnt) {
        display.text = amnt.ToString();
    }
    public void Add(string key, int amount, int pricePerOne,bool isPurchasing = false)
    {
        if (isPurchasing)
        {
            Economy.AddPurchasedItem(itemsSoldByAI, key, amount, pricePerOne * amount);
            val += amount * pricePerOne;
        }
        else
        {
            val -= amount * pricePerOne;
            Economy.AddPurchasedItem(itemsSoldByPlayer, key, amount, pricePerOne*amount);

        }
        display.text = (-sum).ToString();
    }
    public void Remove(string key, int amount, int pricePerOne,bool fromPurchasing = false)
    {
        int price = amount * pricePerOne;
        if (fromPurchasing)
        {
            Economy.ReduceItemAmount(itemsSoldByAI, key, amount);
            // Undoes an earlier Add of the same amount and price, which keeps val matching the
            // items still listed.
            val -= price;
        }
        else
        {
            Economy.ReduceItemAmount(itemsSoldByPlayer, key, amount);
            val += price;
        }
        display.text = (-sum).ToString();
    }
    public void Clear()
    {
        // Tax is left as it was set and carries over to the next trade.
        val = 0;
        itemsSoldByPlayer.Clear();
        itemsSoldByAI.Clear();
        display.text = "0";
    }
    public bool FinalizeTrade()
    {
        Profile.getInstance();
        return true;
    }
}
