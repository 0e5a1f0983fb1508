/*
 * Hands out the level select screen from the world binding and relays its level-start events
 * through one fixed observable.
 */
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Screens {
    public class LevelSelectScreenForwarder : ScreenForwarder<LevelSelectScreen> {
        readonly Subject<LevelId> _levelClick = new Subject<LevelId>();
        public Observable<LevelId> levelClick { get { return _levelClick; } }
        protected override LevelSelectScreen getScreen(WorldModel world) {
            return world.binding.levelSelectScreenPrefab;
        }
        protected override void initScreen() {
            // Pushes each level id that the current screen emits into _levelClick.
            currentScreen.levelStart.subscribe(_levelClick.push);
        }

        protected override string screenName { get { return "Level Select"; } }
    }
}
