/*
 * Data-only quest step holding three statistics strings, each defaulting to empty.
 */
namespace DRARITEC.DormeNo.Quest
{
  public class StatisticStep : QuestStepData
  {
    public string Category = string.Empty;
    public string Event = string.Empty;
    public string Action = string.Empty;
  }
}
