namespace MelriNo.Io
{
	/// <summary>
	/// Writes an object's XML tree through the given writer.
	/// </summary>
	public delegate void XmlWriteDelegate(XmlWriterClass writer);
}
