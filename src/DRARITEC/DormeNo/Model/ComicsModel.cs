/*
 * A plain holder with one public field of the Comics enum type.
 */
namespace DRARITEC.DormeNo.Model
{
    public class ComicsModel
    {
        public Comics ComicsType;
    }
}
