/*
 * Serialized as one JSON line with sequenceId, success and data; on failure, data carries the
 * error instead of a result.
 */
using System;
using Newtonsoft.Json;

namespace PixelPointInterface
{
    class Response
    {
        [JsonProperty("sequenceId")]
        private string _sequenceId;

        [JsonProperty("success")]
        private bool _success;

        [JsonProperty("data")]
        private object _data;

        public Response(String sequenceId, Boolean success, object data)
        {
            _success = success;
            _data = data;
            _sequenceId = sequenceId;
        }
    }
}
