/*
 * A serializable data holder for a product's price, price locale, identifier and localized texts,
 * with no behaviour of its own.
 */
using System;

namespace UnityEngine.Purchasing
{
    [Serializable]
    public class IOSSKProduct
    {
        public double price;
        public string priceLocale;
        public string productIdentifier;
        public string localizedDescription;
        public string localizedTitle;
    }
}
