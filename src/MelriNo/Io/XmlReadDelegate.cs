namespace MelriNo.Io
{
	/// <summary>
	/// Reads an object's XML tree through the given reader.
	/// </summary>
	public delegate void XmlReadDelegate(XmlReaderClass reader);
}
