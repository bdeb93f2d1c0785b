/*
 * Supplies the current time from the system UTC clock.
 */
using System;

namespace DRARITEC.IAP {
  internal class DefaultTimeProvider : ITimeProvider {
    public DateTime GetUtcNow() {
      return DateTime.UtcNow;
    }
  }
}
