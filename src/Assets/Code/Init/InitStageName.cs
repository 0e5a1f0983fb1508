namespace Assets.Code.Init {
  /// <summary>The start's stages, in the order the loader reports them.</summary>
  public enum InitStageName {
    StartFetchConfigs, MiscInit, WaitingForConfigs, ParsingGameConfig,
    InitLORVARELGame, ModelsInit, BatchInit, LORVARELAdsInit,
    MainInitAds, MainInitScreens, MainInitPurchases, MainInitRest, GC
  }
}
