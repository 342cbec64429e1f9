/*
 * The framework's enums: the AssetManager queue a load goes into, where a pool's prefab is loaded
 * from, and the level of a console log line.
 */
namespace Base
{
    public enum AssetPriorityLevel
    {
        High,
        Low,
    }

    public enum AssetType
    {
        Resources,
        Bundle,
    }

    public enum LogLevel
    {
        OFF,
        INFO,
        WARNING,
        ERROR,
    }
}
