/*
 * Builds an INI document as a list of IniSection children, either from content handed to a
 * constructor or by reading a file. Load calls RPlusPluginHelper.GetProfileEntry three ways: with
 * a null section for the section names, with a null key for each section's keys, and with section
 * and key for each value. The results are turned into IniSection and IniEntry objects and passed
 * through the container's Add.
 */
using System.Collections.Generic;
using System.Linq;

using RPlusPluginCommon.Implements;

namespace RPlusPlugin.IniHelper
{
    public class IniDocument
    : IniContainer<IniSection>
    {

        public IniDocument(object content)
        {
            Add(content);
        }

        public IniDocument(params object[] contents)
        {
            Add(contents);
        }


        public IEnumerable<IniSection> Sections()
        {
            return new ConstantEnumerable<IniSection>(Elements);
        }

        public IniSection Section(string name)
        {
            // Returns the first section with that exact name, or null when none matches.
            return Elements.Where(u => u.Name == name).FirstOrDefault();
        }


        public static IniDocument Load(string fileName)
        {
            var sectionNames = RPlusPluginHelper.GetProfileEntry(null, null, null, fileName);

            // The query is lazy and runs when the constructor's Add enumerates it. Each section
            // name costs one call for its keys, and each key one more for its value. First()
            // throws if a key's value sequence is empty.
            var sections = sectionNames.Select(u =>
                new IniSection(
                    u,
                    (object)RPlusPluginHelper.GetProfileEntry(u, null, null, fileName)
                        .Select(v => new IniEntry()
                        {
                            Key = v,
                            Value = RPlusPluginHelper.GetProfileEntry(u, v, null, fileName).First(),
                        })
                )
            );


            // Passed as a single object, so Add(object) flattens the section sequence into the
            // document.
            return new IniDocument((object)sections);
        }

    } // class IniDocument


} // namespace RPlusPlugin.IniHelper
