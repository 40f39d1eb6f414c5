/*
 * Provides one lazily created facade, built under the "GameManager" name, whose InitEngine maps
 * four message names to command types; StartUp sends the "StartUp" message and then calls
 * RemoveMultiCommand for that name.
 */
using BelmeRio;


namespace BelmeRio
{
    public class AppFacade : Facade
    {
        private static AppFacade _instance;

        public AppFacade() : base("GameManager")
        {

        }

        public static AppFacade Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new AppFacade();
                return _instance;
            }
        }

        override protected void InitEngine(IMessageDispatcher dispatcher = null)
        {
            // The dispatcher argument, possibly null, goes straight to the base setup before any
            // command is registered.
            base.InitEngine(dispatcher);
            RegisterCommand("StartUp", typeof(StartUpCommand));
            RegisterCommand("StartFirst", typeof(StartFirstCommand));
            RegisterCommand("StartGame", typeof(StartGameCommand));
            RegisterCommand("StartLogin", typeof(StartLoginCommand));
        }  
        public void StartUp()
        {
            SendMessageCommand("StartUp", null);
            RemoveMultiCommand("StartUp");
        }
    }
}
