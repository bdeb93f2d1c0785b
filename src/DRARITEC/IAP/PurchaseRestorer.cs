/*
 * Combines the outcomes of one restore. It keeps the ids whose validations are still running and a
 * success flag that any failure turns false. Each time the native restore reports or a validation
 * finishes, it raises RestoreFinsihed with that flag, but only if no ids remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DRARITEC.IAP
{
    internal class PurchaseRestorer
    {
        private bool _success = true;
        /// <summary>
        /// Remove drops one occurrence, so an id registered twice must finish twice before the list
        /// is empty.
        /// </summary>
        private readonly List<string> _productsToRestore = new List<string>();

        public PurchaseRestorer()
        {
        }

        /// <summary>
        /// A failed native restore makes the overall result false, even if every validation
        /// succeeds.
        /// </summary>
        public void OnTransactionsRestored(bool success)
        {
            if (!success)
            {
                _success = false;
            }

            FireRestoreFinishedIfNeeded();
        }

        public void PurchaseValidationStarted(IProduct product)
        {
            _productsToRestore.Add(product.Id);
        }

        public void PurchaseValidationFinished(IProduct product, bool success)
        {
            _productsToRestore.Remove(product.Id);
            if (!success)
            {
                _success = false;
            }

            FireRestoreFinishedIfNeeded();
        }

        /// <summary>
        /// The event can fire whenever the list is empty at one of these calls; IAPManager
        /// unsubscribes on the first firing.
        /// </summary>
        private void FireRestoreFinishedIfNeeded()
        {
            if (_productsToRestore.Any())
            {
                return;
            }

            var handler = RestoreFinsihed;
            if (handler != null)
            {
                handler(_success);
            }
        }

        public event Action<bool> RestoreFinsihed;
    }
}
