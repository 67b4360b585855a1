/*
 * Reads extended device information. It first runs the signature job. Only for class number 0x02
 * it then fetches a 16-byte header block, followed by two 16-byte blocks per channel starting at
 * offset 32, which are gathered into one buffer and decoded into SensorInfo channels. If the
 * header's feature bits ask for it, it then reads paged extended-feature strings, which can set
 * more feature flags and the base text id for long channel names. Those names are fetched last
 * through ProvideText. For any other class number, SensorInfo stays null and Features stays None.
 */
using System;
using System.Collections.Generic;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    public class ReceiveInformationJobClass : MultiJobClass
    {
        /// <summary>
        /// Set only by a "ctb=" token in ParseExtendedFeatures and used afterwards as the first of
        /// consecutive channel-name text ids.
        /// </summary>
        private int channelTextId;
        /// <summary>
        /// Sent as the parameter of the first DeviceInfos request, the same field that later
        /// requests use for the block offset.
        /// </summary>
        private const ushort BlockSize = 16;

        public ReceiveInformationJobClass(DeviceClass device)
            : base(device)
        {
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            // read signature
            embeddedJob = new ReceiveSignatureJobClass(device);
            // The field is cleared after the signature job, so later progress is reported from
            // this job's own fields.
            embeddedJob.ExecuteEmbeddedBp(connection);
            embeddedJob = null;

            // read features and sensor info
            device.SensorInfo = null;
            // Both are reset before any request, so a failure partway leaves no stale values from
            // an earlier run.
            device.Features = FeaturesEnum.None;
            if (device.ClassNumber == 0x02) // MC 01
            {
                // first block
                progressValue = 0.20F;
                progressText = Texts.ReadingAdditionalDeviceInfos;
                connection.Prepare(device, MessageNumberEnum.DeviceInfos);
                connection.Writer.WriteUInt16(BlockSize);
                connection.Transfer(16);
                var masks = new ChannelMasksClass();
                // Overwrites Features entirely, so flags from earlier runs are replaced by the
                // header bits.
                ReadCommonSmartPart(connection.Reader, masks);

                // read smart sensor info
                device.SensorInfo = new SensorInfoClass();

                // read additional blocks
                var channels = new BufferClass();
                // Each channel record is 32 bytes, that is two 16-byte blocks. With Count 3 this
                // makes six requests at offsets 32, 48 and so on up to 112, for 96 bytes in all.
                ushort offset = 32;
                for (int index = 0; index < masks.Count * 2; index++)
                {
                    // Index runs to twice Count, so progress climbs toward 0.9. With Count 3 the
                    // last step shows 0.2 + 0.35 * 5 / 3, about 0.78.
                    progressValue = 0.2F + 0.35F * index / masks.Count;
                    connection.Prepare(device, MessageNumberEnum.DeviceInfos);
                    connection.Writer.WriteUInt16(offset);
                    connection.Transfer(16);

                    connection.Reader.CopyTo(channels.Writer, 16);
                    offset += 16;
                }
                // Rewinds the gathered buffer so the channel decoder reads from its first byte.
                channels.ResetPosition();

                // read smart channel infos
                for (int index = 0; index < masks.Count; index++)
                {
                    ReadSmartChannel(index, channels.Reader, masks);
                }

                // read extended features
                var requestExtendedFeatures = device.HasFeatures(FeaturesEnum.ExtendedFeatures);
                // This flag comes from the header bits read by ReadCommonSmartPart.
                if (requestExtendedFeatures)
                {
                    byte extFeaturePage = 0;

                    bool extendedFeaturesReceived = false;
                    do
                    {
                        progressValue = 0.90F;
                        connection.Prepare(device, MessageNumberEnum.ExtendedFeatures);
                        connection.Writer.WriteByte(extFeaturePage);
                        connection.Transfer(length: 0); //first message could lack data field -> so check
                        // An empty reply ends the page loop without error, even on the first page.
                        if (connection.Reader.UnreadBytes == 0)
                        {
                            break;
                        }

                        // Read extended feature information which is separated in pages
                        string extendedFeatures = connection.Reader.ReadString(StringStreamingEnum.Guess);
                        ParseExtendedFeatures(extendedFeatures);
                        // A trailing backslash marks another page, and the loop asks for the next
                        // page number. The page string is parsed as received, trailing character
                        // included.
                        if (extendedFeatures.EndsWith("\\"))
                        {
                            extFeaturePage++;
                        }
                        else
                        {
                            extendedFeaturesReceived = true;
                        }
                    }
                    while (extendedFeaturesReceived == false);

                }

                // read long channel names
                if (device.HasFeatures(FeaturesEnum.LongChannelNames))
                {
                    var textHelper = new TextHelperClass();
                    // The ids are consecutive from channelTextId: a base of 500 and 3 channels
                    // give 500, 501 and 502. The ushort cast wraps above 65535.
                    for (int index = 0; index < device.SensorInfo.ChannelCount; index++)
                    {
                        textHelper.Add((ushort)(channelTextId + index));
                    }
                    ProvideText(connection, textHelper);

                    // store texts in channels
                    for (int index = 0; index < device.SensorInfo.ChannelCount; index++)
                    {
                        // Names are assigned by position, so textHelper must return them in the
                        // order they were added.
                        device.SensorInfo.Channels[index].Name = textHelper.Get(index);
                    }
                }
            }

            progressValue = 1.0F;
            progressText = Texts.FinishedReadingAdditionalDeviceInfos;
        }

        /// <summary>
        /// Adds feature flags to the device and never clears any. Tokens it does not know are
        /// ignored.
        /// </summary>
        private void ParseExtendedFeatures(string extendedFeatures)
        {
            extendedFeatures = extendedFeatures.ToLower();

            // remove device type from string, if present
            int colonIndex = extendedFeatures.IndexOf(':');
            // A colon at position 0, or no colon at all, means the whole string is parsed. A
            // prefix other than "he" makes the whole page ignored.
            if (colonIndex > 0)
            {
                if (extendedFeatures.Substring(0, colonIndex).Trim() == "he")
                {
                    extendedFeatures = extendedFeatures.Remove(0, colonIndex + 1);
                }
                else
                {
                    return;
                }
            }

            // Parse extended features and set appropriate device features
            char[] separator = { ',', ';' };
            // Splits on either comma or semicolon. For example "he:fwu;ctb=300" sets
            // FirmwareUpdate and LongChannelNames, with channelTextId 300.
            string[] features = extendedFeatures.Split(separator);

            foreach (string feature in features)
            {
                if (feature.Trim() == "fwu")
                {
                    device.Features |= FeaturesEnum.FirmwareUpdate;
                }
                else if (feature.Trim() == "cmp")
                {
                    device.Features |= FeaturesEnum.CmProgram;
                }
                else if (feature.Trim() == "time")
                {
                    device.Features |= FeaturesEnum.Time;
                }
                else if (feature.Trim() == "delall")
                {
                    device.Features |= FeaturesEnum.DeleteAllFiles;
                }
                else if (feature.Trim() == "progress")
                {
                    device.Features |= FeaturesEnum.Progress;
                }
                else if (feature.StartsWith("ctb="))
                {
                    // Unlike the other tests, the ctb= prefix is checked on the untrimmed token,
                    // so a space after the separator keeps it from matching. A value that is not a
                    // valid ushort sets nothing.
                    if (ushort.TryParse(feature.Substring(4), out var id))
                    {
                        device.Features |= FeaturesEnum.LongChannelNames;
                        channelTextId = id;
                        // long channel names will be read at end
                    }
                }
            }
        }

        /// <summary>
        /// Bit i of each mask belongs to channel index i, and Count is the number of channel
        /// records to read.
        /// </summary>
        private class ChannelMasksClass
        {
            public uint Count;
            public uint ActivityMask;
            public uint MinimumMask;
            public uint MaximumMask;
        }

        private void ReadCommonSmartPart(BufferReaderClass reader, ChannelMasksClass channelMasks)
        {
            // The 16-byte header is laid out as packet size, feature low byte, channel count,
            // feature high byte, then three 32-bit masks.
            device.SupportedPacketSize = reader.ReadByte();

            var low = reader.ReadByte();
            channelMasks.Count = reader.ReadByte();
            var high = reader.ReadByte();

            // The two bytes form a 16-bit flag set. For example low 0x05 and high 0x01 give
            // 0x0105.
            device.Features = (FeaturesEnum)((high << 8) | low);

            channelMasks.ActivityMask = reader.ReadUInt32();
            channelMasks.MinimumMask = reader.ReadUInt32();
            channelMasks.MaximumMask = reader.ReadUInt32();
        }

        private void ReadSmartChannel(int index, BufferReaderClass reader, ChannelMasksClass channelMasks)
        {
            var cmd = new ChannelMetaDataClass();
            // Each record is 32 bytes: two Int32 limits, two Int16 values that are skipped, a
            // 10-byte name, an 8-byte unit, the decimals byte and the size byte.
            int min = reader.ReadInt32();
            int max = reader.ReadInt32();
            reader.ReadInt16(); // factory min
            reader.ReadInt16(); // factory max
            cmd.Name = reader.ReadString(StringStreamingEnum.Fixed, 10);
            cmd.Unit = reader.ReadString(StringStreamingEnum.Fixed, 8);
            cmd.Decimals = reader.ReadByte();

            // Inverted limits leave Range unset and prepend an error text to the comment, instead
            // of failing the job.
            if (min <= max)
            {
                cmd.Range = new RangeStruct(min.ToDouble(cmd.Decimals), max.ToDouble(cmd.Decimals));
            }
            else
            {
                cmd.Comment = Texts.LowerRangeBiggerThanUpperRangeError + cmd.Comment;
            }

            // The byte gives the value size in bytes. Any other value throws, which aborts the
            // whole job.
            var type = reader.ReadByte();
            if (type == 1) cmd.DataType = ChannelDataTypeEnum.SByte;
            else if (type == 2) cmd.DataType = ChannelDataTypeEnum.Int16;
            else if (type == 4) cmd.DataType = ChannelDataTypeEnum.Int32;
            else throw new FormatException("Invalid Datasize");

            // The masks are 32-bit, so a channel index of 32 or more always reads as false.
            cmd.Active = (channelMasks.ActivityMask & (1UL << index)) != 0;
            cmd.HasMinimum = (channelMasks.MinimumMask & (1UL << index)) != 0;
            cmd.HasMaximum = (channelMasks.MaximumMask & (1UL << index)) != 0;
            // Channel numbers are 1-based, while mask bits are 0-based.
            cmd.Number = index + 1;

            device.SensorInfo.AddChannel(cmd);
        }
    }
}
