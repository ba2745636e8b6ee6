/*
 * Wraps any value so that Json.NET serializes it as an object with a single error property.
 */
using Newtonsoft.Json;

namespace PixelPointInterface
{
    class Error
    {
        [JsonProperty("error")]
        private object _error;

        public Error(object error)
        {
            _error = error;
        }
    }
}
