/*
 * Entry point of a settings page: the host creates it by its parameterless constructor and takes
 * the page's view model from Instance.
 */
namespace Solvimex.Utility.Configuration
{
    /// <summary>
    /// 設定項目 ViewModel の実体を返す
    /// </summary>
    public interface IItemViewModelInstance
    {
        IItemViewModel Instance { get; }
    }
}
