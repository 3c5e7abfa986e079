using Newtonsoft.Json;
using System.IO;

namespace SOLTETEC.LinkedIn.BusinessServices.Common
{
    /// <summary>
    /// This class contains utility methods.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Returns a deserialized object from a given json file path.
        /// </summary>
        /// <typeparam name="T">Any model which needs to be converted from json to object.</typeparam>
        /// <param name="filePath">The file path.</param>
        /// <returns>Returns deserialized object from json file.</returns>
        public static T GetObjectFromJson<T>(string filePath)
        {
            // The path is resolved against the application's base directory, not the current
            // working directory; a rooted filePath replaces the base entirely. A missing file
            // throws.
            using (var r = new StreamReader(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, filePath)))
            {
                // Empty file content deserialises to default(T).
                return JsonConvert.DeserializeObject<T>(r.ReadToEnd());
            }
        }
    }
}
