/*
 * Contract each route implements: handle a request, then report through the callback.
 */
namespace PixelPointInterface.Routes
{
    interface RouteInterface
    {
        void processRequest(Request request, Interpreter.RouteCallback callback);
    }
}
