/*
 * Reflects whether the player can afford a box: on each change of the shared currency total, it
 * swaps the colored and gray box, toggles the glitter and restarts or pauses the shake.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Currency
{
    public class BuyBoxButton : MonoBehaviour
    {
	    [SerializeField] DOTweenAnimation shakeAnimation;
	    [SerializeField] ParticleSystem glitter;
	    [SerializeField] GameObject colorBox;
	    [SerializeField] GameObject grayBox;
	    
	    public void init(GlobalCurrency globalCurrency, uint price)
	    {
		    globalCurrency.totalCurrency.subscribe(amount =>
		    {
			    // A balance equal to the price counts as enough, so 100 coins against a price of
			    // 100 shows the colored box.
			    var enoughCurrency = amount >= price;
			    
			    glitter.gameObject.SetActive(enoughCurrency);
			    colorBox.SetActive(enoughCurrency);
			    grayBox.SetActive(!enoughCurrency);

			    if (enoughCurrency)
			    {
				    shakeAnimation.DORestart();
			    }
			    else
			    {
				    shakeAnimation.DOPause();
			    }
		    });
	    }
    }
}
