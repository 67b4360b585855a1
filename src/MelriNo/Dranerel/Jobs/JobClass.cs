/*
 * Provides the common frame for device jobs. Execute clears the connection's abort flag, picks
 * ExecuteEmbeddedBp or ExecuteEmbeddedTp by the connection's runtime type, and turns any exception
 * into a ResultClass; success returns true through a conversion from bool. Subclasses override
 * only the transport they handle. They publish progress through the two volatile fields, which
 * another thread polls. Composite jobs call the embedded methods of other jobs directly on the
 * same connection, so only the outer Execute resets the abort flag and catches errors.
 */
using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    public abstract class JobClass
    {
        public object Tag { get; set; }

        protected volatile float progressValue; //! read by master thread

        public virtual float ProgressValue { get { return progressValue; } } //! progress value from 0..1

        protected volatile string progressText = ""; //! read by master thread

        public virtual string ProgressText { get { return progressText; } } //! progress text in current language

        protected DeviceClass device;

        public JobClass(DeviceClass device)
        {
            this.device = device;
        }

        public void RequestAbort()
        {
            // The abort flag lives on the connection, and Execute clears it before running, so an
            // abort requested before Execute starts is lost.
            device.Connection.RequestAbort(); // thread-safe
        }

        public ResultClass Execute()
        {
            device.Connection.ResetAbortRequest();

            try
            {
                // A connection that is neither type ends in the else branch, whose exception is
                // returned as a failed result rather than thrown.
                if (device.Connection is BpConnectionClass bpCon)
                {
                    ExecuteEmbeddedBp(bpCon);
                }
                else if (device.Connection is TpConnectionClass tpCon)
                {
                    ExecuteEmbeddedTp(tpCon);
                }
                else
                {
                    throw new NotSupportedException("connection not supported");
                }
            }
            catch (Exception ex)
            {
                // Every failure, including UserException and the NotSupportedException from an
                // unhandled transport, reaches the caller only as a ResultClass.
                return new ResultClass(ex);
            }
            return true;
        }

        /// <summary>
        /// The default throws, so a job that overrides only the Bp variant fails cleanly on a Tp
        /// connection.
        /// </summary>
        public virtual void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            throw new NotSupportedException("connection not supported");
        }
        public virtual void ExecuteEmbeddedTp(TpConnectionClass connection)
        {
            throw new NotSupportedException("connection not supported");
        }

        protected void ProvideText(BpConnectionClass connection, ITextSupport devicePart)
        {
            // required texts?
            var ids = devicePart.GetTextIds();
            if (ids != null)
            {
                // fetch texts not currently avaiable
                var texts = device.TextManager.CurrentTexts;
                var missing = texts.GetMissingIds(ids);
                // NotifyText below runs even when no text had to be fetched.
                if (missing != null)
                {
                    int language = device.TextManager.CurrentLanguageIndex;

                    progressValue = 0.0F;
                    progressText = Texts.ReadingTexts;

                    foreach (ushort textId in missing)
                    {
                        connection.Prepare(device, MessageNumberEnum.Text);
                        connection.Writer.WriteUInt16(textId);
                        connection.Writer.WriteByte((byte)language);
                        connection.Transfer(0);
                        string text = connection.Reader.ReadString(StringStreamingEnum.Guess);
                        texts.SetText(textId, text);
                        // Each text adds an equal share to the progress, so with 4 missing ids it
                        // rises by 0.25 per request.
                        progressValue += 1.0F / missing.Count;
                    }

                    // Setting exactly 1 removes the float rounding left by the repeated additions.
                    progressValue = 1.0F;
                    progressText = Texts.FinishedReadingTexts;
                }

                // notify devicePart
                devicePart.NotifyText(texts);
            }
        }
        
    }
}
