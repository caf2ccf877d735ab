// Stand-in for GenLib, the maker's library, which can't be had: GenLib.Utils and
// GenLib.Serialization, with only the members this program calls.
using System;

namespace GenLib.Serialization
{
}

namespace GenLib.Utils
{
    /// <summary>
    /// Writes a timestamped line with level, source and message to the console.
    /// </summary>
    public static class Logger
    {
        public static void Debug( string source, string message ) => Write( "DEBUG", source, message );

        public static void Debug( string source, string format, params object[] args ) => Write( "DEBUG", source, string.Format( format, args ) );

        public static void Info( string source, string message ) => Write( "INFO", source, message );

        public static void Warn( string source, string message ) => Write( "WARN", source, message );

        public static void Error( string source, string message ) => Write( "ERROR", source, message );

        static void Write( string level, string source, string message )
        {
            Console.WriteLine( $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} [{source}] {message}" );
        }
    }

    public static class Shared
    {
        public static Exception FindInnerMostException( Exception ex )
        {
            while( ex.InnerException != null )
                ex = ex.InnerException;

            return ex;
        }
    }

    /// <summary>
    /// Stands in for an analytics service: an event is only logged.
    /// </summary>
    public static class CrashReporter
    {
        public static void TrackEvent( string name ) => Logger.Info( "CrashReporter", $"Event: {name}" );
    }
}
