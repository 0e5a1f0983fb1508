/*
 * Base for forwarded screens. init stores the world, event stream, analytics and config, then runs
 * the subclass hook. After that it passes the world to every IScreenElement found under this
 * object, inactive ones included.
 */
using System.Collections.Generic;
using Assets.Code.Configuration;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine.EventSystems;

namespace Assets.Code.Screens.Forwarded {
    public class ForwardedScreen : UIBehaviour {
        protected WorldModel world;
        protected IObserver<ScreenEvent> eventStream;

        protected Analytics analytics;
        protected GameConfigBase gameConfig;

        /// <summary>
        /// Hook for subclasses, called once all four fields are set and before the child elements
        /// receive the world.
        /// </summary>
        protected virtual void init() { }

        public void init(WorldModel world, IObserver<ScreenEvent> eventStream, Analytics analytics, GameConfigBase gameConfig) {
            this.world = world;
            this.eventStream = eventStream;
            this.analytics = analytics;
            this.gameConfig = gameConfig;
            init();
            GetComponentsInChildren(true, list);
            foreach (var screenElement in list) {
                screenElement.init(world);
            }
            list.Clear();
        }

        /// <summary>
        /// The default returns false, so the back press is left unhandled.
        /// </summary>
        public virtual bool handleBack() {
            return false;
        }

        /// <summary>
        /// A shared scratch list for the child lookup, emptied after each use so it holds no
        /// elements between calls.
        /// </summary>
        private static readonly List<IScreenElement> list = new List<IScreenElement>();
    }
}
