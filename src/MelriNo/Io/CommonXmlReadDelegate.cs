namespace MelriNo.Io
{
	/// <summary>
	/// Reads an object's XML tree through the given common reader.
	/// </summary>
	public delegate void CommonXmlReadDelegate(CommonXmlReaderClass reader);
}
