/*
 * Keeps the player's coin balance as a reactive value backed by a persisted player preference,
 * mirrors it into a text label and spends it on boxes priced from the game config. init must run
 * before canAndBuyBox or any subscriber such as BuyBoxButton touches totalCurrency, because that
 * value and the box price are only set there.
 */
using Assets.Code.Configuration;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Currency
{
    public class GlobalCurrency : MonoBehaviour
    {
	    private uint _boxPrice;

	    public uint boxPrice => _boxPrice;

	    private const string CURRENCY = "currency-total";
	    
    	public RectTransform icon;
	    public Text currencyText;
	    public UIClickForwarder buyCoins;
	    public RxRef<uint> totalCurrency;
	    public GameObject plusIcon;

	    public void init(FKRsGameConfig gameConfig)
	    {
		    totalCurrency = PrefVal.player.unsingedInteger(CURRENCY, 0, true).toRxRef();
		    totalCurrency.subscribe(v => { currencyText.text = v.ToString(); });
		    _boxPrice = gameConfig.coinCurrencySettings.lotteryBoxPrice;

		    DConsole.instance.onShow += dc =>
		    {
			    var registrar = dc.registrarFor("GlobalCurrency");
			    registrar.register("Add coins", () => totalCurrency.value += 2500);
			    // Caps the debit at the current balance so the unsigned value drops to zero
			    // instead of wrapping, e.g. 1000 becomes 0 rather than a huge number.
			    registrar.register("Remove Coins", () => totalCurrency.value -= totalCurrency.value < 2500 
					    ? totalCurrency.value 
					    : 2500);
		    };
	    }

	    public bool canAndBuyBox()
	    {
		    if (totalCurrency.value < boxPrice) 
			    return false;
		    
		    totalCurrency.value -= boxPrice;
		    return true;
	    }
    }
}
