/*
 * A service that logs its input, builds a sample business object, passes it to an injected
 * IDoStuff and prints the result.
 */
using System;
using System.ComponentModel.Composition;

using Pelvavik.AppServer;
using ComponentC;

namespace ComponentA
{
    public class WillUse : Pelvavik.AppServer.cOne.Service.AbstractService, IWillUse
    {
        private IDoStuff injected;

        /// <summary>
        /// Must be set before FooBar runs, since FooBar calls Foo on it without a null check.
        /// </summary>
        public IDoStuff Others { get => injected; set => injected = value; }
        
        public string FooBar(string two)
        {
            Console.WriteLine("Called ComponentA.WillUse({0})", two);

            SomeBusinessObject value = new SomeBusinessObject
            {
                Name = "test",
                Timestamp = DateTime.Now
            };

            Console.WriteLine("Calling ComponentC.IDoStuff({0})", value);

            Console.WriteLine(Others.Foo(value));

            // The reply is fixed and does not depend on the input or on Foo's result.
            return "WillUse->***";
        }
    }
}
