using System.Collections;

namespace MelriNo.Globalization
{
	/// <summary>
	/// An object whose components ComponentResources localizes.
	/// </summary>
	public interface ILocalizable
	{
		/// <summary>
		/// name of the registered component resource
		/// </summary>
		string ResourceName { get; }

		/// <summary>
		/// id of the object within the resource
		/// </summary>
		string Id { get; }

		/// <summary>
		/// Non-generic IList: implementers choose the element types of the returned components.
		/// </summary>
		IList GetComponents();
	}
}
