/*
 * Handles order requests by passing the request's data, as text, to ProcessRequest on a new
 * PixPosTransClass and returning its string result through the callback.
 */
using System;
using PixelPointInterface;
using PixelPointInterface.Routes;

namespace PixelPointInterface.Routes
{
    class Order : RouteInterface
    {
        public void processRequest(Request request, Interpreter.RouteCallback callback)
        {
            try
            {
                // call PixelPoint interface
                pixelpoint.PixPosTransClass ppt = new pixelpoint.PixPosTransClass();

                // get the XML string
                string xmlString = request.data.ToString();

                // process the request
                string response = ppt.ProcessRequest(xmlString);

                // send response to callback
                callback(null, response);
            }
            catch (Exception e)
            {
                callback(e.ToString());
            }

        }

        public static readonly Order Instance = new Order();
    }
}
