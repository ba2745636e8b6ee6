/*
 * Reads JSON requests line by line from standard input, sends each to the route for its type, and
 * writes one JSON Response per request to standard output. route starts a one-shot timer beside
 * the handler. The shown handlers call back synchronously, so lines are handled one at a time, and
 * a request that overruns its timeout gets an error response and ends the process.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Timers;

namespace PixelPointInterface
{
    class Interpreter
    {
        private const int DEFAULT_TIMEOUT = 40000; // 40 seconds

        public delegate void RouteCallback(Object error, Object data = null);

        private static void route(Request request, RouteCallback callback)
        {
            // timeout handler
            // Set by whichever of the timer or the route reports first; the other then writes nothing.
            int reported = 0;
            // A positive request timeout in milliseconds overrides the 40 s default; zero or a
            // negative value falls back to it.
            int timeout = DEFAULT_TIMEOUT;

            if(request.timeout > 0)
            {
                timeout = request.timeout;
            }

            Timer timer = new Timer();
            timer.AutoReset = false;
            timer.Interval = timeout;

            // Runs on a thread-pool thread, so the Interlocked flag is what keeps it from writing
            // after the route has already answered.
            timer.Elapsed += (sender, e) =>
            {
                if (System.Threading.Interlocked.Exchange(ref reported, 1) == 1)
                {
                    return;
                }

                callback.Invoke("No response from PixelPoint.");

                Environment.Exit(0);
            };

            // Handlers get this wrapper instead of callback, so their answer is written only if
            // the timer has not reported first.
            RouteCallback timeoutCallback = (error, data) => {
                if(System.Threading.Interlocked.Exchange(ref reported, 1) == 0) // the timer has not reported
                {
                    timer.Stop(); // kill the timer because we're done with it
                    callback.Invoke(error, data);
                }
            };

            // start the timer
            timer.Start();

            // determine route to take
            switch (request.type)
            {
                case Request.OrderRequestType:
                    Routes.Order.Instance.processRequest(request, timeoutCallback);
                    break;
                case Request.InfoRequestType:
                    Routes.Info.Instance.processRequest(request, timeoutCallback);
                    break;
                case Request.TestRequestType:
                    Routes.Test.Instance.processRequest(request, timeoutCallback);
                    break;
                // Exit, unknown types and a null type all end the process, since a null string
                // matches no case and falls to default.
                case Request.ExitRequestType:
                default:
                    Environment.Exit(0);
                    break;
            } 
        }
        
        private static void writeToConsoleOutput(Response response)
        {
            Console.WriteLine(JsonConvert.SerializeObject(response));
        }

        private static void parseConsoleInput(String input)
        {
            try
            {
                // Invalid JSON throws and is reported as an Error line. The sequenceId is echoed
                // in the Response so the caller can pair each answer with its request.
                Request request = JsonConvert.DeserializeObject<Request>(input);

                route(request, (error, data) =>
                {
                    if (error != null)
                    {
                        writeToConsoleOutput(new Response(request.sequenceId, false, error));
                    }
                    else
                    {
                        writeToConsoleOutput(new Response(request.sequenceId, true, data));
                    }
                });
            }
            catch (Exception e)
            {
                Console.WriteLine(JsonConvert.SerializeObject(new Error(e.ToString())));
            }
        }

        public static void readFromConsoleInput()
        {
            Boolean keepReading = true;

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            while (keepReading)
            {
                string line = Console.ReadLine();

                if(line != null)
                {
                    parseConsoleInput(line);
                }       
            }
        }
    }
}
