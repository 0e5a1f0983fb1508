using System.Security.Cryptography;

namespace com.beltelor.Cryptography {
  public static class CryptUtil {
    /// <summary>
    /// SHA1withRSA check of data against a signature made by the private half of a 2048-bit key,
    /// given as X.509 SubjectPublicKeyInfo bytes. A key that cannot be read, or of another size,
    /// verifies nothing.
    /// </summary>
    public static bool VerifySignature_2048_Bit_PKCS1_v1_5(byte[] data, byte[] signature, byte[] x509PublicKey) {
      using (var rsa = RSA.Create()) {
        try {
          int read;
          rsa.ImportSubjectPublicKeyInfo(x509PublicKey, out read);
          if (read != x509PublicKey.Length || rsa.KeySize != 2048) return false;
          return rsa.VerifyData(data, signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
        }
        catch (CryptographicException) { return false; }
      }
    }
  }
}
