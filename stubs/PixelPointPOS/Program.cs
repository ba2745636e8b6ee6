// Plain stand-in for the station's POS terminal application, a host program that is not on these
// machines: it stays running with the arguments it was given until it is killed, and reads and
// writes nothing.
using System.Threading;

Thread.Sleep(Timeout.Infinite);
