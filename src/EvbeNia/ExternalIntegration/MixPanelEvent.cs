/*
 * Carries one analytics event: a name, a property dictionary and three flags that say which
 * suppression checks to skip. The constructor fills every field, and nothing here reads or checks
 * them.
 */
using System.Collections.Generic;

namespace EvbeNia.ExternalIntegration
{
    internal struct MixPanelEvent
    {
        public string name;
        public Dictionary<string, object> properties;
        public bool ignoreMainFlag;
        public bool ignoreActiveFlag;
        public bool ignoreDisabledList;

        public MixPanelEvent(string name, Dictionary<string, object> properties, bool ignoreMainFlag,
                             bool ignoreActiveFlag, bool ignoreDisabledList)
        {
            this.name = name;
            this.properties = properties;
            this.ignoreActiveFlag = ignoreActiveFlag;
            this.ignoreDisabledList = ignoreDisabledList;
            this.ignoreMainFlag = ignoreMainFlag;
        }
    }
}
