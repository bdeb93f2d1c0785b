using DRARITEC.DormeNo.SpawnPoints;

namespace DRARITEC.DormeNo
{
    /// <summary>
    /// Separate type for its own spawn point; all behaviour comes from CustomSpawnPoint.
    /// </summary>
    public class VyuskaSpawnPoint : CustomSpawnPoint
    {
        
    }
}
