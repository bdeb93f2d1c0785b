/*
 * Serializable data holders for a transaction (identifier, date, receipt) and its nested payment
 * (product identifier, request data, quantity, application username); neither has any behaviour.
 */
using System;

namespace UnityEngine.Purchasing
{
    [Serializable]
    public class IOSSKTransaction
    {
        public string transactionIdentifier;
        public double transactionDate;
        public string transactionReceipt;
        /// <summary>
        /// Holds the IOSSKTransactionPayment declared below.
        /// </summary>
        public IOSSKTransactionPayment payment;
    }

    [Serializable]
    public class IOSSKTransactionPayment
    {
        public string productIdentifier;
        public string requestData;
        public int quantity;
        public string applicationUsername;
    }
}
