// Stands in for Microsoft.Xna.Framework.Media: the phone's media library as a folder, with the albums
// SavedPictures/ and CameraRoll/; a picture's token is its path in the folder.
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class MediaLibrary
    {
        /// <summary>Host side: the folder of the library, MediaLibrary/ under the working directory.</summary>
        public static string Folder { get; set; } = "MediaLibrary";

        public Picture GetPictureFromToken(string token)
        {
            return new Picture(Path.Combine(Folder, token));
        }

        public Picture SavePicture(string name, Stream source)
        {
            return Save("SavedPictures", name, source);
        }

        public Picture SavePictureToCameraRoll(string name, Stream source)
        {
            return Save("CameraRoll", name, source);
        }

        private static Picture Save(string album, string name, Stream source)
        {
            string path = Path.Combine(Folder, album, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream file = File.Create(path))
            {
                source.CopyTo(file);
            }
            return new Picture(path);
        }
    }

    public sealed class Picture
    {
        private readonly string path;

        internal Picture(string path)
        {
            this.path = path;
        }

        public Stream GetImage()
        {
            return File.OpenRead(path);
        }
    }
}
