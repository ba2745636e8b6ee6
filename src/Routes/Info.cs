/*
 * Handles info requests by asking a new pixelpoint.PixelPOSXClass for its system info string and
 * passing it to the callback. Any exception is passed instead as the error text.
 */
using System;
using PixelPointInterface;
using PixelPointInterface.Routes;

namespace PixelPointInterface.Routes
{
    class Info : RouteInterface
    {
        public void processRequest(Request request, Interpreter.RouteCallback callback)
        {
            try
            {
                // call PixelPoint interface
                pixelpoint.PixelPOSXClass ppi = new pixelpoint.PixelPOSXClass();

                // process the request
                string response = ppi.GetSystemInfo();

                // send response to callback
                callback(null, response);
            }
            catch (Exception e)
            {
                callback(e.ToString());
            }

        }

        /// <summary>
        /// Shared instance that Interpreter routes info requests to.
        /// </summary>
        public static readonly Info Instance = new Info();
    }
}
