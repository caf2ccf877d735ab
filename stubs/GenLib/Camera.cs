// Stand-in for GenLib.Camera, the maker's camera library, which can't be had. A camera is a
// device, so this only fetches the JPEG that a network camera serves at its snapshot address.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace GenLib.Camera
{
    /// <summary>
    /// A picture that a camera took.
    /// </summary>
    public class Photo
    {
        public string FilePath { get; set; }
    }

    public static class SnapshotCamera
    {
        /// <summary>
        /// Takes a picture with an HTTP GET of the snapshot address, into a new file.
        /// </summary>
        public static async Task<Photo> TakePictureAsync( string snapshotUrl )
        {
            using( var client = new HttpClient { Timeout = TimeSpan.FromSeconds( 10 ) } )
            {
                byte[] data = await client.GetByteArrayAsync( snapshotUrl );
                string filePath = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString( "N" ) + ".jpg" );
                File.WriteAllBytes( filePath, data );

                return new Photo { FilePath = filePath };
            }
        }
    }
}
