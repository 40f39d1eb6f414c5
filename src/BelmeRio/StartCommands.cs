/*
 * Each command passes its message body to the Lua global of its name through Util.CallMethod with
 * module "_G". A missing Lua function makes the call return null, and nothing else happens.
 */
namespace BelmeRio
{
    /// <summary>
    /// 以下命令都调用Lua里同名的全局函数，并把消息体传过去
    /// </summary>
    public class StartFirstCommand : ControllerCommand
    {
        public override void Execute(object body)
        {
            Util.CallMethod("_G", "StartFirst", body);
        }
    }

    public class StartLoginCommand : ControllerCommand
    {
        public override void Execute(object body)
        {
            Util.CallMethod("_G", "StartLogin", body);
        }
    }

    public class StartGameCommand : ControllerCommand
    {
        public override void Execute(object body)
        {
            Util.CallMethod("_G", "StartGame", body);
        }
    }
}
