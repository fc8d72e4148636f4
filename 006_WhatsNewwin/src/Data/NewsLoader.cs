/*
 * Reads a whole news JSON file and deserializes it with the date and version converters. Any
 * failure, whether a missing file, an I/O error or malformed JSON, returns null, which callers
 * take as the cue to try the installed copy.
 */
using System;
using Newtonsoft.Json;
using WhatsNew.win.Data.JSConverter;
using System.IO;

namespace WhatsNew.win.Data
{
    class NewsLoader
    {


        public NewsLoader()
        {

        }

        public News LoadJson(string filePath)
        {
            var converters = new JsonConverter[] { new DateConverter(), new VersionConverter() };
            try
            {
                string json;
                using (var streamReader = new StreamReader(filePath))
                {
                    json = streamReader.ReadToEnd();
                }

                return JsonConvert.DeserializeObject<News>(json, converters);
            }
            catch (Exception)
            {
                // Can get an error on the JSON file if it is corrupted.
                return null;
            }
        }
    }
}
