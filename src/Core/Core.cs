using System.Diagnostics;

namespace Core
{
    public class Core
    {
        public Api Api = new Api();

        /// <summary>
        /// True while a process named osu! runs on this machine, read anew on every call.
        /// </summary>
        public bool STATUS
        {
            get { return Process.GetProcessesByName("osu!").Length > 0; }
        }
    }

    public class Api
    {
        public long DataTime;
    }
}
