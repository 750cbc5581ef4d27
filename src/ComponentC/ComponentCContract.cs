/*
 * Defines a data-contract record carrying a name and timestamp, plus a service contract whose Foo
 * turns such a record into a string.
 */
using System;
using Pelvavik.AppServer.cOne;
using Pelvavik.AppServer.cOne.Service;
using System.Runtime.Serialization;

namespace ComponentC {
    [DataContract]
    public class SomeBusinessObject {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public DateTime Timestamp { get; set; }

        public override string ToString() {
            // Timestamp is written as raw ticks rather than a formatted date, so the output does
            // not depend on culture; a null Name formats as an empty string.
            return String.Format("SomeBusinessObject({0}, {1})", Name, Timestamp.Ticks);
        }
    }

    public interface IDoStuff : IService, ILifecycleAware {
        string Foo(SomeBusinessObject bar);
    }
}
