/*
 * Abstracts the current UTC time for the purchase code.
 */
using System;

namespace DRARITEC.IAP {
    public interface ITimeProvider {
        DateTime GetUtcNow();
    }
}
