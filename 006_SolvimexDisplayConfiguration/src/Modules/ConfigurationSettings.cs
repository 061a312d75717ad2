/*
 * Plugs the display module into the configuration framework as a plugin that asks for the
 * NonVolatile stage for everything it applies. Capturing yields an empty ConfigData.
 */
using System;
using Solvimex.Utility.Configuration;
using Solvimex.Utility.Misc;

namespace Solvimex.Display.Configuration.Modules
{
    public class ConfigurationSettings : IConfigModulePlugin , Utility.Configuration.IConfigPlugin<Utility.Configuration.ConfigData>
    {

        public ConfigData CaptureConf()
        {
            ConfigData data = new ConfigData();
  
            return data;
        }

        /// <summary>
        /// Only the NonVolatile stage is handled. A file URI's local path is loaded as ConfigData,
        /// and a null result or a logged exception gives false, a successful load true. A non-file
        /// URI and an empty URI also end in false.
        /// </summary>
        public bool DoConf(ConfigData data, ApplyStage stage)
        {
            if (stage != ApplyStage.NonVolatile)
            {
                return false;
            }

            string uri = Utility.Configuration.ConfigData.ExpandSourceUri(data.SourceUri);
            if(!string.IsNullOrEmpty(uri))
            {
                Uri target = new Uri(uri);
                if (target.IsFile)
                {
                    try
                    {
                        ConfigData resetdata = Utility.BaseType.XMLSerializable<ConfigData>.LoadFromXMLFile(target.LocalPath);
                        if (resetdata == null)
                        {
                            return false;
                        }
                        return true;
                    }
                    catch (Exception e)
                    {
                        LogHelper.Write(e.Message);
                        return false;
                    }
                }
            }
            
            return false;
        }

        public ApplyStage GetRequireStage(ConfigData data)
        {
           return ApplyStage.NonVolatile;
        }

        public string Name
        {
            get { return "ConfigurationSettings"; }
        }

        public ApplyStage NonVolatileStage
        {
            get { return ApplyStage.NonVolatile; }
        }

        public ApplyStage VolatileStage
        {
            get { return ApplyStage.Volatile; }
        }
    }

}
