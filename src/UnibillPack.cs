/*
 * Fills one shop pack's reward and price labels from UnibillManager.PurchasableItems at position
 * index, using Account.ConvertMoney for the reward. Unset labels are found through the child
 * objects named "Reward" and "Price".
 */
using UnityEngine;

public class UnibillPack : MonoBehaviour {

    public int index;
    public dfLabel Amount, Price;

    void Start()
    {
        SetPack();
    }
    
    public void SetPack()
    {
        if (Amount == null) Amount = transform.FindChild("Reward").GetComponent<dfLabel>();
        if (Price == null) Price = transform.FindChild("Price").GetComponent<dfLabel>();
        UnibillManager ub = FindObjectOfType(typeof(UnibillManager)) as UnibillManager;

        Account ac = FindObjectOfType(typeof(Account)) as Account;
        Amount.Text = ac.ConvertMoney(ub.PurchasableItems[index].Amount);
        Price.Text = ub.PurchasableItems[index].Price.ToString();
    }
}
