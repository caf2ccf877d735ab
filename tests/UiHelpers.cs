/*
 * Supports tests that run WinForms code on the test thread and fetch files over HTTP. Ui pumps
 * window messages until a condition holds, reacts to windows opened inside modal loops through a
 * timer, and finds controls by name. LocalHttpServer answers requests from its Files map on a
 * random local port and records each requested path for later assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace WeighbridgeModule.Tests
{
    /// <summary>
    /// Pumps the window messages of the test's thread, as Application.Run would, and answers the
    /// modal windows that a test opens.
    /// </summary>
    static class Ui
    {
        public static void WaitFor( Func<bool> done )
        {
            // After 20 seconds the assertion fails, so a condition that never holds ends the test
            // instead of hanging it.
            var until = DateTime.Now.AddSeconds( 20 );
            while( !done() )
            {
                Assert.True( DateTime.Now < until, "timed out" );
                // Processes pending messages, such as timer ticks, that the condition may depend
                // on; the sleep keeps the loop from spinning.
                Application.DoEvents();
                Thread.Sleep( 20 );
            }
        }

        /// <summary>
        /// Calls handle with each newly opened window of type T while a modal loop runs, until it
        /// returns true.
        /// </summary>
        public static void WhenShown<T>( Func<T, bool> handle ) where T : Form
        {
            // A WinForms timer ticks through the thread's message loop, so it still fires while a
            // modal ShowDialog loop blocks the caller.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += ( s, e ) =>
            {
                // handle may receive the same form on several ticks; returning false keeps the
                // timer running.
                var form = Application.OpenForms.OfType<T>().LastOrDefault( f => f.Visible );
                if( form != null && handle( form ) )
                    timer.Dispose();
            };
            timer.Start();
        }

        /// <summary>
        /// Searches all descendants; Single throws unless exactly one control has the name.
        /// </summary>
        public static T Find<T>( Control parent, string name ) where T : Control => (T)parent.Controls.Find( name, true ).Single();
    }

    /// <summary>
    /// Serves the given files on 127.0.0.1 and counts the requests.
    /// </summary>
    sealed class LocalHttpServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();

        public List<string> Requests { get; } = new List<string>();

        public string Address { get; }

        public LocalHttpServer()
        {
            // The upper bound is exclusive, so the port lies between 20000 and 39999.
            int port = new Random().Next( 20000, 40000 );
            Address = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add( Address );
            listener.Start();
            // Serve runs on the thread pool and handles one request at a time.
            Task.Run( Serve );
        }

        async Task Serve()
        {
            while( listener.IsListening )
            {
                var context = await listener.GetContextAsync();
                // The path without its leading slash is the key into Files.
                string name = context.Request.Url.AbsolutePath.TrimStart( '/' );
                // The lock guards the list because Serve adds to it from a pool thread.
                lock( Requests )
                    Requests.Add( name );

                if( Files.TryGetValue( name, out byte[] data ) )
                    context.Response.OutputStream.Write( data, 0, data.Length );
                else
                    context.Response.StatusCode = 404;

                // A name missing from Files still gets a response, with status 404 and no body.
                context.Response.Close();
            }
        }

        /// <summary>
        /// Encodes a blank 8 by 8 bitmap as PNG bytes that can be served as an image file.
        /// </summary>
        public static byte[] Png()
        {
            using( var bitmap = new System.Drawing.Bitmap( 8, 8 ) )
            using( var stream = new MemoryStream() )
            {
                bitmap.Save( stream, System.Drawing.Imaging.ImageFormat.Png );
                return stream.ToArray();
            }
        }

        public void Dispose() => listener.Close();
    }
}
