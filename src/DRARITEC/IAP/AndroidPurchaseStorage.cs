/*
 * Keeps each product's purchase flag in step with store receipts on Android and keeps the receipts
 * in PlayerPrefs between sessions. Init copies the product list and puts saved receipts back on
 * matching products. It then runs SyncPurchaseState, which prefers the live store product's
 * receipt, validates every product that has a receipt, and writes the whole set back.
 * ProductPurchased and ProductConsumed each update one product and then save the full list again.
 * Receipts are checked with the Unity IAP CrossPlatformValidator and read as Google Play receipt
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing.Security;

namespace DRARITEC.IAP {
  internal class AndroidPurchaseStorage : IPurchaseStorage {
    /// <summary>
    /// PlayerPrefs key for the serialized receipt list; changing it leaves receipts saved under the
    /// old key unread.
    /// </summary>
    private const string ReceiptsKey = "FFCE20FC-45AF-41D9-BEDE-B9415BE01A13";

    /// <summary>
    /// Receipts are stored as id#receipt pairs, each followed by @, so ids and receipts must not
    /// contain either character if LoadReceipts is to split them back apart.
    /// </summary>
    private const string PairDelimiter = "@";
    private const string KeyValueDelimiter = "#";

    private List<ProductWrapper> _products;
    private CrossPlatformValidator _validator;

    public void Init(ITimeProvider timeProvider, IEnumerable<ProductWrapper> products) {
      // Built before SyncPurchaseState runs below, because every receipt check goes through this
      // validator.
      _validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);

      _products = products.ToList();
      // Must run after _products is set, since saved receipts are attached only to products whose
      // Id matches.
      LoadReceipts();

      SyncPurchaseState();
    }

    public void SyncPurchaseState() {
      Debug.Log("[IAP] Sync purchase state");
      var sb = new StringBuilder();
      foreach (var product in _products) {
        // A receipt from the live store product replaces the saved one; when Product is null, the
        // receipt restored by LoadReceipts is kept.
        if (product.Product != null) {
          product.Receipt = product.Product.receipt;
        }
        // Products without any receipt are marked not purchased and left out of the log.
        if (product.Receipt == null) {
          product.IsPurchased = false;
          continue;
        }

        product.IsPurchased = IsReceiptValid(product);

        sb.AppendLine(string.Format("Product {0} is {1} purchased: ", product.Id, product.IsPurchased ? string.Empty : "not"));
      }

      Debug.Log("[IAP] Purchases' states updated: " + Environment.NewLine + sb);

      // Persists the receipts just taken from live products so the next session's LoadReceipts
      // sees them.
      SaveReceipts();
    }

    public void ProductPurchased(ProductWrapper product) {
      Debug.Log("[IAP] Product purchased: " + product);

      if (product.Product != null) {
        product.Receipt = product.Product.receipt;
      }
      // A missing receipt gives false at once, without calling the validator.
      product.IsPurchased = product.Receipt != null && IsReceiptValid(product);
      SaveReceipts();
    }

    public void ProductConsumed(ProductWrapper product) {
      // Clearing the receipt before saving drops the product from the stored list, so it stays
      // unpurchased after a restart.
      if (product.ProductType == ProductType.Consumable) {
        product.IsPurchased = false;
        product.Receipt = null;
        SaveReceipts();
      }
      else {
        Debug.LogError("[IAP] Product " + product.Id + " is not consumable and can't be consumed");
      }
    }

    /// <summary>
    /// Returns true on the first non-refunded receipt entry that qualifies: any such entry for
    /// consumable and non-consumable types, and for subscriptions one that is auto-renewing or not
    /// yet past its computed expiry. Any exception, including a failed validation or a cast of a
    /// non-Google receipt, yields false.
    /// </summary>
    private bool IsReceiptValid(ProductWrapper product) {
      try {
        Debug.Log("[IAP] Getting purchase date from receipt (" + product.Receipt + ") :");
        var result = _validator.Validate(product.Receipt);
        foreach (var r in result) {
          var googleReceipt = (GooglePlayReceipt) r;
          Debug.Log("[IAP] Product: " + googleReceipt.productID + ". Date: " + googleReceipt.purchaseDate + ". State: " + googleReceipt.purchaseState);

          if (googleReceipt.purchaseState == GooglePurchaseState.Refunded) {
            continue;
          }

          if (product.ProductType == ProductType.Consumable || product.ProductType == ProductType.NonConsumable) {
            //#RULE: IsPurchased (consumable and nonconsumable)
            return true;
          }
          var data = new GooglePurchaseData(product.Receipt);
          Debug.Log("[IAP] Auto renewing: " + data.json.autoRenewing);
          // The flag is read from the receipt JSON as text, so "True" and "true" both count.
          if (data.json.autoRenewing.ToLower() == "true") {
            //#RULE: IsAutoRenewing
            return true;
          }

          // A subscription that is not auto-renewing counts only until its period after the
          // purchase date ends; a weekly one bought six days ago passes, one bought eight days ago
          // does not.
          var expirationDate = GetExpirationDate(googleReceipt.purchaseDate, product.ProductType);
          Debug.Log("[IAP] Expiration date: " + expirationDate + ". Now: " + DateTime.UtcNow);
          if (expirationDate > DateTime.UtcNow) {
            return true;
          }
        }
        return false;
      }
      catch (Exception ex) {
        Debug.LogWarning("[IAP] Can't check receipt for " + product.Id + ":" + ex);
        return false;
      }
    }

    /// <summary>
    /// Month and year steps use calendar arithmetic, so adding a month to a purchase on the 31st
    /// lands on the last day of a shorter month. Unlisted types fall back to the purchase date
    /// itself, which passes the later-than-now check only if that date lies ahead.
    /// </summary>
    private DateTime GetExpirationDate(DateTime purchaseDate, ProductType productType) {
      switch (productType) {
        case ProductType.Subscription1Week:
          return purchaseDate.AddDays(7);
        case ProductType.Subscription1Month:
          return purchaseDate.AddMonths(1);
        case ProductType.Subscription1Year:
          return purchaseDate.AddYears(1);
        case ProductType.Subscription3Months:
          return purchaseDate.AddMonths(3);
        case ProductType.Subscription6Months:
          return purchaseDate.AddMonths(6);
        default:
          Debug.Log("[IAP] Unexpected product type: " + productType);
          break;
      }
      return purchaseDate;
    }

    private void SaveReceipts() {
      var str = new StringBuilder();
      foreach (var product in _products) {
        if (product.Receipt == null) {
          continue;
        }

        // Each entry becomes id#receipt@; for example, two products give a#r1@b#r2@.
        str.Append(product.Id).Append(KeyValueDelimiter).Append(product.Receipt).Append(PairDelimiter);
      }
      Debug.Log("[IAP] Saving receipts: " + str);
      PlayerPrefs.SetString(ReceiptsKey, str.ToString());
      PlayerPrefs.Save();
    }

    private void LoadReceipts() {
      if (!PlayerPrefs.HasKey(ReceiptsKey)) {
        return;
      }

      var data = PlayerPrefs.GetString(ReceiptsKey);
      Debug.Log("[IAP] Loading receipts: " + data);
      // RemoveEmptyEntries discards the empty piece after the trailing @; a stored empty string
      // yields no pairs.
      var pairs = data.Split(new[] {PairDelimiter}, StringSplitOptions.RemoveEmptyEntries);

      foreach (string pair in pairs) {
        var tokens = pair.Split(new[] {KeyValueDelimiter}, StringSplitOptions.None);
        // Ids with no matching product are ignored, and a later pair for the same id overwrites an
        // earlier one.
        var product = _products.FirstOrDefault(p => p.Id == tokens[0]);
        if (product != null) {
          product.Receipt = tokens[1];
        }
      }
    }
  }
}
