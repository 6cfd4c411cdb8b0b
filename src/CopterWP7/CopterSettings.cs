using System.IO.IsolatedStorage;
using System.IO;
using System.Xml.Serialization;

namespace Copter
{
    /// <summary>
    /// Store the settings of the game
    /// </summary>
    public class CopterSettings
    {
        private const string filename = "copter_settings.xml";
        /// <summary>
        /// XmlSerializer writes these public read-write properties; the private constant is not
        /// written.
        /// </summary>
        public int Background { get; set; }
        public int Speed { get; set; }

        /// <summary>
        /// The best distance that the user rode
        /// </summary>
        public int BestScore { get; set; }

        /// <summary>
        /// Default settings for the game first run
        /// </summary>
        public CopterSettings()
        {
            // XmlSerializer builds the object through this constructor before applying stored
            // values. A property missing from the file therefore keeps its default here.
            Background = CopterScreen.BACKGROUND_CLASSIC;
            Speed = CopterScreen.SPEED_LOW;
            BestScore = 0;
        }

        /// <summary>
        /// Store this instance to the isolated storage
        /// </summary>
        public void Save()
        {
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            // CreateFile replaces any existing file, so each save overwrites the whole settings.
            IsolatedStorageFileStream stream = storage.CreateFile(filename);
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            serializer.Serialize(stream, this);
            stream.Close();
            stream.Dispose();
        }

        /// <summary>
        /// Load the settings stored in the isolated storage. If the settings are not there we going to load the
        /// default ones.
        /// </summary>
        /// <returns>Settings for the game</returns>
        public static CopterSettings Load()
        {
            CopterSettings setting;
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            if (storage.FileExists(filename))
            {
                IsolatedStorageFileStream stream = storage.OpenFile(filename, FileMode.Open);
                XmlSerializer serializer = new XmlSerializer(typeof(CopterSettings));
                // Deserialize throws on malformed XML, and nothing here catches it, so the
                // exception reaches Initialize.
                setting = serializer.Deserialize(stream) as CopterSettings;
                stream.Close();
                stream.Dispose();
            }
            else
            {
                // On first run the defaults are returned, and nothing is written until Save is
                // called.
                setting = new CopterSettings();
            }
            return setting;
        }
    }
}
