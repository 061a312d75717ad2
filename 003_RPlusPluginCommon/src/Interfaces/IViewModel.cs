/*
 * Contract for a plugin page's view model. It covers the commit, default and help actions, a check
 * on whether commit is allowed, and the command bindings it adds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using RPlusPluginCommon.Structs;

namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 视图模型
    /// </summary>
    public interface IViewModel
    {
        void DoCommit();
        void DoDefault();
        void DoHelp();

        Boolean CanDoCommit();

        IEnumerable<CommandBinding> Commandbinds { get; }
    }
}
