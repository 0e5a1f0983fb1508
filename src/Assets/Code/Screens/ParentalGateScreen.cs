/*
 * Shows a multiplication question with six number buttons, only one of which is sure to hold the
 * product, and runs a callback when that button is pressed. Call firstInit first to supply the
 * screen controller and dialog factory. Then init(onSuccess) stores the callback and draws a fresh
 * question. Either answer closes the screen through sc.back() and logs an analytics event. A wrong
 * answer also opens a short info dialog.
 */
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using com.beltelor.GoogleAnalytics;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
    public class ParentalGateScreen : Screen {
        [SerializeField] private GameObject grid = null;
        [SerializeField] private ParentalButton button = null;
        [SerializeField] private Text questionText = null;

        private const string C_PARENTAL_GATE = "Parental Gate";

        private List<ParentalButton> buttons = new List<ParentalButton>();
        private System.Action onSuccess;

        private int answer;

        private ScreenController sc;
        private DialogFactory dialogFactory;

        protected override void init() {
            // Makes six clones of the template button in the grid, each reporting its number to
            // clicked.
            for(var i = 0; i < 6; i++) {
                var b = Instantiate(button);
                b.transform.SetParent(grid.transform, false);
                b.gameObject.SetActive(true);
                b.onClick.subscribe(clicked);
                buttons.Add(b);
            }

            // Hides the template so that only the clones show.
            button.gameObject.SetActive(false);
        }

        private void clicked(int number) {
            // Ignores clicks unless this screen is the active one.
            if(sc.active.value != this) return;

            if(number == answer) {
                analytics.client.Event(new GAEvent(C_PARENTAL_GATE, "Success"));
                sc.back();
                // The callback runs only after back() has closed the gate.
                onSuccess();
            }
            else {
                analytics.client.Event(new GAEvent(C_PARENTAL_GATE, "Failed"));
                sc.back();
                dialogFactory.createShortInfo("Wrong answer", "Close", ModalDialog.ButtonColor.ORANGE, 200);
            }
        }

        public void firstInit(ScreenController sc, DialogFactory dialogFactory) {
            this.sc = sc;
            this.dialogFactory = dialogFactory;
        }

        public ParentalGateScreen init(System.Action onSuccess) {
            this.onSuccess = onSuccess;
            randomQuestion();
            return this;
        }

        private void randomQuestion() {
            var q = "";

            // making sure we get bigger numbers
            var a = UnityEngine.Random.Range(5, 10);
            var b = 5;
            answer = a * b;

            q += a + " x " + b + " = ?";
            questionText.text = q;

            var buttonPos = UnityEngine.Random.Range(0, buttons.Count);

            for(var i = 0; i < buttons.Count; i++) {
                // Decoys are 10 to 99, so one may happen to equal the answer.
                var r = UnityEngine.Random.Range(10, 100);

                if(i == buttonPos)
                    r = answer;

                buttons[i].init(r);
            }
        }
    }
}
