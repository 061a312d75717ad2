/*
 * A module's settings as a plugin of the configuration store: it captures its current settings as
 * data, reports which stages the data needs and applies the data at a given stage.
 */
namespace Solvimex.Utility.Configuration
{
    /// <summary>
    /// 設定プラグイン
    /// </summary>
    /// <typeparam name="T">設定データの型</typeparam>
    public interface IConfigPlugin<T>
    {
        string Name { get; }

        ApplyStage NonVolatileStage { get; }

        ApplyStage VolatileStage { get; }

        T CaptureConf();

        bool DoConf(T data, ApplyStage stage);

        ApplyStage GetRequireStage(T data);
    }
}
