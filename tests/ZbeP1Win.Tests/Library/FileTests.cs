/*
 * Checks library helpers one at a time: binary images saved to and loaded back from .bin files,
 * measurement ranges cut from the front of CSV text, caption and HTML string helpers, and
 * localization of controls through ComponentResources for a SettingsWindow that names a resource.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelriNo;
using MelriNo.Globalization;
using MelriNo.Io;
using MelriNo.ZbeP1Win;
using Xunit;

namespace ZbeP1Win.Tests.Library
{
	public class FileTests
	{
		/// <summary>
		/// Its ResourceName equals the name passed to ComponentResourceClass in the test, and its
		/// two controls start out with the texts "Ok" and "Port".
		/// </summary>
		private class SettingsWindow : ILocalizable
		{
			public readonly Button OkButton = new Button { Name = "OkButton", Text = "Ok" };

			public readonly Label PortLabel = new Label { Name = "PortLabel", Text = "Port" };

			public string ResourceName
			{
				get { return "ZbeP1Win.Tests.Library.Localize"; }
			}

			public string Id
			{
				get { return "Settings"; }
			}

			public IList GetComponents()
			{
				return new Control[] { OkButton, PortLabel };
			}
		}

		[Fact]
		public void BinaryFileIsLoadedBackAtTheGivenAddress()
		{
			BinaryDataClass image = new BinaryDataClass();
			// 64 bytes of i * 5 are wrapped to a byte (52 * 5 = 260 becomes 4) and placed at
			// 0x2000, so the image covers 0x2000 to 0x203F.
			image.FromBase64(Convert.ToBase64String(Enumerable.Range(0, 64).Select(i => (byte)(i * 5)).ToArray()), 0x2000);
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
			try
			{
				Assert.True(image.SaveToBin(new PathClass(path)));
				BinaryDataClass loaded = new BinaryDataClass();
				// Loading back at the same address lets contents, and the CRC over 0x2000 to
				// 0x203F, be compared directly.
				Assert.True(loaded.LoadFromBin(new PathClass(path), 0x2000));
				Assert.True(loaded.IsContentEqual(image));
				Assert.Equal(image.CalcCrc(0x2000, 0x203F), loaded.CalcCrc(0x2000, 0x203F));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void MeasurementRangeIsTakenFromTheFrontOfACsvLine()
		{
			string csv = "-1; 340;1; bar ;Relative;x";
			// Fields are split at ';' and trimmed: -1, 340, 1 and "bar" form the range, and the
			// span is 340 - (-1) = 341. csv is cut to what follows the four fields.
			MeasurementRangeClass range = MeasurementRangeClass.CreateFromCsv(ref csv);
			Assert.Equal(new object[] { -1, 340, 1, "bar", 341 }, new object[] { range.LowerValue, range.UpperValue, range.Decimals, range.Unit, range.Span });
			Assert.Equal("Relative;x", csv);

			// "Relative;x" yields no range: the result is null and csv is left as it was.
			Assert.Null(MeasurementRangeClass.CreateFromCsv(ref csv));
			Assert.Equal("Relative;x", csv);
		}

		[Fact]
		public void StringUtilitiesFormCaptionsAndEncodeHtml()
		{
			Assert.Equal("Pressure [bar]", StringUtilities.CaptionAndUnit("Pressure", "bar"));
			// An empty unit leaves the caption without brackets.
			Assert.Equal("Delay", StringUtilities.CaptionAndUnit("Delay", ""));
			Assert.Equal("a &lt;b&gt; &amp; &quot;c&quot; &apos;d&apos;", "a <b> & \"c\" 'd'".EncodeHtml());
			// Decoding also turns &nbsp; into a plain space.
			Assert.Equal("a <b> & \"c\" 'd' e", "a &lt;b&gt; &amp; &quot;c&quot; &apos;d&apos;&nbsp;e".DecodeHtml());
		}

		[Fact]
		public void ComponentResourcesLocalizeTheControlsOfAProvidedResource()
		{
			ComponentResourceClass resource = new ComponentResourceClass("ZbeP1Win.Tests.Library.Localize");
			SettingsWindow window = new SettingsWindow();
			// Before the resource is provided, Localize leaves the texts as they were.
			ComponentResources.Localize(window);
			Assert.Equal("Ok", window.OkButton.Text);

			ComponentResources.Provide(resource);
			ComponentResources.Localize(window);
			// The resource is removed right after localizing, and the texts already set stay on
			// the controls.
			ComponentResources.Remove(resource);

			Assert.Equal("Apply", window.OkButton.Text);
			Assert.Equal("Serial port", window.PortLabel.Text);
		}
	}
}
