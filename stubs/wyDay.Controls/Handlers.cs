// Stand-in for the wyDay AutomaticUpdater library (not served by any package registry): see AutomaticUpdaterBackend.cs.
namespace wyDay.Controls
{
	public delegate void SuccessHandler(object sender, SuccessArgs e);

	public delegate void FailHandler(object sender, FailArgs e);

	public delegate void BeforeHandler(object sender, BeforeArgs e);

	public delegate void UpdateProgressChanged(object sender, int progress);
}
