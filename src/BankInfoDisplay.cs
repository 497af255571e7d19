/*
 * Fills a bank panel's header, subheader and gold figure. A negative amount is shown as its
 * absolute value in red.
 */
using UnityEngine;
using TMPro;

public class BankInfoDisplay : MonoBehaviour
{
	public TextMeshProUGUI header;
	public TextMeshProUGUI subheader;
	public TextMeshProUGUI goldValue;

	public void Init(string _header, string _subheader, int goldAmount)
	{
		header.text = _header;
		subheader.text = _subheader;
		
		if(goldAmount <0)
		{
			goldValue.color = new Color32(192,0,0,255);
		}
		goldValue.text = Mathf.Abs(goldAmount).ToString();
	}
}
