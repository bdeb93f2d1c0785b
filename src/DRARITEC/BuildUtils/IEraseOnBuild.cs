/*
 * Hook that lets an object erase something of its own during a build.
 */
namespace DRARITEC.BuildUtils {
    public interface IEraseOnBuild {
        void EraseOnBuild();
    }
}
