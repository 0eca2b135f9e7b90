/*
 * Buys coin packs through OpenIAB: a purchaseProduct message starts a purchase, and a success
 * consumes it, saves the coins and asks the coin HUD to recheck.
 */
using UnityEngine;
using OnePF;

// Покупка монет через OpenIAB (объект "StoreController", MenuStore шлёт purchaseProduct)
public class StoreController : MonoBehaviour {
	
	public int[] coins;		// количество монет за покупки coins1..coins4
	
	void OnEnable() {
		OpenIABEventManager.purchaseSucceededEvent += purchaseSucceeded;
	}
	
	void OnDisable() {
		OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceeded;
	}
	
	void Start () {
		OpenIAB.init(new Options());
	}
	
	void purchaseProduct(string sku) {
		OpenIAB.purchaseProduct(sku);
	}
	
	void purchaseSucceeded(Purchase purchase) {
		// A sku such as "coins3" gives 3, which reads coins[2].
		int num = int.Parse(purchase.Sku.Replace("coins", ""));
		OpenIAB.consumeProduct(purchase);
		Base.dataController().SetCoinsCount(coins[num - 1], SetCoinsCountCallback);
	}
	
	void SetCoinsCountCallback(DataResult sdata) {
		Base.sendMessageToObject("HudMapCoins", "checkCoins");
	}
}
