namespace MelriNo.Io
{
	/// <summary>
	/// How SaveToFileManagerClass treats an existing file (values of ResolveConflict); 1 (any other value) renames the new file.
	/// </summary>
	public static class ConflictResolvementEnum
	{
		/// <summary>
		/// Abort is 2, not 1, so the value 1 stays free for the rename case.
		/// </summary>
		public const int Overwrite = 0;
		public const int Abort = 2;
	}
}
