using System.Reflection;
using Xunit.Sdk;

namespace ZbeP1Win.Tests.Forms
{
	/// <summary>
	/// Closes after each test of the class what the test left open, also when it failed.
	/// </summary>
	internal sealed class ClosesWindowsAttribute : BeforeAfterTestAttribute
	{
		public override void After(MethodInfo methodUnderTest)
		{
			ShownForm.CloseAll();
		}
	}
}
