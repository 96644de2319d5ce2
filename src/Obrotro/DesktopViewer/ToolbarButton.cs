/*
 * A toolbar button built from an icon, a text label and a small thumbnail box, stacked in one user
 * control. All three parts route clicks to the single ButtonClick event, and hovering over any of
 * them swaps the icon image. The button type and the solid-background flag together choose the
 * background image; in high contrast mode the background image is left alone. Labels are shortened
 * with a middle ellipsis to fit the width, while tooltips keep the full text. PerformCustomScale
 * recomputes every position and size from the 90 by 65 design layout built in InitializeComponent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obrotro.DesktopViewer
{
    internal class ToolbarButton : UserControl
    {
        private ButtonTypes buttonType = ButtonTypes.Unknown;
        /// <summary>
        /// When true, the solid background resources are used instead of the other variants. The
        /// constructor sets it from the session and contrast settings, and
        /// ChangeBackgroundTransparency can change it later.
        /// </summary>
        private bool UseSolidButtonBackground;
        private string toolTipText;
        private Image butImage;
        private Image hoverImage;
        private IContainer components;
        private PictureBox buttonImage;
        internal Label buttonLabel;
        private ToolTip buttonToolTip;
        /// <summary>
        /// Thumbnail box drawn over the icon; it stays hidden and disabled until SetDesktopImage or
        /// ShowGreyDesktopImage reveals it.
        /// </summary>
        public PictureBox desktopImage;
        /// <summary>
        /// Pixels taken off the client width before the label text is judged to fit.
        /// PerformCustomScale rescales it, for example 3 * 1.5 = 4.5, which floors to 4.
        /// </summary>
        int TEXT_PADDING_PIXELS = 3;

        /// <summary>
        /// The background is redrawn only when the type actually changes. Because the field starts
        /// as Unknown, the constructor's assignment of any other type triggers a redraw.
        /// </summary>
        public ButtonTypes ButtonType
        {
            get { return buttonType; }
            set
            {
                if (value != buttonType)
                {
                    buttonType = value;
                    UpdateButtonBackground();
                }
            }
        }

        public ToolbarButton()
        {
            InitializeComponent();
        }

        public ToolbarButton(
            ButtonTypes type,
            string labelText,
            string toolTipText,
            Image butImage,
            Image hoverImage)
        {
            // A null tooltip falls back to the label text.
            this.toolTipText = toolTipText ?? labelText;
            this.butImage = butImage;
            this.hoverImage = hoverImage;
            InitializeComponent();
            // In high contrast mode the control and its children take system colors, and
            // UpdateButtonBackground skips its background image change.
            if (SystemInformation.HighContrast)
            {
                BackColor = SystemColors.Control;
                buttonImage.BackColor = SystemColors.Control;
                buttonLabel.BackColor = SystemColors.Control;
                buttonLabel.ForeColor = SystemColors.ControlText;
            }
            UseSolidButtonBackground = SystemInformation.TerminalServerSession ||
                                       SystemInformation.HighContrast;
            // NormalButton is turned into SeparatorButton here, so the NormalButton background is
            // reached only by setting ButtonType later.
            ButtonType = type == ButtonTypes.NormalButton ?
                         ButtonTypes.SeparatorButton : type;
            buttonLabel.Text = labelText;
            buttonLabel.AccessibleName = labelText;
        }

        /// <summary>
        /// The new normal image is shown at once, even while the pointer is over the button; the
        /// new hover image appears on the next MouseEnter.
        /// </summary>
        public void UpdateImage(Image butImage, Image hoverImage)
        {
            this.butImage = butImage;
            this.hoverImage = hoverImage;
            buttonImage.Image = butImage;
            Update();
        }

        /// <summary>
        /// The control's own tooltip is cleared before each child gets one, so only the child
        /// tooltips stay active.
        /// </summary>
        public void UpdateToolTip(string toolTipText)
        {
            buttonToolTip.SetToolTip(this, null); // prevent multiple tooltips
            buttonToolTip.SetToolTip(buttonLabel, toolTipText);
            buttonToolTip.SetToolTip(buttonImage, toolTipText);
            buttonToolTip.SetToolTip(desktopImage, toolTipText);
        }

        /// <summary>
        /// Each button type has a pair of resources, and the solid one is picked when
        /// UseSolidButtonBackground is set. Unknown keeps whatever background is already there.
        /// </summary>
        private void UpdateButtonBackground()
        {
            // Only change the background when not forcing the high contrast colors.
            if (!SystemInformation.HighContrast)
            {
                switch (buttonType)
                {
                    case ButtonTypes.LeftButton:
                        BackgroundImage = UseSolidButtonBackground ?
                            Properties.Resources._025_LeftButton_h32bit_90x65 :
                            Properties.Resources._025_LeftButton90__h32bit_90x65;
                        break;
                    case ButtonTypes.NormalButton:
                        BackgroundImage = UseSolidButtonBackground ?
                            Properties.Resources._025_NormalButton_h32bit_90x65 :
                            Properties.Resources._025_NormalButton90__h32bit_90x65;
                        break;
                    case ButtonTypes.RightButton:
                        BackgroundImage = UseSolidButtonBackground ?
                            Properties.Resources._025_RightButton_h32bit_90x65 :
                            Properties.Resources._025_RightButton90__h32bit_90x65;
                        break;
                    case ButtonTypes.SeparatorButton:
                        BackgroundImage = UseSolidButtonBackground ?
                            Properties.Resources._025_SeparatorButton_h32bit_90x65 :
                            Properties.Resources._025_SeparatorButton90__h32bit_90x65;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs when the control loads. It attaches the stored tooltip to the three children and
        /// shows the normal icon image passed to the constructor or to UpdateImage.
        /// </summary>
        private void NewToolbarButton_Load(object sender, EventArgs e)
        {
            buttonToolTip.SetToolTip(this, null); // prevent multiple tooltips
            buttonToolTip.SetToolTip(buttonLabel, toolTipText);
            buttonToolTip.SetToolTip(buttonImage, toolTipText);
            buttonToolTip.SetToolTip(desktopImage, toolTipText);
            buttonImage.Image = butImage;
        }

        /// <summary>
        /// Raised for a click on the icon, the label or the thumbnail, and also when callers invoke
        /// OnButtonClick.
        /// </summary>
        public event EventHandler ButtonClick;

        /// <summary>
        /// A null image hides and disables the thumbnail; with hideWholeButton it also hides the
        /// whole button. A non-null image shows the thumbnail but does not make an already hidden
        /// button visible again.
        /// </summary>
        public void SetDesktopImage(Image deskImage, bool hideWholeButton)
        {
            if (deskImage != null)
            {
                desktopImage.Enabled = true;
                desktopImage.Visible = true;
            }
            else
            {
                desktopImage.Enabled = false;
                desktopImage.Visible = false;
                if (hideWholeButton)
                {
                    Visible = false;
                }
            }
            desktopImage.Image = deskImage;
        }

        public void OnButtonClick()
        {
            ButtonClick?.Invoke(this, EventArgs.Empty);
        }

        private void NewToolBarButton_Click(object sender, EventArgs e)
        {
            OnButtonClick();
        }

        /// <summary>
        /// Forwards to the control's own MouseEnter, so subscribers see hover over any child as
        /// hover over the button.
        /// </summary>
        private void MouseEnterHandler(object sender, System.EventArgs e)
        {
            buttonImage.Image = hoverImage;
            OnMouseEnter(e);
        }

        /// <summary>
        /// Restores the normal image and forwards to the control's MouseLeave, mirroring
        /// MouseEnterHandler.
        /// </summary>
        private void MouseLeaveHandler(object sender, System.EventArgs e)
        {
            buttonImage.Image = butImage;
            OnMouseLeave(e);
        }

        /// <summary>
        /// The label shows a shortened copy of the name, while the stored tooltip keeps the full
        /// name.
        /// </summary>
        public void SetLabelText(string sessionName)
        {
            buttonLabel.Text = TruncateWithEllipsis(sessionName);

            toolTipText = sessionName;
            buttonToolTip.SetToolTip(this, null); // prevent multiple tooltips
            buttonToolTip.SetToolTip(buttonLabel, toolTipText);
            buttonToolTip.SetToolTip(buttonImage, toolTipText);
            buttonToolTip.SetToolTip(desktopImage, toolTipText);
        }

        /// <summary>
        /// Keeps the start and end of the text and puts "..." in the middle, cutting one more text
        /// element from each side on every pass until the measured width fits. It counts text
        /// elements, so surrogate pairs and combining sequences are not split. Example with 10
        /// elements: the first pass keeps 3 + 4 elements, the second 2 + 3, the third 1 + 2 and the
        /// fourth 0 + 1. On the next pass the start index 11 is past the end, the substring throws,
        /// and the result is just "...". Text that already fits, including an empty string, is
        /// returned unchanged.
        /// </summary>
        private string TruncateWithEllipsis(string input)
        {
            // With a default DPI set, the rendered text will use 3 pixels on each side.
            // These constants can be adjusted though results will likely vary based on the display and font

            using Graphics graph = this.CreateGraphics();
            SizeF size = graph.MeasureString(input, this.Font); ;
            Rectangle rect = this.ClientRectangle;
            int rectWidth = rect.Width;
            rectWidth -= TEXT_PADDING_PIXELS; // This padding prevents overlap with rectangle sides

            System.Globalization.StringInfo str = new(input);
            int ellipsisCharacterCount = 3;
            string truncatedText = input;
            int originalLength = str.LengthInTextElements;
            while (size.Width >= rectWidth)
            {
                try
                {
                    // Despite its name, this is the number of leading elements kept. The tail
                    // resumes after skipping ellipsisCharacterCount elements, which is how many
                    // are dropped from the middle.
                    int charsToRemove = (originalLength - ellipsisCharacterCount) / 2;
                    truncatedText = str.SubstringByTextElements(0, charsToRemove) + "..." + str.SubstringByTextElements(charsToRemove + ellipsisCharacterCount);
                    size = graph.MeasureString(truncatedText, this.Font);

                    // Making sure to add a multiple of 2 so that the number of characters
                    // removed will work when subtracted from the original length
                    ellipsisCharacterCount += 2;
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Reached once the tail start index passes the last text element, leaving
                    // nothing but the ellipsis.
                    truncatedText = "...";
                    break;
                }
            }

            return truncatedText;
        }

        /// <summary>
        /// Shows the thumbnail box without touching its image, so with no image only the backing
        /// color set in InitializeComponent appears.
        /// </summary>
        public void ShowGreyDesktopImage()
        {
            desktopImage.Visible = true;
            desktopImage.Enabled = true;
        }

        /// <summary>
        /// True selects the solid resources. The background is reapplied at once unless high
        /// contrast is on.
        /// </summary>
        public void ChangeBackgroundTransparency(bool solidBackground)
        {
            UseSolidButtonBackground = solidBackground;
            UpdateButtonBackground();
        }

        /// <summary>
        /// Positions and sizes are the design values times scale, floored: at scale 1.5 the control
        /// is 135 by 97 and the icon 82 by 67. The font instead grows by scale / initialScale, so 9
        /// pt at scale 1.5 over an initial 1.25 becomes 10.8 pt. Layout is suspended so the child
        /// changes apply together, and Invalidate repaints at the new size.
        /// </summary>
        public void PerformCustomScale(float scale, float initialScale)
        {
            this.SuspendLayout();
            float fontScale = scale / initialScale;

            // The ToolbarButton is passed a scale value from the Toolbar.PerformCustomScale method
            // that represents the toolbar's scale factor.
            // it is added here to prevent multiple if checks in the Toolbar.PerformCustomScale method
            TEXT_PADDING_PIXELS = (int)Math.Floor(3 * scale);

            Size = new Size((int)Math.Floor(90 * scale), (int)Math.Floor(65 * scale));

            buttonImage.Location = new Point((int)Math.Floor(19 * scale), 0);
            buttonImage.Size = new Size((int)Math.Floor(55 * scale), (int)Math.Floor(45 * scale));

            desktopImage.Location = new Point((int)Math.Floor(31 * scale), (int)Math.Floor(11 * scale));
            desktopImage.Size = new Size((int)Math.Floor(32 * scale), (int)Math.Floor(23 * scale));

            buttonLabel.Font = new System.Drawing.Font("Segoe UI", 9 * fontScale, FontStyle.Regular, GraphicsUnit.Point, 0);
            buttonLabel.Location = new Point(0, (int)Math.Floor(40 * scale));
            buttonLabel.Size = new Size((int)Math.Floor(90 * scale), (int)Math.Floor(25 * scale));
            this.ResumeLayout();
            this.Invalidate();
        }

        /// <summary>
        /// The container owns the tooltip, so disposing it here releases the tooltip along with the
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the 90 by 65 layout at 96 DPI that PerformCustomScale later multiplies. Each
        /// child is wired to the same click and hover handlers, and the tooltip is registered with
        /// components.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            buttonImage = new PictureBox();
            buttonLabel = new Label();
            buttonToolTip = new ToolTip(components);
            desktopImage = new PictureBox();
            ((ISupportInitialize)buttonImage).BeginInit();
            ((ISupportInitialize)desktopImage).BeginInit();
            SuspendLayout();

            buttonImage.Cursor = Cursors.Hand;
            buttonImage.Location = new Point(19, 0);
            buttonImage.Margin = new Padding(0);
            buttonImage.Name = "buttonImage";
            buttonImage.Size = new Size(55, 45);
            buttonImage.SizeMode = PictureBoxSizeMode.StretchImage;
            buttonImage.TabIndex = 5;
            buttonImage.TabStop = false;
            buttonImage.Click += new EventHandler(NewToolBarButton_Click);
            buttonImage.MouseEnter += new EventHandler(MouseEnterHandler);
            buttonImage.MouseLeave += new EventHandler(MouseLeaveHandler);

            buttonLabel.Cursor = Cursors.Hand;
            buttonLabel.ForeColor = Color.White;
            buttonLabel.Location = new Point(0, 40);
            buttonLabel.Margin = new Padding(0);
            buttonLabel.Name = "buttonLabel";
            buttonLabel.Size = new Size(90, 25);
            buttonLabel.TabIndex = 0;
            buttonLabel.Text = "<none>";
            buttonLabel.TextAlign = ContentAlignment.TopCenter;
            buttonLabel.Click += new EventHandler(NewToolBarButton_Click);
            buttonLabel.MouseEnter += new EventHandler(MouseEnterHandler);
            buttonLabel.MouseLeave += new EventHandler(MouseLeaveHandler);

            buttonToolTip.ShowAlways = true;

            desktopImage.BackColor = Color.FromArgb(201, 205, 213);
            desktopImage.Cursor = Cursors.Hand;
            desktopImage.Enabled = false;
            desktopImage.ImeMode = ImeMode.NoControl;
            desktopImage.Location = new Point(31, 11);
            desktopImage.Margin = new Padding(0);
            desktopImage.Name = "desktopImage";
            desktopImage.Size = new Size(32, 23);
            desktopImage.SizeMode = PictureBoxSizeMode.StretchImage;
            desktopImage.TabIndex = 4;
            desktopImage.TabStop = false;
            desktopImage.Visible = false;
            desktopImage.Click += new EventHandler(NewToolBarButton_Click);
            desktopImage.MouseEnter += new EventHandler(MouseEnterHandler);
            desktopImage.MouseLeave += new EventHandler(MouseLeaveHandler);

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.Transparent;
            BackgroundImageLayout = ImageLayout.Stretch;
            Controls.Add(buttonLabel);
            Controls.Add(desktopImage);
            Controls.Add(buttonImage);
            Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Margin = new Padding(0);
            Name = "ToolbarButton";
            Size = new Size(90, 65);
            Load += new EventHandler(NewToolbarButton_Load);
            ((ISupportInitialize)buttonImage).EndInit();
            ((ISupportInitialize)desktopImage).EndInit();
            ResumeLayout(false);
        }
    }
}
