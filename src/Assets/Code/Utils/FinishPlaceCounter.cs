/*
 * Shows a finishing place that starts at 1 and rises by one on every true pushed by the finished
 * stream of each CarAutoPlay present at Start. The place is written to the text when the play
 * screen enters FINISHED.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using Assets.Code.Screens;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Utils {
    class FinishPlaceCounter: MonoBehaviour, IMB_Start {
        [SerializeField]
        Text text;

        public void Start() {
            var carAutoPlayer = FindObjectsOfType<CarAutoPlay>();
            var place = 1;

            foreach (var autoPlay in carAutoPlayer)
            {
                autoPlay.finished.subscribe(b =>
                {
                    if (b)
                    {
                        place ++;
                    }
                });
            }

            PlayScreen.onPlayScreenInitialized(ps => {
                ps.state.subscribe(state => {
                    if(state == PlayScreen.PlayState.FINISHED)
                    {
                        // Reads the shared counter as it stands at that moment.
                        text.text = place.ToString();
                    }
                });
            });
        }
    }
}
