/*
 * Loads a plugin DLL from a "ResolutionPlus" folder next to this assembly and finds the type named
 * RPlusPluginViewModelInstance by reflection. It reads that type's static Instance property and
 * caches the result as this wrapper's view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using Solvimex.Utility.Configuration;
namespace RPlusPluginWapper
{
    public class RPlusPluginWapper : IItemViewModelInstance
    {
        public IItemViewModel Instance
        {
            get
            {
                // The lookup runs only while Model is null, so later reads return the cached
                // object.
                if (Model == null)
                {
                    String Path = Assembly.GetExecutingAssembly().Location;
                    Path = System.IO.Path.GetDirectoryName(Path);
                    Path = System.IO.Path.Combine(Path, @"ResolutionPlus\RPlusPlugin.dll");
                    Assembly Widget_Assembly = Assembly.LoadFrom(Path);
                    IEnumerable<Type> Types = Widget_Assembly.GetTypes() as IEnumerable<Type>;
                    // FirstOrDefault gives null when no type has this name, so the next line
                    // throws.
                    Type InheritType = Types.Where<Type>(u => u.Name == "RPlusPluginViewModelInstance").FirstOrDefault();
                    PropertyInfo ClassProperty = InheritType.GetProperty("Instance");
                    MethodInfo methodInfo = ClassProperty.GetGetMethod();
                    // Invoking with a null target works only because Instance is static. If "as"
                    // yields null, Model stays null and the next read reloads.
                    IItemViewModel Temp = methodInfo.Invoke(null, new Object[] { }) as IItemViewModel;
                    Model = Temp;
                }
                return this.Model;
            }
        }
        /// <summary>
        /// ViewModelInstance
        /// </summary>
        private IItemViewModel Model = null;
    }
}
