/*
 * Handles test requests by sending a fixed XML request to a new PixPosTransClass and returning its
 * reply; the request's own data is ignored.
 */
using System;
using PixelPointInterface;
using PixelPointInterface.Routes;

namespace PixelPointInterface.Routes
{
    class Test : RouteInterface
    {
        public void processRequest(Request request, Interpreter.RouteCallback callback)
        {
            try
            {
                // call PixelPoint interface
                pixelpoint.PixPosTransClass ppt = new pixelpoint.PixPosTransClass();

                // create request
                string xmlString = "<Request><RequestType>33554432</RequestType></Request>";

                // process the request
                string response = ppt.ProcessRequest(xmlString);

                // send response to callback
                callback(null, response);
            }
            catch (Exception e)
            {
                // The error goes in the callback's first argument, so Interpreter writes success
                // false with the exception text as data.
                callback(e.ToString());
            }

        }

        public static readonly Test Instance = new Test();
    }
}
