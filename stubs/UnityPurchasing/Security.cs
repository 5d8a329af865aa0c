// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security). There is no store key here, so the
// tangle data is empty and CrossPlatformValidator.Validate rejects every receipt with IAPSecurityException.
using System;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message)
		{
		}
	}

	public interface IPurchaseReceipt
	{
		string transactionID { get; }
		string productID { get; }
		DateTime purchaseDate { get; }
	}

	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public string transactionID { get; private set; }
		public string productID { get; private set; }
		public DateTime purchaseDate { get; private set; }
	}

	/// <summary>The store's public key the game validates Google receipts with: none here.</summary>
	public static class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	/// <summary>The root certificate the game validates Apple receipts with: none here.</summary>
	public static class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
		}

		/// <summary>No receipt can be verified without a store key: always throws.</summary>
		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			throw new IAPSecurityException("The receipt could not be validated: no store key is available.");
		}
	}
}
