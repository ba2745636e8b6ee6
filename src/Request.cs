/*
 * Shape of one JSON request line, filled by Json.NET. A missing timeout stays 0 so the default
 * applies, and type is compared case-sensitively against the constants.
 */
using System;
using Newtonsoft.Json;

namespace PixelPointInterface
{
    class Request
    {
        public const String OrderRequestType = "order";
        public const String InfoRequestType = "info";
        public const String TestRequestType = "test";
        public const String ExitRequestType = "exit";

        public String sequenceId;
        public String type;
        public object data;
        [JsonProperty(Required = Required.Default)]
        public int timeout;
    }
}
