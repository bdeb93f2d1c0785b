/*
 * Enumerations for analytics settings: log verbosity levels, the possible outcomes of recording an
 * event, and user gender values.
 */
using UnityEngine;

namespace Analytics
{
    public enum LogLevel {
        None,           
        CriticalOnly,   
        Debug,          
        All,            
    }

    public enum EventRecordStatus {
        Failed,
        Recorded,
        UniqueCountExceeded,
        ParamsCountExceeded,
        LogCountExceeded,
        LoggingDelayed,
    }

    public enum UserGender{
        None,
        Male,
        Female,
    }
}
