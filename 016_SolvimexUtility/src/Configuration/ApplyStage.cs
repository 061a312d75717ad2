/*
 * The stages at which a module's settings take effect, combined as flags. Volatile settings are
 * applied again at every logon, NonVolatile ones are kept by the system once applied. Stage1 to
 * Stage3 are the ordered steps of a module that applies in several steps; Stage1 carries Session
 * because its changes (the system DPI and the one-scale-for-all-displays switch) take effect only
 * in a new session, so a commit that ran Stage1 makes the host offer to log off.
 */
using System;

namespace Solvimex.Utility.Configuration
{
    /// <summary>
    /// 設定の適用ステージ
    /// </summary>
    [Flags]
    public enum ApplyStage
    {
        None = 0x00,
        Volatile = 0x01,
        NonVolatile = 0x02,
        /// <summary>
        /// 反映にサインアウト (新しいセッション) が必要
        /// </summary>
        Session = 0x04,
        Stage1 = 0x10 | Session,
        Stage2 = 0x20,
        Stage3 = 0x40,
    }
}
