/*
 * Connection type whose Port getter throws NotSupportedException; it adds no other members.
 */
using System;

using MelriNo.Ports;

namespace MelriNo.Dranerel.Connection {
	public sealed class TpConnectionClass : ConnectionClass
	{
		public override PortClass Port {
			get {
				throw new NotSupportedException();
			}
		}
	}
}
