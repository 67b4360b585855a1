using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelriNo.Dranerel.Device.TestBench
{
    /// <summary>
    /// Statistic of the values of the input channels of the test bench: how often each value occurred per channel.
    /// </summary>
    public class ChannelStatisticDataClass
    {
        /// <summary>
        /// Ids in order of first appearance. An id's position is its index into
        /// ChannelDictionaryList, channelNames and currentValues. At most channelCount distinct ids
        /// may be given; a further new id indexes past the lists.
        /// </summary>
        private List<string> channelIds = new List<string>();
        private string[] channelNames;
        private int[] currentValues;

        /// <summary>
        /// Creates the statistic for a number of channels
        /// </summary>
        /// <param name="channelCount">number of channels</param>
        public ChannelStatisticDataClass(int channelCount)
        {
            ChannelDictionaryList = new List<Dictionary<int, int>>();
            for (int i = 0; i < channelCount; i++)
            {
                ChannelDictionaryList.Add(new Dictionary<int, int>());
            }
            channelNames = new string[channelCount];
            currentValues = new int[channelCount];
        }

        /// <summary>
        /// Per channel: how often each value occurred
        /// </summary>
        public List<Dictionary<int, int>> ChannelDictionaryList { get; private set; }

        /// <summary>
        /// Number of values per channel
        /// </summary>
        public int EntryCount { get; private set; }

        /// <summary>
        /// Raised when a value was added or the statistic was reset
        /// </summary>
        public event EventHandler StatisticChanged;

        /// <summary>
        /// Removes all values
        /// </summary>
        public void Reset()
        {
            foreach (Dictionary<int, int> dictionary in ChannelDictionaryList)
            {
                dictionary.Clear();
            }
            // Clears counts and EntryCount only. Channel ids, names and current values stay, so
            // the channel order survives a reset.
            EntryCount = 0;
            OnStatisticChanged();
        }

        /// <summary>
        /// Adds the next value of a channel; the channels are numbered in the order they are first given
        /// </summary>
        /// <param name="channelId">id of the channel</param>
        /// <param name="value">value</param>
        public void NextElement(string channelId, int value)
        {
            int index = channelIds.IndexOf(channelId);
            if (index < 0)
            {
                channelIds.Add(channelId);
                index = channelIds.Count - 1;
            }
            // EntryCount counts only the samples of the first channel seen. It matches the
            // per-channel count only if every channel gets one value per measurement round.
            if (index == 0)
            {
                EntryCount++;
            }

            Dictionary<int, int> dictionary = ChannelDictionaryList[index];
            int count;
            // For an unseen value TryGetValue leaves count at 0, so the first occurrence stores 1.
            dictionary.TryGetValue(value, out count);
            dictionary[value] = count + 1;
            currentValues[index] = value;
            // Raised once per value, so listeners are notified once per channel in each round.
            OnStatisticChanged();
        }

        /// <summary>
        /// Sets the name of a channel
        /// </summary>
        public void SetChannelNames(int index, string name)
        {
            channelNames[index] = name;
        }

        /// <summary>
        /// Gets the name of a channel
        /// </summary>
        public string GetChannelName(int index)
        {
            // Unnamed channels show as an empty string.
            return channelNames[index] ?? "";
        }

        /// <summary>
        /// Gets the heading of a column of the statistic table
        /// </summary>
        public string GetHeadText(int col)
        {
            // Twelve columns; col must be 0..11. Entry 0 is the empty corner above the channel
            // names. The order must match the columns in ToString and in the dialog's
            // GetTextToDraw.
            string[] heads = { "", Texts.Current, Texts.Min, Texts.Max, Texts.Middle, Texts.Modal, Texts.Median, Texts.Q1, Texts.Q3, Texts.Span, Texts.MA, Texts.S };
            return heads[col];
        }

        /// <summary>
        /// Gets the last value of a channel
        /// </summary>
        public int GetCurrnetValue(int index)
        {
            return currentValues[index];
        }

        /// <summary>
        /// Gets the smallest value of a channel
        /// </summary>
        public int GetMinValue(int index)
        {
            // A channel without values returns 0, because Min throws on an empty sequence.
            return ChannelDictionaryList[index].Count > 0 ? ChannelDictionaryList[index].Keys.Min() : 0;
        }

        /// <summary>
        /// Gets the largest value of a channel
        /// </summary>
        public int GetMaxValue(int index)
        {
            return ChannelDictionaryList[index].Count > 0 ? ChannelDictionaryList[index].Keys.Max() : 0;
        }

        /// <summary>
        /// Gets the value of a channel that occurred most often (the smallest of them)
        /// </summary>
        public int GetMostCommonValue(int index)
        {
            // Ties go to the smallest value through ThenBy. An empty channel gives 0 from
            // FirstOrDefault.
            return ChannelDictionaryList[index].OrderByDescending(entry => entry.Value).ThenBy(entry => entry.Key).Select(entry => entry.Key).FirstOrDefault();
        }

        /// <summary>
        /// Gets the range (largest minus smallest value) of a channel
        /// </summary>
        public int GetRange(int index)
        {
            // For example, min 3 and max 10 give 7. An empty channel gives 0.
            return GetMaxValue(index) - GetMinValue(index);
        }

        /// <summary>
        /// Gets the average of a channel
        /// </summary>
        public double GetAverageValue(int index)
        {
            List<int> values = GetSortedValues(index);
            return values.Count > 0 ? values.Average() : 0;
        }

        /// <summary>
        /// Gets the median of a channel
        /// </summary>
        public double GetMedian(int index)
        {
            return GetQuantile(index, 0.5);
        }

        /// <summary>
        /// Gets the first quartile of a channel
        /// </summary>
        public double GetFirstQuartil(int index)
        {
            return GetQuantile(index, 0.25);
        }

        /// <summary>
        /// Gets the third quartile of a channel
        /// </summary>
        public double GetThirdQuartil(int index)
        {
            return GetQuantile(index, 0.75);
        }

        /// <summary>
        /// Gets the mean absolute deviation from the average of a channel
        /// </summary>
        public double GetMiddleAbsoluteDeviation(int index)
        {
            List<int> values = GetSortedValues(index);
            double average = GetAverageValue(index);
            // Mean of the distances from the average. For example, 1, 2, 6 have average 3 and give
            // (2+1+3)/3 = 2.
            return values.Count > 0 ? values.Average(value => Math.Abs(value - average)) : 0;
        }

        /// <summary>
        /// Gets the standard deviation (of a sample) of a channel
        /// </summary>
        public double GetStandardVariance(int index)
        {
            List<int> values = GetSortedValues(index);
            double average = GetAverageValue(index);
            // Divides by n-1 (sample formula), so fewer than two values return 0. For example, 2
            // and 4: average 3, squares sum to 2, result sqrt(2) ≈ 1.41.
            return values.Count > 1 ? Math.Sqrt(values.Sum(value => (value - average) * (value - average)) / (values.Count - 1)) : 0;
        }

        /// <summary>
        /// The statistic table, tab separated, one line per channel
        /// </summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            // Header line of twelve tab-separated headings, the last one ended by CRLF. The value
            // columns below follow the same order.
            for (int col = 0; col < 12; col++)
            {
                text.Append(GetHeadText(col)).Append(col < 11 ? "\t" : "\r\n");
            }
            for (int i = 0; i < ChannelDictionaryList.Count; i++)
            {
                text.Append(GetChannelName(i)).Append('\t').Append(GetCurrnetValue(i)).Append('\t').Append(GetMinValue(i)).Append('\t')
                    .Append(GetMaxValue(i)).Append('\t').Append(GetAverageValue(i).Format(2)).Append('\t').Append(GetMostCommonValue(i)).Append('\t')
                    .Append(GetMedian(i)).Append('\t').Append(GetFirstQuartil(i)).Append('\t').Append(GetThirdQuartil(i)).Append('\t')
                    .Append(GetRange(i)).Append('\t').Append(GetMiddleAbsoluteDeviation(i).Format(2)).Append('\t').Append(GetStandardVariance(i).Format(2)).Append("\r\n");
            }
            return text.ToString();
        }

        // quantile with linear interpolation between the sorted values
        private double GetQuantile(int index, double fraction)
        {
            List<int> values = GetSortedValues(index);
            if (values.Count == 0)
            {
                return 0;
            }
            // For example, with values 1, 2, 3, 4 and fraction 0.25: position 0.75, so 1 +
            // 0.75*(2-1) = 1.75. The median gives position 1.5, so 2.5.
            double position = fraction * (values.Count - 1);
            int lower = (int)Math.Floor(position);
            // Capped at the last index, so fraction 1.0 or a single value never reads past the
            // end.
            int upper = Math.Min(lower + 1, values.Count - 1);
            return values[lower] + (position - lower) * (values[upper] - values[lower]);
        }

        private List<int> GetSortedValues(int index)
        {
            List<int> values = new List<int>();
            foreach (KeyValuePair<int, int> entry in ChannelDictionaryList[index].OrderBy(entry => entry.Key))
            {
                // Expands each value by its count into one sorted list. The cost grows with the
                // total number of samples, not with the distinct values.
                values.AddRange(Enumerable.Repeat(entry.Key, entry.Value));
            }
            return values;
        }

        private void OnStatisticChanged()
        {
            if (StatisticChanged != null)
            {
                StatisticChanged(this, EventArgs.Empty);
            }
        }
    }
}
