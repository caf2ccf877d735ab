using System;
using System.Threading.Tasks;
using GenLib.Utils;

namespace WeighbridgeModule.Utils
{
    static class TaskExtensions
    {
        static readonly string LogSource = "TaskExtensions";

        /// <summary>
        /// Lets the task run on; an exception that it ends with is logged instead of lost.
        /// </summary>
        public static async void FireAndForget( this Task task )
        {
            try
            {
                await task;
            }
            catch( Exception ex )
            {
                Logger.Error( LogSource, $"A background task failed: {ex}" );
            }
        }
    }
}
