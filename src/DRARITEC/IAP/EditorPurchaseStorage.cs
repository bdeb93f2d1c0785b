/*
 * Tracks purchase flags without a store by keeping the ids of purchased non-consumable products in
 * PlayerPrefs as a semicolon-separated list. Init copies the products and restores flags from that
 * list; each purchase or consume call sets one flag and rewrites the whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace DRARITEC.IAP {
  /// <summary>
  /// Simple purchase state storage for developer's purpose.
  /// The idea is to check IsPurchased flags on both ends, inside Unity Editor and in an actual build.
  /// </summary>
  internal class EditorPurchaseStorage : IPurchaseStorage {
    /// <summary>
    /// PlayerPrefs key of the id list; ids must not contain ';' or they split apart on reload.
    /// </summary>
    private const string Key = "TempData2";

    private List<ProductWrapper> _products;

    public void Init(ITimeProvider timeProvider, IEnumerable<ProductWrapper> products) {
      _products = products.ToList();
      SyncPurchaseState();
    }

    public void SyncPurchaseState() {
      var value = PlayerPrefs.GetString(Key, string.Empty);
      // Restoring only sets flags to true; with no stored list, every flag keeps its current
      // value.
      if (string.IsNullOrEmpty(value)) {
        Debug.Log("[IAP] Key not found");
        return;
      }

      var parts = value.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
      foreach (var id in parts) {
        var product = _products.FirstOrDefault(p => p.Id == id);
        if (product == null) {
          Debug.Log("[IAP] Product \"" + id + "\" not found");
          continue;
        }
        product.IsPurchased = true;
      }
    }

    public void ProductPurchased(ProductWrapper product) {
      product.IsPurchased = true;
      StorePurchaseState();
    }

    public void ProductConsumed(ProductWrapper product) {
      product.IsPurchased = false;
      StorePurchaseState();
    }

    private void StorePurchaseState() {
      var sb = new StringBuilder();
      foreach (var product in _products) {
        // Consumables are never written, so a purchased consumable is not restored on the next
        // Init.
        if (product.ProductType != ProductType.Consumable && product.IsPurchased) {
          sb.Append(product.Id).Append(";");
        }
      }
      PlayerPrefs.SetString(Key, sb.ToString());
      PlayerPrefs.Save();
    }
  }
}
