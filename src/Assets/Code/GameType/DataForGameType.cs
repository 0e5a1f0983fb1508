using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Models;
using Assets.Code.Screens.Dialog;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.GameType {
  /// <summary>An edition's data: worlds, store items, shared prefabs and music.</summary>
  public class DataForGameType : MonoBehaviour {
    [Serializable]
    public class GamePrefabs {
      public DialogBinding dialogPrefab;
      public RectTransform backButton, settingsButton;
      public Vector3 menuCameraPosition;
    }

    /// <summary>An item the game sells.</summary>
    public struct SoldIAP {
      public readonly IAP iap;
      public SoldIAP(IAP iap) { this.iap = iap; }
    }

    public WorldBinding[] worlds;
    /// <summary>The cars that are bought or won; the worlds' other cars are free.</summary>
    public CarSprites[] cars;
    public GameIAPs iaps;
    public GamePrefabs gamePrefabs;
    [SerializeField] GameObject logoUi;
    public AudioClip backgroundAudio;
    public float backgroundAudioVolume = 1;

    public Option<GameObject> logoUiPrefab => F.opt(logoUi);

    /// <summary>Every item the store is asked about: no-ads, the full game, each world and car, and the edition's own.</summary>
    public IEnumerable<SoldIAP> getIaps() =>
      new[] {iaps.noAds, iaps.fullGame}
        .Concat(worlds.Select(w => w.iapData))
        .Concat(cars.Select(c => c.iapData))
        .Concat(editionIaps)
        .Select(iap => new SoldIAP(iap));

    protected virtual IEnumerable<IAP> editionIaps => Enumerable.Empty<IAP>();
  }
}
