/*
 * Callbacks that deliver an integer result for two permission requests.
 */
namespace AppodealAds.Unity.Common {
    public interface IPermissionGrantedListener {
        void writeExternalStorageResponse (int result);
        void accessCoarseLocationResponse (int result);
    }
}
