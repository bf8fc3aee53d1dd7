/*
 * A modal colour picker in which the palette swatches, recent-colour swatches, opacity slider and
 * system colour dialog all go through SetColor. SetColor updates the stored colour, the opaque
 * preview, the slider and its percentage label together. The stored colour always keeps its alpha,
 * and the Color getter makes it fully opaque unless EnableTransparency(true) is in force. Between
 * showings nothing changes except through InitialColor, SetMRUColors and EnableTransparency.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CustomColorPicker
{
    /// <summary>
    /// The colour dialog of the text style buttons: recently used colours, a standard palette, an
    /// opacity slider where transparency is allowed, and the system dialog for any other colour.
    /// One instance is shown again and again, each time from InitialColor.
    /// </summary>
    public class FrmChooseColor : Form
    {
        /// <summary>
        /// Each swatch takes SWATCH_SIZE plus a margin on both sides, 24 pixels in all, so panels
        /// sized in these units hold exactly COLUMNS swatches per row.
        /// </summary>
        private const int COLUMNS = 8;
        private const int SWATCH_SIZE = 20;
        private const int SWATCH_MARGIN = 2;

        /// <summary>
        /// Forty colours make five full rows of eight, which is the height the palette panel is
        /// given.
        /// </summary>
        private static readonly Color[] PALETTE =
        {
            Color.Black, Color.DimGray, Color.Gray, Color.DarkGray, Color.Silver, Color.LightGray, Color.Gainsboro, Color.White,
            Color.DarkRed, Color.Red, Color.OrangeRed, Color.DarkOrange, Color.Orange, Color.Gold, Color.Yellow, Color.LightYellow,
            Color.DarkGreen, Color.Green, Color.ForestGreen, Color.LimeGreen, Color.Lime, Color.YellowGreen, Color.PaleGreen, Color.Honeydew,
            Color.Navy, Color.DarkBlue, Color.Blue, Color.RoyalBlue, Color.CornflowerBlue, Color.DeepSkyBlue, Color.Cyan, Color.LightCyan,
            Color.Indigo, Color.Purple, Color.DarkViolet, Color.Magenta, Color.Orchid, Color.Pink, Color.SaddleBrown, Color.Peru
        };

        private readonly FlowLayoutPanel _recentPanel = new FlowLayoutPanel();
        private readonly Panel _preview = new Panel();
        private readonly TrackBar _opacity = new TrackBar();
        private readonly Label _opacityLabel = new Label();
        private bool _transparencyEnabled;
        /// <summary>
        /// Holds the alpha channel even while transparency is off; only the Color getter discards
        /// it.
        /// </summary>
        private Color _color = Color.Black;

        public FrmChooseColor()
        {
            // 8 columns of 24 pixels give 192; the form adds 12 pixels of padding on each side.
            int width = COLUMNS * (SWATCH_SIZE + 2 * SWATCH_MARGIN);
            Text = "Colour";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(width + 24, 330);

            Controls.Add(new Label { Text = "Recent colours", Location = new Point(12, 8), AutoSize = true });
            // Two rows, so at most 16 recent swatches are visible; any more wrap out of view.
            _recentPanel.SetBounds(12, 26, width, 2 * (SWATCH_SIZE + 2 * SWATCH_MARGIN));
            Controls.Add(_recentPanel);

            Controls.Add(new Label { Text = "Colours", Location = new Point(12, 80), AutoSize = true });
            var palettePanel = new FlowLayoutPanel();
            palettePanel.SetBounds(12, 98, width, 5 * (SWATCH_SIZE + 2 * SWATCH_MARGIN));
            foreach (Color color in PALETTE)
            {
                palettePanel.Controls.Add(CreateSwatch(color));
            }
            Controls.Add(palettePanel);

            _preview.SetBounds(12, 226, 60, 24);
            _preview.BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(_preview);
            var more = new Button { Text = "More...", Location = new Point(width + 12 - 90, 226), Size = new Size(90, 24) };
            more.Click += more_Click;
            Controls.Add(more);

            _opacityLabel.SetBounds(12, 258, 70, 24);
            Controls.Add(_opacityLabel);
            _opacity.SetBounds(82, 254, width - 70, 30);
            _opacity.Minimum = 0;
            _opacity.Maximum = 255;
            _opacity.TickStyle = TickStyle.None;
            _opacity.ValueChanged += opacity_ValueChanged;
            Controls.Add(_opacity);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(width + 12 - 170, 294), Size = new Size(80, 26) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(width + 12 - 80, 294), Size = new Size(80, 26) };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;

            // Starts with the slider and its label hidden, so the dialog returns opaque colours
            // until a caller enables transparency.
            EnableTransparency(false);
        }

        /// <summary>
        /// The chosen colour; opaque while transparency is off.
        /// </summary>
        public Color Color
        {
            // For example, a stored colour with alpha 128 comes back with alpha 255 and the same
            // RGB while transparency is off.
            get { return _transparencyEnabled ? _color : Color.FromArgb(255, _color); }
        }

        public Color InitialColor
        {
            set { SetColor(value); }
        }

        /// <summary>
        /// Shows the given colours, newest first, above the palette.
        /// </summary>
        public void SetMRUColors(Color[] colors)
        {
            // Replaces the swatches rather than appending, so each call shows exactly the given
            // list; a null array throws in the foreach.
            _recentPanel.Controls.Clear();
            foreach (Color color in colors)
            {
                _recentPanel.Controls.Add(CreateSwatch(color));
            }
        }

        /// <summary>
        /// Lets the user choose the colour's opacity.
        /// </summary>
        public void EnableTransparency(bool enable)
        {
            _transparencyEnabled = enable;
            _opacity.Visible = enable;
            _opacityLabel.Visible = enable;
        }

        private Panel CreateSwatch(Color color)
        {
            // A swatch shows its colour opaque; the colour it gives keeps its own opacity.
            var swatch = new Panel
            {
                Size = new Size(SWATCH_SIZE, SWATCH_SIZE),
                Margin = new Padding(SWATCH_MARGIN),
                BorderStyle = BorderStyle.FixedSingle,
                BackColor = Color.FromArgb(255, color),
                Tag = color,
                Cursor = Cursors.Hand
            };
            // Picking a swatch replaces the whole colour, opacity included, with the value in the
            // swatch's Tag.
            swatch.Click += (sender, e) => SetColor((Color)((Control)sender).Tag);
            // Setting DialogResult on a modal form closes it with OK, returning whatever Color
            // holds at that moment.
            swatch.DoubleClick += (sender, e) => DialogResult = DialogResult.OK;
            return swatch;
        }

        private void SetColor(Color color)
        {
            // _color must be assigned before _opacity.Value is set below, because setting Value
            // raises ValueChanged; opacity_ValueChanged then finds the two alphas equal and does
            // not call back into SetColor.
            _color = color;
            _preview.BackColor = Color.FromArgb(255, color);
            _opacity.Value = color.A;
            // Integer arithmetic truncates: alpha 128 gives 12800 / 255 = 50%, and alpha 255 gives
            // 100%.
            _opacityLabel.Text = string.Format("Opacity {0}%", color.A * 100 / 255);
        }

        private void opacity_ValueChanged(object sender, EventArgs e)
        {
            // Ignores changes whose value already matches the stored alpha, such as those SetColor
            // makes; otherwise it rebuilds the colour with the new alpha and the old RGB.
            if (_opacity.Value != _color.A)
            {
                SetColor(Color.FromArgb(_opacity.Value, _color));
            }
        }

        private void more_Click(object sender, EventArgs e)
        {
            using (var dialog = new ColorDialog { Color = Color.FromArgb(255, _color), FullOpen = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The system dialog is opened with the opaque RGB, and its result keeps the
                    // current alpha, so choosing a colour there does not reset opacity.
                    SetColor(Color.FromArgb(_color.A, dialog.Color));
                }
            }
        }
    }
}
