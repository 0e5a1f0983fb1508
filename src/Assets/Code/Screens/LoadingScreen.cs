/*
 * A screen with a raw image that is never recorded in navigation history.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
    public class LoadingScreen : Screen {
        public RawImage image;

        public override bool recordInHistory {
            get { return false; }
        }
    }
}
