/*
 * Exception type for purchase errors, offering the three standard exception constructors.
 */
using System;

namespace DRARITEC.IAP {
  public class IAPException : Exception {
    public IAPException() {
    }

    public IAPException(string message) : base(message) {
    }

    public IAPException(string message, Exception innerException) : base(message, innerException) {
    }
  }
}
