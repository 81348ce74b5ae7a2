using System;
using ZENRILIO.Generics;

namespace ZENRILIO.Helpers
{
    public class AppHelper : Singleton<AppHelper>
    {
        /// <summary>
        /// The folder the running program was loaded from; settings files and logs live beside it.
        /// </summary>
        public string GetAppPath()
        {
            return AppContext.BaseDirectory;
        }
    }
}
