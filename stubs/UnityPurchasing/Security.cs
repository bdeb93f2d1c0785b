// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): the Tangle classes hold no key, so validation fails as with a wrong key.
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    /// <summary>The obfuscated Google Play public key of the app: none is held.</summary>
    public class GooglePlayTangle
    {
        public static byte[] Data() => new byte[0];
    }

    /// <summary>The Apple root certificate: none is held.</summary>
    public class AppleTangle
    {
        public static byte[] Data() => new byte[0];
    }

    public interface IPurchaseReceipt
    {
    }

    public enum GooglePurchaseState { Refunded = 2 }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public GooglePurchaseState purchaseState { get; internal set; }
    }

    public class AppleInAppPurchaseReceipt
    {
        public string productID { get; set; }
        public DateTime subscriptionExpirationDate { get; set; }
    }

    public class AppleReceipt
    {
        public AppleInAppPurchaseReceipt[] inAppPurchaseReceipts;
    }

    /// <summary>
    /// Checks a Unity IAP receipt ({"Payload": {"json", "signature"}}) against the Google Play
    /// public key (DER); without a key no receipt passes.
    /// </summary>
    public class CrossPlatformValidator
    {
        private readonly byte[] _googlePublicKey;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            _googlePublicKey = googlePublicKey;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (_googlePublicKey == null || _googlePublicKey.Length == 0)
            {
                throw new IAPSecurityException("Invalid receipt signature: no Google Play public key");
            }

            var payload = JObject.Parse((string) JObject.Parse(unityIAPReceipt)["Payload"]);
            var json = (string) payload["json"];
            using (var rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(_googlePublicKey, out _);
                if (!rsa.VerifyData(Encoding.UTF8.GetBytes(json), Convert.FromBase64String((string) payload["signature"]),
                        HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1))
                {
                    throw new IAPSecurityException("Invalid receipt signature");
                }
            }

            var data = JObject.Parse(json);
            return new IPurchaseReceipt[]
            {
                new GooglePlayReceipt
                {
                    productID = (string) data["productId"],
                    purchaseDate = DateTimeOffset.FromUnixTimeMilliseconds((long) data["purchaseTime"]).UtcDateTime,
                    purchaseState = (GooglePurchaseState) (int) data["purchaseState"]
                }
            };
        }
    }

    /// <summary>Checks an App Store receipt against the Apple root certificate; without one no receipt passes.</summary>
    public class AppleValidator
    {
        private readonly byte[] _appleRootCertificate;

        public AppleValidator(byte[] appleRootCertificate)
        {
            _appleRootCertificate = appleRootCertificate;
        }

        public AppleReceipt Validate(byte[] receiptData)
        {
            throw new IAPSecurityException(_appleRootCertificate.Length == 0
                ? "Invalid receipt: no Apple root certificate"
                : "Invalid receipt: the stand-in store issues no App Store receipts");
        }
    }
}
