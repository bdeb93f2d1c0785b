namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Data for a step that takes the active character out of the location to Location, at
    /// Portal.
    /// </summary>
    public class ExitFromLocationStep : QuestStepData
    {
        public Locations Location;
        public Portals Portal;
    }
}
