/*
 * A property/value test against a parameter dictionary that fails only when the property is
 * present with a different value; a missing property counts as a match.
 */
using System.Collections.Generic;

namespace RPlusPlugin.Settings
{
    public class Condition
    {
        public string Property { get; set; }
        public string Value { get; set; }

        public bool IsFit(IDictionary<string, string> param)
        {
            string paramValue = null;
            bool existsProperty = param.TryGetValue(Property, out paramValue);

            // The comparison is exact. With Property "mode" and Value "a", {mode: "b"} gives
            // false, while {mode: "a"} and an empty dictionary give true.
            if (existsProperty && Value != paramValue)
            {
                return false;
            }

            return true;
        }
    }
}
