namespace com.beltelor.LORVARELGame.BuildTools.Data {
  /// <summary>Which native ABIs an APK carries: ARM, x86 or both (FAT).</summary>
  public enum AndroidPackageType { ARM, X86, FAT }
}
