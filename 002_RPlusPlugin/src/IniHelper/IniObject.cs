/*
 * Saving by file name creates or empties that file, then passes an IniPath carrying the name to
 * the path overload, which subclasses override to write content.
 */
using RPlusPlugin.IniHelper;

namespace RPlusPlugin.IniHelper
{
    public abstract class IniObject
    {
        public virtual void Save(string fileName)
        {
            System.IO.File.Open(fileName, System.IO.FileMode.Create).Close();
            IniPath iniPath = new IniPath();
            iniPath.IniFileName = fileName;
            Save(iniPath);
        }

        public virtual void Save(IniPath path)
        {
        }
    }
}
