/*
 * Service whose PerformAction passes a fixed string to WillUse.FooBar and returns a constant,
 * ignoring its argument.
 */
using System;
using Pelvavik.AppServer.cOne.Service;

namespace ComponentB {
	public class Consumer : AbstractService, IConsumer {

		#region references
		public ComponentA.IWillUse WillUse { get; set; }
		public ComponentC.IDoStuff DoStuff { get; set; }
		#endregion

		public string PerformAction(String doing) {
			// WillUse must be assigned before this call.
			WillUse.FooBar("Hallo");

			return "performed";
		}

	}
}
