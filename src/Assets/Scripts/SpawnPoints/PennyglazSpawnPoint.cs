/*
 * A spawn point type that takes all its behaviour from CustomSpawnPoint.
 */
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.SpawnPoints;

namespace Assets.Scripts.SpawnPoints
{
    public class PennyglazSpawnPoint : CustomSpawnPoint
    {
        
    }
}
