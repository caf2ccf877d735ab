using System;
using System.IO;
using WeighbridgeModule.Repository;
using Xunit;

namespace WeighbridgeModule.Tests
{
    /// <summary>
    /// Each test gets the program's settings and a new database in a folder of its own.
    /// </summary>
    public abstract class TempDatabase : IDisposable
    {
        protected TempDatabase()
        {
            Program.LoadSettings();
            Program.AppDataPath = Path.Combine( Path.GetTempPath(), "wbtest-" + Guid.NewGuid().ToString( "N" ) );
            Assert.True( SQLiteDb.Init() );
        }

        public virtual void Dispose()
        {
            SQLiteDb.Close();
            Directory.Delete( Program.AppDataPath, true );
        }
    }
}
