/*
 * Holds an immutable pair of unsigned prices, one for a lottery box and one for a car taken out of
 * it, and prints both fields in ToString.
 */
using com.beltelor.LORVARELLib.Configuration;

namespace Assets.Code.Config {
  public readonly struct CarBoxLottery {
    public readonly uint boxPrice;
    public readonly uint unboxedCarPrice;

    public CarBoxLottery(uint boxPrice, uint unboxedCarPrice) {
      this.boxPrice = boxPrice;
      this.unboxedCarPrice = unboxedCarPrice;
    }

    public override string ToString() => $"{nameof(CarBoxLottery)}[" + $"{nameof(boxPrice)}: {boxPrice}, " +
                                         $"{nameof(unboxedCarPrice)}: {unboxedCarPrice}, " + "]";
  }
}
