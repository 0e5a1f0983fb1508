using System.Collections.Immutable;
using System.Linq;
using Assets.Code.GameType;
using Assets.Code.Models;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Utilities;

namespace Assets.Code.Init {
  /// <summary>The models of the edition's sold cars and its worlds, with their progress and purchases.</summary>
  public class ModelsInitPart {
    public readonly ImmutableArray<CarsSkinModel> cModels;
    public readonly ImmutableArray<WorldModel> wModels;

    public ModelsInitPart(DataForGameType gameData, ITLPIAB iab, IGAClient analytics, ITiming timing) {
      timing.openScope(nameof(ModelsInitPart));
      cModels = gameData.cars.Select(car => CarsSkinModel.a(iab, car)).ToImmutableArray();
      var cars = cModels;
      wModels = gameData.worlds.Select(w => new WorldModel(iab, w, cars, analytics)).ToImmutableArray();
      // The first world is the free one: the start screen and a single-world game lead into it.
      wModels[0].unlockTemporary();
      timing.closeScope();
    }
  }
}
