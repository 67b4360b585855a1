using System.Reflection;
using Xunit;
using Xunit.Sdk;

// Mono's libgdiplus and Windows Forms bear no two tests at a time: the tests run one after another
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZbeP1Win.Tests.Forms
{
	/// <summary>
	/// Closes after each test of the class what the test left open, also when it failed.
	/// </summary>
	internal sealed class ClosesWindowsAttribute : BeforeAfterTestAttribute
	{
		/// <summary>
		/// Runs after every test of the class, also a failed one, so no timer or window of it
		/// reaches the next test.
		/// </summary>
		public override void After(MethodInfo methodUnderTest)
		{
			ShownForm.CloseAll();
		}
	}
}
