/*
 * Prints the argument, stamps it with the local current time and returns it as a prefixed string.
 */
using System;
using Pelvavik.AppServer.cOne.Service;
using log4net;

namespace ComponentC
{
    public class DoStuff: AbstractService, IDoStuff
    {
        private static ILog logger = LogManager.GetLogger(typeof(DoStuff));
        public string Foo(SomeBusinessObject bar)
        {
            Console.WriteLine("Called ComponentC.DoStuff({0})", bar);
            // A null argument fails here, after the console line is written.
            bar.Timestamp = DateTime.Now;
            return "DoneStuff->" + bar;
        }
    }
}
