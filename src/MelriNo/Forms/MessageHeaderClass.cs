/*
 * Shows a delayed busy indicator for a long operation in a dialog header. The first stage is a
 * temporary loader icon on the header, and the later stage is a panel with a text, a thin progress
 * bar and an abort button. StartProgress resets the state and starts a WinForms timer. Each tick
 * polls the ProgressRefresh subscribers, which report progress, text and completion and learn
 * whether abort was clicked. Each stage appears only after its delay has passed, and a finished
 * run keeps it up until a minimum time has elapsed. Fix must run after construction to lay out and
 * parent the child controls and to resume the layout suspended by the constructor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MelriNo.Forms
{

    public class MessageHeaderClass
    {

        private HeaderClass header;

        private Panel panel;

        private Label label;

        private ProgressBarClass bar;

        private PictureBox picture;

        private Button button;

        private Timer timer;

        /// <summary>
        /// Set by the abort button and passed to every ProgressRefresh call until the next
        /// StartProgress clears it.
        /// </summary>
        private bool abortClicked;

        /// <summary>
        /// Minimum time before a finished run removes the header icon, counted from progressStart
        /// rather than from when the icon appeared.
        /// </summary>
        private readonly static TimeSpan iconMinTime = TimeSpan.FromMilliseconds(300);

        /// <summary>
        /// Same rule for the panel: a finished run hides it only once 2000 ms have passed since
        /// StartProgress.
        /// </summary>
        private readonly static TimeSpan progressMinTime = TimeSpan.FromMilliseconds(2000);

        /// <summary>
        /// The poll interval starts at 20 ms and grows by 20 ms per unfinished tick, up to 100 ms.
        /// The intervals therefore run 20, 40, 60, 80 and then stay at 100.
        /// </summary>
        private const int startPollIntervall = 20;

        private const int pollIncrement = 20;

        private const int maxPollIntervall = 100;

        private int currentPollIntervall;

        private TimeSpan iconDelay;

        private TimeSpan progressDelay;

        private DateTime progressStart;

        private DateTime visibleStart;

        /// <summary>
        /// Latched once a handler reports Finished. After that the handler is no longer called, and
        /// the timer only waits out the minimum display times.
        /// </summary>
        private bool progressFinished;

        /// <summary>
        /// True from StartProgress until the indicator is removed; while it is true, further
        /// StartProgress calls return without effect.
        /// </summary>
        private bool active;

        private bool iconIsVisible;




        /// <summary>
        /// Builds the child controls without parenting them, and the panel's layout stays suspended
        /// until Fix runs. It differs from the other constructor only in taking the header from the
        /// dialog.
        /// </summary>
        public MessageHeaderClass(DialogClass dialog)
        {
            if (dialog == null) throw new ArgumentNullException("dialog");

            header = dialog.Header;

            panel = new Panel();
            panel.SuspendLayout();

            timer = new Timer();
            timer.Tick += new EventHandler(TimerTick);
            timer.Interval = 300;

            picture = new PictureBox();
            picture.Size = new Size(32, 32);
            picture.SizeMode = PictureBoxSizeMode.Normal;
            picture.Image = MelriNo.Forms.Icons.Loader_24;

            button = new Button();
            // Makes the button square at its default height.
            button.Width = button.Height;
            button.TextAlign = ContentAlignment.MiddleCenter;
            button.Text = "X";
            button.Font = new Font(button.Font, FontStyle.Bold);
            button.ForeColor = Color.White;
            button.BackColor = Color.Red;

            label = new Label();
            label.TextAlign = ContentAlignment.MiddleLeft;

            bar = new ProgressBarClass();
            bar.ForeColor = Color.Black;
            bar.HasFrame = false;
        }


        public MessageHeaderClass(HeaderClass header)
        {
            if (header == null) throw new ArgumentNullException("header");

            this.header = header;

            panel = new Panel();
            panel.SuspendLayout();

            timer = new Timer();
            timer.Tick += new EventHandler(TimerTick);
            timer.Interval = 300;

            picture = new PictureBox();
            picture.Size = new Size(32,32);
            picture.SizeMode = PictureBoxSizeMode.Normal;
            picture.Image = MelriNo.Forms.Icons.Loader_24;

            button = new Button();
            button.Width = button.Height;
            button.TextAlign = ContentAlignment.MiddleCenter;
            button.Text = "X";
            button.Font = new Font(button.Font, FontStyle.Bold);
            button.ForeColor = Color.White;
            button.BackColor = Color.Red;

            label = new Label();
            label.TextAlign = ContentAlignment.MiddleLeft;

            bar = new ProgressBarClass();
            bar.ForeColor = Color.Black;
            bar.HasFrame = false;
        }


        /// <summary>Gets the panel</summary>
        /// <value>Panel</value>
        public Panel Panel { get { return panel; } }


        /// <summary>Gets or sets CloseRequest</summary>
        /// <value>bool</value>
        public bool CloseRequest { get; set; }


        /// <summary>Gets or sets Text</summary>
        /// <value>string</value>
        public string Text { get { return label.Text; } set { label.Text = value; } }



        public void Show()
        {
            panel.Visible = true;
        }


        public void Hide()
        {
            panel.Visible = false;
        }


        public event ProgressEventHandler ProgressRefresh;

        /// <summary>
        /// Places and parents the picture, abort button, label and bar inside a panel of the given
        /// size, then resumes the layout suspended in the constructor. Each call also adds another
        /// Click subscription to the button.
        /// </summary>
        public void Fix(int width, int height)
        {
            // The margin is half the font height plus one; for example, a 13-pixel font gives 6 +
            // 1 = 7.
            int margin = panel.Font.Height / 2 + 1;

            panel.Width = width;
            panel.Height = height;

            picture.Top = margin;
            picture.Left = margin;
            picture.Parent = panel;
            picture.SizeMode = PictureBoxSizeMode.CenterImage;

            // The button sits 2 pixels from the right edge, centred vertically, and its anchor
            // keeps it on the right when the panel widens.
            button.Left = width - 2 - button.Width;
            button.Top = (height - button.Height) / 2;
            button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button.Parent = panel;
            button.Click += new EventHandler(ButtonClick);

            label.Left = picture.Right + margin;
            label.Top = 0;
            label.Width = button.Left - label.Left - margin;
            // The label leaves the bottom 3 pixels free. The bar starts at label.Bottom with a
            // height of 3, so it fills exactly that strip.
            label.Height = height - 3;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label.Parent = panel;

            bar.Left = 2;
            bar.Top = label.Bottom;
            bar.Width = panel.Width - 4;
            bar.Height = 3;
            bar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            bar.Parent = panel;

            panel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            panel.ResumeLayout();
        }


        /// <summary>
        /// Disabling the button makes the abort one-shot; the flag is only read on the next timer
        /// tick.
        /// </summary>
        private void ButtonClick(object sender, EventArgs e)
        {
            button.Enabled = false;
            abortClicked = true;
        }


        /// <summary>Gets Active</summary>
        /// <value>bool</value>
        public bool Active { get { return active; } }


        /// <summary>Sets ProgressSequenceEnum</summary>
        /// <value>Sequence - Default sequence, no speed given for test against speed. DirectAnimation - Display animation symbol directly, no speed given for test against speed. DirectProgress - Display progress directly, no speed given for test against speed.</value>
        public void StartProgress(ProgressSequenceEnum sequence)
        {
            // DirectAnimation shows the icon at once and the panel after 2 s. DirectProgress shows
            // the panel at once. Every other value, including all aliases of Sequence, shows the
            // icon after 300 ms and the panel after 2 s.
            switch (sequence)
            {
                case ProgressSequenceEnum.DirectAnimation: StartProgress(0, 2000); break;
                case ProgressSequenceEnum.DirectProgress: StartProgress(0, 0); break;
                default: StartProgress(300, 2000); break;
            }
        }


        /// <summary>
        /// Both delays are milliseconds from now and must lie in the range 0 to 5000. Out-of-range
        /// values throw even while a run is already active.
        /// </summary>
        public void StartProgress(int iconDelay, int progressDelay)
        {
            if (iconDelay < 0 || iconDelay > 5000) throw new ArgumentOutOfRangeException("iconDelay", "value < 0 or > 5000");
            if (progressDelay < 0 || progressDelay > 5000) throw new ArgumentOutOfRangeException("progressDelay", "value < 0 or > 5000");

            if (active) return;

            this.iconDelay = TimeSpan.FromMilliseconds(iconDelay);
            this.progressDelay = TimeSpan.FromMilliseconds(progressDelay);

            progressStart = DateTime.Now;
            progressFinished = false;
            active = true;
            
            bar.Progress = 0d;
            label.Text = "";
            iconIsVisible = false;
            button.Enabled = true;
            abortClicked = false;

            // A zero panel delay shows the panel immediately and skips the icon. A zero icon delay
            // puts the loader on the header at once, but only when the panel is delayed.
            if (progressDelay == 0)
            {
                Panel.Visible = true;
            }
            else if (iconDelay == 0)
            {
                header.TemporaryIcon = MelriNo.Forms.Icons.Loader_24;
                iconIsVisible = true;
            }


            currentPollIntervall = startPollIntervall;
            timer.Interval = currentPollIntervall;
            timer.Enabled = true;
        }


        /// <summary>
        /// Stops the timer while the tick runs. It is re-armed at the end only if the run is still
        /// active, and that is how the polling loop ends.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            var time = DateTime.Now;
            timer.Enabled = false;

            var progressTime = time - progressStart;

            ProgressEventHandler eventHandler = ProgressRefresh;

            // Without a ProgressRefresh subscriber nothing sets progressFinished, so polling
            // continues and the panel appears after its delay. Otherwise the handler's values are
            // copied to the bar and label on each tick.
            if (eventHandler != null && !progressFinished)
            {
                ProgressEventArgs args = new ProgressEventArgs(abortClicked);
                eventHandler(this, args);
                bar.Progress = args.ProgressValue;
                label.Text = args.ProgressText;
                if (args.Finished)
                {
                    progressFinished = true;
                    button.Enabled = false;
                }
            }

            if (!progressFinished)
            {
                currentPollIntervall += pollIncrement;
                if (currentPollIntervall > maxPollIntervall) currentPollIntervall = maxPollIntervall;
                // The panel check comes first, so a visible icon does not stop the panel from
                // appearing later. Once the panel is visible, nothing else changes until the run
                // finishes.
                if (!Panel.Visible)
                {
                    if (progressTime >= progressDelay)
                    {
                        panel.Visible = true;
                        visibleStart = time;
                    }
                    else if (!iconIsVisible)
                    {
                        panel.Visible = false;
                        if (progressTime >= iconDelay)
                        {
                            header.TemporaryIcon = MelriNo.Forms.Icons.Loader_24;
                            iconIsVisible = true;
                            visibleStart = time;
                        }
                    }
                }
            }
            else
            {
                // Worked cases with the default delays of 300 and 2000 ms. Finishing at 150 ms
                // shows nothing, and the run deactivates on that tick. Finishing at 1000 ms clears
                // the icon, shown at about 300 ms, on the next tick. Finishing at 2500 ms with the
                // panel up hides it at once.
                currentPollIntervall = maxPollIntervall;
                if (Panel.Visible)
                {
                    if (progressTime >= progressMinTime)
                    {
                        // Also clears the header icon, because with a delayed panel the icon may
                        // have been shown first.
                        header.TemporaryIcon = null;
                        panel.Visible = false;
                        active = false;
                    }
                }
                else if (iconIsVisible)
                {
                    if (progressTime >= iconMinTime)
                    {
                        header.TemporaryIcon = null;
                        active = false;
                    }
                }
                else
                {
                    active = false;
                }
            }

            if (active)
            {
                timer.Interval = currentPollIntervall;
                timer.Enabled = true;
            }
        }


    }


}
