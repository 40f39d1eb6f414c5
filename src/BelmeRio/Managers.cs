/*
 * Four empty components with no state or behaviour beyond BaseManager.
 */
namespace BelmeRio
{
    // 以下管理器由StartUpCommand添加，可通过LuaHelper按名字取得
    public class GameManager : BaseManager
    {
    }

    public class GameSceneManager : BaseManager
    {
    }

    public class ConfigManager : BaseManager
    {
    }

    public class SoundManager : BaseManager
    {
    }
}
