/*
 * Unit tests for device data parsing and statistics that run without a device or forms. They cover
 * the id line, language and text caches, a menu item's value round trip through a buffer, manual
 * command entry validation, a measured value shown without a range and the statistics of a
 * five-value series. Buffers are filled through BufferClass writers and rewound with ResetPosition
 * before they are read.
 */
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Hpg;
using MelriNo.Io;
using MelriNo.Dranerel.Device.TestBench;
using Xunit;

namespace ZbeP1Win.Tests.Device
{
	public class DeviceDataTests
	{
		[Fact]
		public void IdIsParsedFromTheSixteenCharactersOfTheDevice()
		{
			IdClass id = new IdClass();
			// The id is the 14 characters before the line end, 16 with the CR LF. A shorter id or
			// a letter other than V before the version does not parse.
			Assert.True(id.Parse("EDS810  V01.02\r\n"));
			Assert.Equal("EDS810  V01.02", id.Value);
			Assert.False(id.Parse("EDS810 V1.2\r\n"));
			Assert.False(id.Parse("EDS810  X01.02\r\n"));
		}

		[Fact]
		public void LanguageStringGivesOneTextCachePerLanguage()
		{
			TextManagerClass manager = new TextManagerClass();
			// Both ";" and ", " separate names, as the three resulting languages show.
			manager.ParseLanguageString("Deutsch;English, Français");
			Assert.Equal(new[] { "Deutsch", "English", "Français" }, manager.GetLanguageNames());

			manager.CurrentLanguageIndex = 1;
			manager.CurrentTexts.SetText(7, "Pressure");
			Assert.Null(manager.CurrentTexts.GetMissingIds(new ushort[] { 7 }));
			manager.CurrentLanguageIndex = 0;
			// Texts are kept per language, so the id set for language 1 is still missing in
			// language 0. A duplicate id is reported once, and no missing id gives null.
			Assert.Equal(new ushort[] { 7 }, manager.CurrentTexts.GetMissingIds(new ushort[] { 7, 7 }));

			manager.CurrentLanguageIndex = 2;
			manager.ParseLanguageString("Deutsch");
			// Parsing a shorter language list moves an index that no longer exists back to 0.
			Assert.Equal(0, manager.CurrentLanguageIndex);

			ushort id;
			Assert.True(TextManagerClass.TryParseId("#12", out id));
			Assert.Equal(12, id);
			Assert.False(TextManagerClass.TryParseId("Ready", out id));
		}

		[Fact]
		public void MenuItemTakesBackTheValueItShowsWithItsOffset()
		{
			HpgManagerClass manager = new HpgManagerClass();
			manager.MeasurementRanges = new[] { new MeasurementRangeClass { LowerValue = 0, UpperValue = 250000, Step = 100, Decimals = 1, Unit = "bar" } };
			BufferClass buffer = new BufferClass();
			buffer.Writer.WriteByte(0x04); // bounded normalized item
			buffer.Writer.WriteByte(0);    // range
			buffer.Writer.WriteInt32(5000); // value
			buffer.Writer.WriteInt32(100);  // offset
			buffer.Writer.WriteInt32(0);    // lower bound
			buffer.Writer.WriteInt32(10000); // upper bound
			buffer.ResetPosition();
			MenuItemClass item = MenuItemClass.CreateFromBuffer(buffer.Reader, manager);
			// The menu item shows "127.5" for the raw value 5000 with offset 100. Taking that text
			// back must yield exactly 5000 again.
			Assert.Equal("127.5", item.GetText());
			Assert.True(item.SetText("127.5"));
			BufferClass written = new BufferClass();
			item.WriteValueToBuffer(written.Writer);
			written.ResetPosition();
			Assert.Equal(5000, written.Reader.ReadInt32());
		}

		[Fact]
		public void ManualEntryWithAWrongNumberOrDataIsNotAdded()
		{
			MelriNo.Dranerel.Connection.ManualEntryHandlerClass handler = new MelriNo.Dranerel.Connection.ManualEntryHandlerClass();
			Assert.False(handler.AddListItem('+', "1x", "03", true, ""));
			Assert.False(handler.AddListItem('+', "13", "1G 22", true, ""));
			Assert.False(handler.AddListItem('+', "13", "1 x 2", false, ""));
			// Each rejected call leaves the list unchanged; only the last call, with two spaces
			// between the numbers, is accepted.
			Assert.Empty(handler.CommandListEntries);
			Assert.True(handler.AddListItem('+', "13", "1  2", false, ""));
		}

		[Fact]
		public void MeasuredValueWithoutRangeShowsDashes()
		{
			MelriNo.ZbeP1Win.MeasuredValueClass value = MelriNo.ZbeP1Win.MeasuredValueClass.CreateFromBuffer(
				new MelriNo.Io.BufferReaderClass(new System.IO.MemoryStream(new byte[] { 2, 0xFF, 1, 0, 0, 0, 0, 0, 0, 0, 0 })), null, null);
			Assert.True(value.Exists);
			Assert.Equal("---", value.GetCustomizeValue());
		}

		[Fact]
		public void StatisticOfAKnownSeries()
		{
			// The argument 2 gives the two channels A and B used below.
			ChannelStatisticDataClass statistic = new ChannelStatisticDataClass(2);
			foreach (int value in new[] { 3, 1, 2, 7, 2 })
			{
				statistic.NextElement("A", value);
				statistic.NextElement("B", 10);
			}

			Assert.Equal(5, statistic.EntryCount);
			// Worked numbers for A = 3, 1, 2, 7, 2 (sorted 1, 2, 2, 3, 7): current 2 is the last
			// value, range 7 − 1 = 6 and mean 15 / 5 = 3. Median and first quartile are both 2.
			Assert.Equal(2, statistic.GetCurrnetValue(0));
			Assert.Equal(1, statistic.GetMinValue(0));
			Assert.Equal(7, statistic.GetMaxValue(0));
			Assert.Equal(6, statistic.GetRange(0));
			Assert.Equal(2, statistic.GetMostCommonValue(0));
			Assert.Equal(3.0, statistic.GetAverageValue(0), 6);
			Assert.Equal(2.0, statistic.GetMedian(0), 6);
			Assert.Equal(2.0, statistic.GetFirstQuartil(0), 6);
			Assert.Equal(3.0, statistic.GetThirdQuartil(0), 6);
			// Absolute deviations from 3 are 0, 2, 1, 4 and 1, so their mean is 8 / 5 = 1.6.
			// Squared deviations sum to 22, and sqrt(22 / 4) = 2.345208 divides by n − 1.
			Assert.Equal(1.6, statistic.GetMiddleAbsoluteDeviation(0), 6);
			Assert.Equal(2.345208, statistic.GetStandardVariance(0), 6);
			Assert.Equal(0.0, statistic.GetStandardVariance(1), 6);
			// Channel B got 10 five times, so its dictionary counts 5 for the value 10 and its
			// deviation is 0.
			Assert.Equal(5, statistic.ChannelDictionaryList[1][10]);

			statistic.Reset();
			Assert.Equal(0, statistic.EntryCount);
			Assert.Empty(statistic.ChannelDictionaryList[0]);
		}
	}
}
