namespace MelriNo
{
	/// <summary>
	/// Streaming formats of strings read and written by BufferReaderClass and BufferWriterClass.
	/// The named formats of the device protocols are aliases of the core formats.
	/// </summary>
	public enum StringStreamingEnum
	{
		/// <summary>7 bit encoded length followed by UTF-8 characters</summary>
		Var8,
		/// <summary>Int32 count, UTF-16 characters, terminating zero and padding</summary>
		Flex16,
		/// <summary>fixed number of UTF-16 characters</summary>
		Fix16,
		/// <summary>8 bit characters ended by zero</summary>
		Terminated8,
		/// <summary>8 bit characters without terminating zero</summary>
		Unterminated8,
		/// <summary>fixed number of 8 bit characters, ended by zero</summary>
		TerminatedPadded8,
		/// <summary>fixed number of 8 bit characters, padded with zeros</summary>
		UnterminatedPadded8,

		/// <summary>
		/// An alias has the same value as its core format, so once assigned it cannot be told apart
		/// from it. Switch cases on two names of one value do not compile, and ToString may return
		/// any of the names sharing a value.
		/// </summary>
		Raw = UnterminatedPadded8,
		Guess = Terminated8,
		FixedBinary = Unterminated8,
		FixedText = Terminated8,
		AsciiCompact = UnterminatedPadded8,
		PrefixedShortLengthNoEnding = UnterminatedPadded8,
		PrefixedByteLengthWithEnding = UnterminatedPadded8,
		ReadNonePaddingChars = UnterminatedPadded8,
		ReadNoneZeroChars = Unterminated8,
		ReadNoneZeroCharsAtEnd = TerminatedPadded8,
		FixedLength = Terminated8,
		FixedLengthLocalized = TerminatedPadded8,
		Text = UnterminatedPadded8,
		Fixed = UnterminatedPadded8,
		Compressed = Terminated8,
		StringAsciiNullTerminated = Terminated8,
		UnicodeMax1Length = Terminated8,
		SsEmbedSpaces = UnterminatedPadded8
	}
}
