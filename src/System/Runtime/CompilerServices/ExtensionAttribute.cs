namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Runtime attribute needed for extension method support.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
    public sealed class ExtensionAttribute : Attribute
	{
		// Default constructor
		public ExtensionAttribute()
		{}
	}
}
