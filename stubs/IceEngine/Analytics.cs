// Replacement for the maker's engine library (IceEngine), which cannot be had: analytics events go to the log.
using UnityEngine;

namespace IceEngine
{
    public static class Analytics
    {
        public static void Event(string category, string action, string label)
        {
            Debug.Log("[analytics] " + category + "/" + action + "/" + label);
        }
    }
}
