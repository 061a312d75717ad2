/*
 * Marks a class as a settings module of the configuration store. It declares no members: of its
 * two implementers only one has GetSourceUri and GetDefault.
 */
namespace Solvimex.Utility.Configuration
{
    /// <summary>
    /// 設定モジュール
    /// </summary>
    public interface IConfigModulePlugin
    {
    }
}
